using System;
using System.Diagnostics;
using System.IO;

namespace Talbevia.Common
{
    /// <summary>
    /// Starts helper processes. Starting in another user session, with UI access or with other
    /// privileges needs the Windows session API; this runner starts a process in the caller's own
    /// session with the caller's rights.
    /// </summary>
    public static class ProcessRunner
    {
        public static Process Run(ProcessRunnerSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            var startInfo = new ProcessStartInfo(settings.Filename, settings.Arguments ?? string.Empty)
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(settings.Filename)) ?? string.Empty
            };

            return Process.Start(startInfo) ?? throw new InvalidOperationException($"Unable to start {settings.Filename}");
        }
    }
}
