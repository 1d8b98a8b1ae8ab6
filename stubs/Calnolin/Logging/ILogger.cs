// Stand-in for the application framework (Calnolin): the logger that the project writes to.
namespace Calnolin.Logging
{
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    public interface ILogger
    {
        void Trace(string message);
        void Debug(string message);
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Fatal(string message);
        void Telemetry(LogLevel level, string key, string message, object obj);
    }
}
