/*
 * View model matched to AboutView's "ViewModel" import, created fresh for each import, and
 * exposing an imported ThemeProvider for the view.
 */
using System.ComponentModel.Composition;
using System.Windows;

using Calnolin.Presentation;
using Talbevia.Models;

// ReSharper disable once CheckNamespace
namespace Talbevia
{
    [Export("ViewModel", typeof(AboutView))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class AboutViewModel : BaseViewModel
    {
        [Import]
        public ThemeProvider ThemeProvider { get; set; }
    }
}
