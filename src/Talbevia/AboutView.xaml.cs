/*
 * Code-behind for an About view exported through MEF with a new instance per import. The view
 * model is imported by contract and stored as the DataContext, and both header texts are fixed.
 */
using System.ComponentModel.Composition;

using Calnolin.Presentation;

namespace Talbevia
{
    [Export(typeof(AboutView))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class AboutView : BaseView, IHeaderedItem
    {
        public string Description => "About";

        public string Header => "About";

        [Import("ViewModel", typeof(AboutView))]
        public AboutViewModel ViewModel
        {
            get
            {
                return DataContext as AboutViewModel;
            }

            set
            {
                DataContext = value;
            }
        }

        public AboutView()
        {
            InitializeComponent();
        }
    }
}
