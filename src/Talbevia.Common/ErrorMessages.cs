/*
 * Holds a shared error message text for access-denied failures.
 */
namespace Talbevia.Common
{
    public static class ErrorMessages
    {
        public const string AccessDenied = "Access denied";
    }
}
