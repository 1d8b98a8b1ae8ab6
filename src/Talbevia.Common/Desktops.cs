/*
 * Holds the two desktop names, "default" and "winlogon", as shared constants.
 */
namespace Talbevia.Common
{
    public static class Desktops
    {
        public const string Default = "default";
        public const string Winlogon = "winlogon";
    }
}
