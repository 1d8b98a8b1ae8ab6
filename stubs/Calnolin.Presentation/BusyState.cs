// Stand-in for the application framework's WPF part (Calnolin.Presentation): the state of a busy view; a view
// model sets one while it works and clears it (null) when done.
namespace Calnolin.Presentation
{
    public class BusyState
    {
    }
}
