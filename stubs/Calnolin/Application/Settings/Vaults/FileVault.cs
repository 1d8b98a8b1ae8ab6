// Stand-in for the application framework (Calnolin): keeps settings text in files.
using System;
using System.IO;
using System.Text;

namespace Calnolin.Application.Settings.Vaults
{
    public interface ISettingsVault
    {
        /// <summary>
        /// The text stored under the name, or null when there is none.
        /// </summary>
        string Read(string name);

        void Write(string name, string content);
    }

    public class FileVault : ISettingsVault
    {
        /// <param name="pattern">The file's path; a "{0}" in it stands for the settings' name.</param>
        public FileVault(string pattern)
        {
            if (string.IsNullOrEmpty(pattern)) throw new ArgumentNullException(nameof(pattern));

            Pattern = pattern;
        }

        public string Pattern { get; }

        public string Read(string name)
        {
            var path = GetPath(name);

            return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : null;
        }

        public void Write(string name, string content)
        {
            var path = GetPath(name);
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            File.WriteAllText(path, content, Encoding.UTF8);
        }

        private string GetPath(string name)
        {
            return Path.GetFullPath(Pattern.Replace("{0}", name));
        }
    }
}
