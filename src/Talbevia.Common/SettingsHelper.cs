using System;
using System.IO;

namespace Talbevia.Common
{
    /// <summary>
    /// Where the programs keep their settings, state and logs: a Talbevia folder under the given
    /// system folder, or the folder that the TALBEVIA_DATA environment variable names (for tests
    /// and for running beside another copy).
    /// </summary>
    public static class SettingsHelper
    {
        public const string DataFolderVariable = "TALBEVIA_DATA";

        public static string GetSettingsFolder(Environment.SpecialFolder folder)
        {
            return Environment.GetEnvironmentVariable(DataFolderVariable)
                   ?? Path.Combine(Environment.GetFolderPath(folder), "Talbevia");
        }

        /// <summary>
        /// The machine's settings files; "{0}" stands for the name of the settings.
        /// </summary>
        public static string GetSettingsFilePattern()
        {
            return Path.Combine(GetSettingsFolder(Environment.SpecialFolder.CommonApplicationData), "{0}.xml");
        }
    }
}
