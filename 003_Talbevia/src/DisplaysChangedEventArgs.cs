using System;
using System.Collections.Generic;
using Talbevia.Contracts;

namespace Talbevia
{
    public class DisplaysChangedEventArgs : EventArgs
    {
        public DisplaysChangedEventArgs(IEnumerable<Contracts.Display> displays)
        {
            if (displays == null)
                throw new ArgumentNullException(nameof(displays));

            // Copied, so the event keeps the displays as they were when it was raised.
            Displays = new List<Contracts.Display>(displays);
        }

        public IReadOnlyCollection<Contracts.Display> Displays { get; }
    }
}
