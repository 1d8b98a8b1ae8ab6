// Stand-in for the installer host's localization (Xeam.VisualInstaller.Localization): the strings of
// the installer's language, by key.
using System.Collections.Generic;

namespace Xeam.VisualInstaller.Localization
{
    public class LocalizationReader
    {
        private readonly IDictionary<string, string> strings;

        public LocalizationReader(IDictionary<string, string> strings)
        {
            this.strings = strings;
        }

        /// <summary>
        /// The string under the key; a key with no string is shown as it is.
        /// </summary>
        public string GetString(string key) => strings.TryGetValue(key, out var value) ? value : key;
    }
}
