// Stand-in for the application framework (Calnolin): string formatting.
namespace Calnolin.Extensions
{
    public static class StringExtensions
    {
        public static string FormatText(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
