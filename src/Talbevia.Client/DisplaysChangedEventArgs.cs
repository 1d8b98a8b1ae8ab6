/*
 * Event data for a change in displays; the constructor rejects null and copies the sequence into a
 * new list that handlers see read-only.
 */
using System;
using System.Collections.Generic;
using Talbevia.Contracts;

namespace Talbevia
{
    public class DisplaysChangedEventArgs : EventArgs
    {
        public DisplaysChangedEventArgs(IEnumerable<Display> displays)
        {
            if (displays == null)
                throw new ArgumentNullException(nameof(displays));

            Displays = new List<Display>(displays);
        }

        public IReadOnlyCollection<Display> Displays { get; }
    }
}
