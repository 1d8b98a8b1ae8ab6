/*
 * Compares two paths by their full forms, ignoring case and any leading or trailing separators.
 */
using System;
using System.IO;

namespace Talbevia.Common.Extensions
{
    public static class PathExtensions
    {
        private static readonly char[] DirectorySeparators =
        {
            Path.DirectorySeparatorChar,
            Path.AltDirectorySeparatorChar
        };

        /// <summary>
        /// Compares specified paths.
        /// </summary>
        public static bool PathEquals(this string path1, string path2)
        {
            // GetFullPath resolves relative paths against the current directory. Trimming
            // separators makes "dir" and "dir/" equal, and a bare root such as "/" trims to empty.
            path1 = Path.GetFullPath(path1)?.Trim(DirectorySeparators);
            path2 = Path.GetFullPath(path2)?.Trim(DirectorySeparators);

            if (string.IsNullOrEmpty(path1) && string.IsNullOrEmpty(path2))
            {
                return true;
            }

            return path1.Equals(path2, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
