namespace Talbevia.Common.Logging
{
    using System;
    using System.Linq;
    using Calnolin;
    using Calnolin.Extensions;
    using Calnolin.Logging;
    using NLog;
    using ILogger = Calnolin.Logging.ILogger;
    using LogLevel = Calnolin.Logging.LogLevel;

    /// <summary>
    /// Origin API for ILogger source.
    /// </summary>
    public static class TalbeviaLogManager
    {
        /// <summary>
        /// Guards every read and write of _instance so callers always see a whole logger reference.
        /// </summary>
        private static readonly object Locker = new object();
        /// <summary>
        /// Starts as a null logger, so logging before SetLogger is called writes nothing and does
        /// not throw.
        /// </summary>
        private static Logger _instance = LogManager.CreateNullLogger();

        /// <summary>
        /// Get current NLog instance.
        /// </summary>
        public static Logger GetLogger()
        {
            lock (Locker)
            {
                return _instance;
            }
        }

        /// <summary>
        /// Set new NLog instance.
        /// If NLog instance is null - NullOut logger will be set.
        /// </summary>
        public static void SetLogger(Logger logger)
        {
            lock (Locker)
            {
                // A null argument is replaced with a null logger, so GetLogger never returns null.
                _instance = logger ?? LogManager.CreateNullLogger();
            }
        }

        /// <summary>
        /// Gets NLog instance from configuration by specified logger name.
        /// </summary>
        public static void SetLoggerFromNLog(string name)
        {
            // The name is looked up in the NLog configuration. The resulting logger replaces the
            // shared instance for every later WrapLogger call.
            SetLogger(LogManager.GetLogger(name));
        }

        #region Create named wrapper to ILogger

        /// <summary>
        /// Gets <see cref="NLogLoggerWrapper"/> based <see cref="ILogger"/> instance.
        /// </summary>
        /// <returns>New instance.</returns>
        public static ILogger WrapLogger()
        {
            // Captures the logger current at this moment. A wrapper created earlier keeps its old
            // logger after SetLogger changes the instance.
            return new NLogLoggerWrapper(GetLogger());
        }

        /// <summary>
        /// Gets <see cref="NLogLoggerWrapper"/> based named <see cref="ILogger"/> instance.
        /// </summary>
        /// <param name="name">Logger name, that will be added to output message prefix.</param>
        /// <returns>New instance.</returns>
        public static ILogger WrapLogger(string name)
        {
            // Adds one prefix level. For example, the name "Player" turns the message "started"
            // into "[Player] started".
            return WrapLogger().WrapLogger(name);
        }

        /// <summary>
        /// Gets <see cref="NLogLoggerWrapper"/> based named <see cref="ILogger"/> instance.
        /// </summary>
        /// <typeparam name="T">Source type, whose name will be added to output message prefix.</typeparam>
        /// <returns>New instance.</returns>
        public static ILogger WrapLogger<T>()
        {
            return WrapLogger().WrapLogger<T>();
        }

        /// <summary>
        /// Gets <see cref="NLogLoggerWrapper"/> based named <see cref="ILogger"/> instance.
        /// </summary>
        /// <param name="type">Source type, whose name will be added to output message prefix.</param>
        /// <returns>New instance.</returns>
        public static ILogger WrapLogger(Type type)
        {
            return WrapLogger().WrapLogger(type);
        }

        /// <summary>
        /// Gets wrapper <see cref="ILogger"/> instance with custom logger name.
        /// </summary>
        /// <param name="logger"><see cref="ILogger"/> instance.</param>
        /// <param name="name">Logger name, that will be added to output message prefix.</param>
        /// <returns>New instance.</returns>
        public static ILogger WrapLogger(this ILogger logger, string name)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            // Wrapping a wrapper nests prefixes. Wrapping with "A" and then "B" turns "m" into
            // "[A] [B] m".
            return new NamedWrapper(logger, name);
        }

        /// <summary>
        /// Gets wrapper <see cref="ILogger"/> instance with custom logger name.
        /// </summary>
        /// <typeparam name="T">Source type, whose name will be added to output message prefix.</typeparam>
        /// <param name="logger"><see cref="ILogger"/> instance.</param>
        /// <returns>New instance.</returns>
        public static ILogger WrapLogger<T>(this ILogger logger)
        {
            // The null check for logger happens in the string overload this call reaches.
            return logger.WrapLogger(typeof(T));
        }

        /// <summary>
        /// Gets wrapper <see cref="ILogger"/> instance with custom logger name.
        /// </summary>
        /// <param name="logger"><see cref="ILogger"/> instance.</param>
        /// <param name="type">Source type, whose name will be added to output message prefix.</param>
        /// <returns>New instance.</returns>
        public static ILogger WrapLogger(this ILogger logger, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            // The prefix is the type's display name from the Calnolin extension, not necessarily
            // Type.Name.
            return logger.WrapLogger(type.GetDisplayName());
        }

        /// <summary>
        /// Decorator that adds a bracketed prefix to every message, including telemetry messages,
        /// and forwards the call to the inner logger at the same level.
        /// </summary>
        private class NamedWrapper : ILogger
        {
            private readonly ILogger _logger;
            private readonly string _prefix;

            public NamedWrapper(ILogger logger, string name)
            {
                if (logger == null)
                {
                    throw new ArgumentNullException(nameof(logger));
                }

                _logger = logger;
                // A null name is stored as empty, which makes this wrapper pass messages through
                // unchanged.
                _prefix = name ?? string.Empty;
            }

            public void Debug(string message)
            {
                _logger.Debug(AppendPrefix(message, _prefix));
            }

            public void Error(string message)
            {
                _logger.Error(AppendPrefix(message, _prefix));
            }

            public void Fatal(string message)
            {
                _logger.Fatal(AppendPrefix(message, _prefix));
            }

            public void Info(string message)
            {
                _logger.Info(AppendPrefix(message, _prefix));
            }

            public void Telemetry(LogLevel level, string key, string message, object obj)
            {
                // Only the message gets the prefix. The key and the object are forwarded as they
                // are.
                _logger.Telemetry(level, key, AppendPrefix(message, _prefix), obj);
            }

            public void Trace(string message)
            {
                _logger.Trace(AppendPrefix(message, _prefix));
            }

            public void Warn(string message)
            {
                _logger.Warn(AppendPrefix(message, _prefix));
            }

            private static string AppendPrefix(string message, string prefix)
            {
                // An empty prefix leaves the message untouched, so no "[] " is ever emitted.
                return string.IsNullOrEmpty(prefix) ? message : "[" + prefix + "] " + message;
            }
        }

        #endregion
    }
}
