// Stand-in for the application framework's WPF part (Calnolin.Presentation.Common): runs a handler for every
// request raised by the interaction requests it is subscribed to; null requests are passed over.
using System;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Calnolin.Presentation.Common
{
    public class InteractionRequestHandler
    {
        private readonly Action<InteractionRequestedEventArgs> _handler;

        public InteractionRequestHandler(Action<InteractionRequestedEventArgs> handler)
        {
            _handler = handler ?? throw new ArgumentNullException(nameof(handler));
        }

        public void Subscribe(IInteractionRequest request)
        {
            if (request != null)
            {
                request.Raised += OnRaised;
            }
        }

        public void Unsubscribe(IInteractionRequest request)
        {
            if (request != null)
            {
                request.Raised -= OnRaised;
            }
        }

        private void OnRaised(object sender, InteractionRequestedEventArgs args)
        {
            _handler(args);
        }
    }
}
