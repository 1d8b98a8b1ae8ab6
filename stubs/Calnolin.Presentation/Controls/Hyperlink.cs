// Stand-in for the application framework's WPF part (Calnolin.Presentation.Controls): a hyperlink made from its
// text, run by its command.
using System.Windows.Documents;

namespace Calnolin.Presentation.Controls
{
    public class Hyperlink : System.Windows.Documents.Hyperlink
    {
        public Hyperlink(string text)
            : base(new Run(text))
        {
        }
    }
}
