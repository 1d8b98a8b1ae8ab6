/*
 * Code-behind for a client view exported through MEF as non-shared. The view model arrives through
 * the "ViewModel" contract keyed to ClientView and is kept only in DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

using Calnolin.Presentation;
using Talbevia.Common.Security;
using Talbevia.Infrastructure.Settings;

// ReSharper disable once CheckNamespace
namespace Talbevia
{
    [Export(typeof(ClientView))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class ClientView : BaseView
    {
        [Import("ViewModel", typeof(ClientView))]
        public ClientViewModel ViewModel
        {
            get
            {
                // Returns null whenever DataContext holds anything other than a ClientViewModel,
                // including before the import runs.
                return DataContext as ClientViewModel;
            }

            set
            {
                DataContext = value;
            }
        }

        public ClientView()
        {
            InitializeComponent();
        }
    }
}
