/*
 * Event data for a host state change, holding the state before and after the transition.
 */
using System;

namespace Talbevia.Infrastructure
{
    public class HostStateEventArgs : EventArgs
    {
        public HostStateEventArgs(HostState oldState, HostState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public HostState NewState { get; }

        public HostState OldState { get; }
    }
}
