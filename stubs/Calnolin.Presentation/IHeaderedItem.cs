// Stand-in for the application framework's WPF part (Calnolin.Presentation): an item listed under a header, with
// a description.
namespace Calnolin.Presentation
{
    public interface IHeaderedItem
    {
        string Header { get; }

        string Description { get; }
    }
}
