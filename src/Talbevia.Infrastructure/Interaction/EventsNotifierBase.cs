using System;

namespace Talbevia.Interaction
{
    /// <summary>
    /// A source of console state changes (the service learns them from the system).
    /// </summary>
    public abstract class EventsNotifierBase
    {
        public event EventHandler<ConsoleStateEventArgs> StateChanged;

        protected void FireStateChanged(ConsoleState state, uint sessionId)
        {
            StateChanged?.Invoke(this, new ConsoleStateEventArgs(state, sessionId));
        }
    }

    public class ConsoleStateEventArgs : EventArgs
    {
        public ConsoleStateEventArgs(ConsoleState state, uint sessionId)
        {
            State = state;
            SessionId = sessionId;
        }

        public ConsoleState State { get; }

        public uint SessionId { get; }
    }
}
