// Stand-in for the application framework's WPF part (Calnolin.Presentation.Controls): the host of a Windows
// Forms control inside a WPF view.
using System.Windows.Forms.Integration;

namespace Calnolin.Presentation.Controls
{
    public class WindowsFormsHostEx : WindowsFormsHost
    {
    }
}
