/*
 * A MEF-composed view whose ViewModel import, matched by the "ViewModel" contract name and this
 * view's type, becomes its DataContext so bindings resolve against it.
 */
using Talbevia.Infrastructure.Settings;
using Calnolin.Presentation;
using System.ComponentModel.Composition;
using System.Windows;

namespace Talbevia
{
    [Export(typeof(ConnectionSettingsView))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ConnectionSettingsView : BaseView
    {
        public ConnectionSettingsView()
        {
            InitializeComponent();
        }

		[Import("ViewModel", typeof(ConnectionSettingsView))]
		public ConnectionSettingsViewModel ViewModel
		{
			// Returns null when DataContext holds anything other than this view model.
			get { return DataContext as ConnectionSettingsViewModel; }
			set { DataContext = value; }
		}

	}
}
