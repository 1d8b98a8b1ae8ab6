// Stand-in for the application framework (Calnolin): an application run that ends without a fault to log (a wrong
// command line, say); the message is for the console.
using System;

namespace Calnolin.Composition
{
    public class CompositionApplicationNotCriticalException : Exception
    {
        public CompositionApplicationNotCriticalException(string message)
            : base(message)
        {
        }
    }
}
