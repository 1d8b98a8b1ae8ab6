// Stand-in for the application framework (Calnolin): an application run over a MEF container, with the
// command-line arguments it accepts and the text it gives for an error.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Text;

namespace Calnolin.Composition
{
    public abstract class CompositionApplication
    {
        protected CompositionApplication(CompositionContainer container)
        {
            Container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public CompositionContainer Container { get; }

        /// <summary>
        /// The arguments the application accepts; any other argument ends Run with a not-critical error.
        /// </summary>
        public IList<CompositionApplicationModuleArgument> GenericArguments { get; } = new List<CompositionApplicationModuleArgument>();

        public static bool IsDebugMode(string[] args)
        {
            return CompositionApplicationModuleArgument.Debug.IsIn(args);
        }

        public abstract void Run(string[] args);

        /// <summary>
        /// The exception and those inside it, a caption column of captionWidth characters beside text wrapped at
        /// textWidth; a not-critical error gives its message alone.
        /// </summary>
        public string FormatError(Exception exception, int captionWidth, int textWidth)
        {
            if (exception == null) throw new ArgumentNullException(nameof(exception));

            if (exception is CompositionApplicationNotCriticalException)
            {
                return exception.Message;
            }

            var builder = new StringBuilder();
            for (var current = exception; current != null; current = current.InnerException)
            {
                AppendField(builder, "Error", current.GetType().FullName, captionWidth, textWidth);
                AppendField(builder, "Message", current.Message, captionWidth, textWidth);
                if (current.StackTrace != null)
                {
                    AppendField(builder, "Stack trace", current.StackTrace, captionWidth, int.MaxValue);
                }
            }

            return builder.ToString().TrimEnd();
        }

        protected void CheckArguments(string[] args)
        {
            var unknown = (args ?? new string[0]).Where(a => !GenericArguments.Any(g => g.Matches(a))).ToList();
            if (unknown.Count > 0)
            {
                throw new CompositionApplicationNotCriticalException(
                    $"Unknown argument(s): {string.Join(" ", unknown)}{Environment.NewLine}Arguments:{Environment.NewLine}  "
                    + string.Join(Environment.NewLine + "  ", GenericArguments));
            }
        }

        private static void AppendField(StringBuilder builder, string caption, string text, int captionWidth, int textWidth)
        {
            var indent = new string(' ', Math.Max(captionWidth, 0));
            var first = true;
            foreach (var line in Wrap(text ?? string.Empty, Math.Max(textWidth, 1)))
            {
                builder.Append(first ? (caption + ":").PadRight(captionWidth) : indent).AppendLine(line);
                first = false;
            }
        }

        private static IEnumerable<string> Wrap(string text, int width)
        {
            foreach (var paragraph in text.Replace("\r", string.Empty).Split('\n'))
            {
                var line = new StringBuilder();
                foreach (var word in paragraph.Trim().Split(' '))
                {
                    if (line.Length > 0 && line.Length + 1 + word.Length > width)
                    {
                        yield return line.ToString();
                        line.Clear();
                    }

                    line.Append(line.Length > 0 ? " " : string.Empty).Append(word);
                }

                yield return line.ToString();
            }
        }
    }
}
