// Stand-in for the application framework (Calnolin): an ILogger that writes to an NLog logger.
using System;

namespace Calnolin.Logging
{
    public class NLogLoggerWrapper : ILogger
    {
        private readonly NLog.Logger _logger;

        public NLogLoggerWrapper(NLog.Logger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public void Trace(string message) => _logger.Trace(message);
        public void Debug(string message) => _logger.Debug(message);
        public void Info(string message) => _logger.Info(message);
        public void Warn(string message) => _logger.Warn(message);
        public void Error(string message) => _logger.Error(message);
        public void Fatal(string message) => _logger.Fatal(message);

        public void Telemetry(LogLevel level, string key, string message, object obj)
        {
            var info = new NLog.LogEventInfo(NLog.LogLevel.FromOrdinal((int)level), _logger.Name, message);
            info.Properties[key ?? string.Empty] = obj;
            _logger.Log(info);
        }
    }
}
