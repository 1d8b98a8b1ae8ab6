// Stand-in for Prism (Microsoft.Practices.Prism.Interactivity.InteractionRequest): a view model raises a
// notification or confirmation; whatever listens to the request shows it and then calls the callback back.
using System;

namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    public interface INotification
    {
        string Title { get; set; }

        object Content { get; set; }
    }

    public interface IConfirmation : INotification
    {
        bool Confirmed { get; set; }
    }

    public class Notification : INotification
    {
        public string Title { get; set; }

        public object Content { get; set; }
    }

    public class Confirmation : Notification, IConfirmation
    {
        public bool Confirmed { get; set; }
    }

    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(INotification context, Action callback)
        {
            Context = context;
            Callback = callback;
        }

        public INotification Context { get; }

        public Action Callback { get; }
    }

    public interface IInteractionRequest
    {
        event EventHandler<InteractionRequestedEventArgs> Raised;
    }

    public class InteractionRequest<T> : IInteractionRequest where T : INotification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context)
        {
            Raise(context, c => { });
        }

        public void Raise(T context, Action<T> callback)
        {
            Raised?.Invoke(this, new InteractionRequestedEventArgs(context, () => callback?.Invoke(context)));
        }
    }
}
