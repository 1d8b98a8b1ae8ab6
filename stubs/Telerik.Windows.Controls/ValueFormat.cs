// Stand-in for Telerik's WPF controls (Telerik.Windows.Controls): how a numeric up-down formats its value.
namespace Telerik.Windows.Controls
{
    public enum ValueFormat
    {
        Numeric
    }
}
