/*
 * Points DotNetty's internal logging at a console logger that drops anything below Information.
 * The lock and flag make every Init call after the first do nothing, concurrent calls included.
 */
using DotNetty.Common.Internal.Logging;
using Microsoft.Extensions.Logging;

namespace Talbevia.Networking
{
    public static class NettyLogger
    {
        private static readonly object Locker = new object();
        private static          bool   _initialized;

        public static void Init()
        {
            lock (Locker)
            {
                if (_initialized) return;
                _initialized = true;
                InternalLoggerFactory.DefaultFactory = LoggerFactory.Create(builder => builder.AddConsole().SetMinimumLevel(LogLevel.Information));
            }
        }
    }
}
