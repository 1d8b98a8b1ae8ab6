using CommandLine;
using Calnolin.Logging;

namespace Talbevia.Communication
{
    /// <summary>
    /// Command line options parsed by the helper process; the names match the arguments
    /// RemoteProcess builds.
    /// </summary>
    public class RemoteProcessOptions
    {
        public RemoteProcessOptions()
        {
            Debug = false;
            Verbosity = LogLevel.Trace;
        }

        [Option('d', "debug", Required = false, HelpText = "Force to attach debugger to remote process")]
        public bool Debug { get; set; }

        /// <summary>
        /// Required, since the helper has no other way to find the host listener.
        /// </summary>
        [Option('p', "port", Required = true, HelpText = "Port of the TCP socket to internal communication")]
        public int Port { get; set; }

        [Option('v', "verbosity", Required = false, HelpText = "Logger verbosity")]
        public LogLevel Verbosity { get; set; }
    }
}
