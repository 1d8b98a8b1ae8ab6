/*
 * Settings for launching a helper process: session, UI access, debug flag, log level and
 * AllocateConsole. By default the session is 0, the log level is Trace and every flag is off.
 * Clone copies all five properties into a new instance.
 */
using System;
using Talbevia.Common;
using Calnolin.Logging;

namespace Talbevia.Communication
{
    public class RemoteProcessSettings : ICloneable
    {
        public RemoteProcessSettings()
        {
            Debug = false;
            AllocateConsole = false;
            LogLevel = LogLevel.Trace;
            SessionId = 0;
            UIAccess = false;
        }

        public bool AllocateConsole { get; set; }

        public bool Debug { get; set; }

        public LogLevel LogLevel { get; set; }

        public uint SessionId { get; set; }

        public bool UIAccess { get; set; }

        /// <summary>
        /// A property added to this class must also be copied here, or clones will carry its
        /// default.
        /// </summary>
        public object Clone()
        {
            return new RemoteProcessSettings
            {
                AllocateConsole = AllocateConsole,
                SessionId = SessionId,
                UIAccess = UIAccess,
                LogLevel = LogLevel,
                Debug = Debug
            };
        }
    }
}
