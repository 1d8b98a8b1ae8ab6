// Stand-in for Prism (Microsoft.Practices.Prism.Regions): views registered with a region name are created from
// the container and placed in every element that names that region (RegionManager.RegionName), whether the
// element appears before or after the registration. An ItemsControl gets each view as an item, a ContentControl
// the last one as its content.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionManager
    {
        void RegisterViewWithRegion(string regionName, Type viewType);
    }

    [Export(typeof(IRegionManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached("RegionName",
            typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private readonly List<Tuple<string, Type>> _views = new List<Tuple<string, Type>>();
        private readonly List<Tuple<string, WeakReference<DependencyObject>>> _hosts = new List<Tuple<string, WeakReference<DependencyObject>>>();

        public static string GetRegionName(DependencyObject element)
        {
            return (string)element.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject element, string value)
        {
            element.SetValue(RegionNameProperty, value);
        }

        public void RegisterViewWithRegion(string regionName, Type viewType)
        {
            _views.Add(Tuple.Create(regionName, viewType));
            _hosts.RemoveAll(h => !h.Item2.TryGetTarget(out _));

            foreach (var host in _hosts.Where(h => h.Item1 == regionName).ToList())
            {
                if (host.Item2.TryGetTarget(out var element))
                {
                    AddView(element, viewType);
                }
            }
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(d) || e.NewValue == null)
            {
                return;
            }

            var manager = (RegionManager)ServiceLocator.Current.GetInstance<IRegionManager>();
            var regionName = (string)e.NewValue;

            // Any number of elements may share a region name here, where Prism keeps one region
            // per name and throws on a second.
            manager._hosts.Add(Tuple.Create(regionName, new WeakReference<DependencyObject>(d)));
            foreach (var view in manager._views.Where(v => v.Item1 == regionName).ToList())
            {
                AddView(d, view.Item2);
            }
        }

        private static void AddView(DependencyObject host, Type viewType)
        {
            var view = ServiceLocator.Current.GetInstance(viewType);

            if (host is ItemsControl itemsControl)
            {
                itemsControl.Items.Add(view);
            }
            else if (host is ContentControl contentControl)
            {
                contentControl.Content = view;
            }
            else
            {
                throw new InvalidOperationException($"{host.GetType().Name} cannot host region views.");
            }
        }
    }
}
