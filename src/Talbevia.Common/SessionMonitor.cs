using System.Diagnostics;

namespace Talbevia.Common
{
    public static class SessionMonitor
    {
        /// <summary>
        /// The session of the user at the console. Without the Windows session API this is the
        /// session the program itself runs in.
        /// </summary>
        public static int GetActiveSessionId()
        {
            using (var process = Process.GetCurrentProcess())
            {
                return process.SessionId;
            }
        }
    }
}
