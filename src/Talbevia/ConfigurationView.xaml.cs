using System.ComponentModel.Composition;
using Calnolin.Presentation;

namespace Talbevia
{
    /// <summary>
    /// Interaction logic for ConfigurationView.xaml
    /// </summary>
    [Export(typeof (ConfigurationView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ConfigurationView : BaseView
    {
        /// <summary>
        /// Initializes a new instance of the ConfigurationView class.
        /// </summary>
        public ConfigurationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Matches the view model's export contract. Setting it makes the view model the
        /// DataContext for bindings. The getter returns null if DataContext is later replaced by
        /// another type.
        /// </summary>
        [Import("ViewModel", typeof (ConfigurationView))]
        public ConfigurationViewModel ViewModel
        {
            get { return DataContext as ConfigurationViewModel; }
            set { DataContext = value; }
        }
    }
}
