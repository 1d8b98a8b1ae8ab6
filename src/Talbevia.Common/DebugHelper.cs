using System;
using System.IO;

namespace Talbevia.Common
{
    public static class DebugHelper
    {
        /// <summary>
        /// Keeps a record of a crash: an exception that nothing handles is written to
        /// "{name}.crash.txt" in the settings folder before the process ends. (No minidump is written:
        /// that needs the Windows dump writer.)
        /// </summary>
        public static void EnableCrashDump(string name)
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                var folder = SettingsHelper.GetSettingsFolder(Environment.SpecialFolder.CommonApplicationData);
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, name + ".crash.txt"), $"{DateTime.Now:O} {args.ExceptionObject}{Environment.NewLine}");
            };
        }
    }
}
