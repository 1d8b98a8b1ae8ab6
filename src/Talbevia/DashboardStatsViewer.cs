/*
 * A WPF control that shows a DashboardStats value, with flags for compact layout and header
 * visibility. The static constructor registers the three dependency properties and points the
 * control's default style at the XAML dictionary described by the nested Resource class. The
 * nested Converters class supplies two value converters for names carrying a leading '!': one
 * strips the mark for display, and the other collapses marked names outside debug mode.
 */
using System;
using System.Windows;
using Talbevia.Contracts.DashboardStats;
using Calnolin.Composition;
using Calnolin.Presentation;
using Calnolin.Presentation.Controls;
using Calnolin.Presentation.Converters;
using Calnolin.Presentation.Resources;

namespace Talbevia
{
    /// <summary>
    /// Holds no logic of its own; its look comes from the style and template found through
    /// Resource.
    /// </summary>
    public class DashboardStatsViewer : BaseControl
    {
        /// <summary>
        /// Defaults to false, so the full layout is used unless a binding or setter turns compact
        /// mode on.
        /// </summary>
        public static readonly DependencyProperty CompactViewProperty;
        /// <summary>
        /// Defaults to true, so the header shows unless it is turned off.
        /// </summary>
        public static readonly DependencyProperty ShowHeaderProperty;
        /// <summary>
        /// Defaults to null, so the template must cope with no stats being bound yet.
        /// </summary>
        public static readonly DependencyProperty StatsProperty;

        /// <summary>
        /// Runs once per type, before any instance exists, so every viewer shares these
        /// registrations.
        /// </summary>
        static DashboardStatsViewer()
        {
            CompactViewProperty = DependencyProperty.Register(nameof(CompactView), typeof(bool),
                typeof(DashboardStatsViewer), new FrameworkPropertyMetadata(false));
            ShowHeaderProperty = DependencyProperty.Register(nameof(ShowHeader), typeof(bool),
                typeof(DashboardStatsViewer), new FrameworkPropertyMetadata(true));
            StatsProperty = DependencyProperty.Register(nameof(Stats), typeof(DashboardStats),
                typeof(DashboardStatsViewer), new FrameworkPropertyMetadata(null));

            // Makes WPF look up the default style under this type's key instead of inheriting the
            // BaseControl style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DashboardStatsViewer),
                new FrameworkPropertyMetadata(typeof(DashboardStatsViewer)));
            // Links the type key to the ControlStyle descriptor so the style in the XAML
            // dictionary is used.
            ResourceHelper.SetDefaultStyle(typeof(DashboardStatsViewer), Resource.ControlStyle);
        }
#pragma warning disable CA2243
        /// <summary>
        /// Each descriptor records an id, a resource type and the dictionary the resource lives in.
        /// </summary>
        public class Resource : ResourceStorage<Resource>
        {
            /// <summary>
            /// The path is relative to the Talbevia assembly, so the XAML must sit at this path
            /// inside that assembly.
            /// </summary>
            private static readonly Uri DefaultResourceDictionarySource =
                new Uri("/Talbevia;component/Controls/DashboardStatsViewer.xaml", UriKind.RelativeOrAbsolute);

            /// <summary>
            /// Default DashboardStatsViewer style
            /// </summary>
            public static ResourceDescriptor ControlStyle =>
                GetResource(id =>
                    new ResourceDescriptor
                    {
                        ID = id,
                        Description = "Default DashboardStatsViewer style",
                        ResourceType = typeof(Style),
                        ResourceDictionary = DefaultResourceDictionarySource
                    });

            /// <summary>
            /// Default DashboardStatsViewer control template
            /// </summary>
            public static ResourceDescriptor ControlTemplate =>
                GetResource(id =>
                    new ResourceDescriptor
                    {
                        ID = id,
                        Description = "Default DashboardStatsViewer control template",
                        ResourceType = typeof(System.Windows.Controls.ControlTemplate),
                        ResourceDictionary = DefaultResourceDictionarySource
                    });

            /// <summary>
            /// The private constructor keeps the class to its static descriptors.
            /// </summary>
            private Resource()
            {
            }
        }
#pragma warning restore CA2243

        /// <summary>
        /// Unlike Resource, this has a public constructor, so XAML can create an instance.
        /// </summary>
        public class Converters : UnifiedConverter<Converters>
        {
            /// <summary>
            /// Read once when the type initializes, so a mode change after startup is not seen.
            /// </summary>
            private static readonly bool IsDebug = CompositionApplication.IsDebugMode(Environment.GetCommandLineArgs());

            /// <summary>
            /// Each builder is handed to FromCache, and the Convert lambda does the work.
            /// </summary>
            public static AtomConverter NameConverter =>
                FromCache(() =>
                    new AtomConverterBuilder
                    {
                        Description = string.Empty,
                        Convert = (value, type, culture) =>
                        {
                            // Non-strings fail the cast, become null, and fall through to
                            // returning the original value unchanged.
                            var name = value as string;
                            // TrimStart drops every leading '!', so "!!Cpu" becomes "Cpu" while
                            // "Cpu!" stays as it is.
                            return name?.TrimStart('!') ?? value;
                        }
                    });

            /// <summary>
            /// This converter is paired with NameConverter: a marked name is hidden, and when it is
            /// shown its mark is stripped.
            /// </summary>
            public static AtomConverter NameToVisibility =>
                FromCache(() =>
                    new AtomConverterBuilder
                    {
                        Description = string.Empty,
                        Convert = (value, type, culture) =>
                        {
                            var name = value as string;
                            // "!Queue" gives Collapsed in a normal run and Visible in debug mode;
                            // null, non-strings and unmarked names are always Visible.
                            return name != null && name.StartsWith("!") && !IsDebug
                                ? Visibility.Collapsed
                                : Visibility.Visible;
                        }
                    });

            public Converters()
            {
            }
        }

#region Accessors

        /// <summary>
        /// Reads and writes go through the dependency property, so bindings, styles and animations
        /// all take part.
        /// </summary>
        public bool CompactView
        {
            get => (bool) GetValue(CompactViewProperty);
            set => SetValue(CompactViewProperty, value);
        }

        public bool ShowHeader
        {
            get => (bool)GetValue(ShowHeaderProperty);
            set => SetValue(ShowHeaderProperty, value);
        }

        /// <summary>
        /// A null value is passed through as is; no change callback is registered.
        /// </summary>
        public DashboardStats Stats
        {
            get { return (DashboardStats)GetValue(StatsProperty); }
            set { SetValue(StatsProperty, value); }
        }
#endregion
    }
}
