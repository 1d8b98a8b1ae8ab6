// Stand-in for the application framework (Calnolin): a command-line argument that an application accepts.
using System;
using System.Linq;

namespace Calnolin.Composition
{
    public class CompositionApplicationModuleArgument
    {
        /// <summary>
        /// Runs the application as a console program, stopped by Enter, Ctrl+C or the end of standard input.
        /// </summary>
        public static readonly CompositionApplicationModuleArgument Debug =
            new CompositionApplicationModuleArgument("debug", "run as a console program; Enter, Ctrl+C or the end of input stops it");

        public CompositionApplicationModuleArgument(string name, string description)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Description = description;
        }

        public string Name { get; }

        public string Description { get; }

        /// <summary>
        /// True for -name, --name and /name, in any case.
        /// </summary>
        public bool Matches(string argument)
        {
            var name = argument?.TrimStart('-', '/');

            return name != null && name.Length < argument.Length && argument.Length - name.Length <= 2
                   && string.Equals(name, Name, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsIn(string[] arguments)
        {
            return arguments != null && arguments.Any(Matches);
        }

        public override string ToString()
        {
            return $"-{Name}: {Description}";
        }
    }
}
