// Stand-in for Prism's interaction requests (Prism.Interactivity.InteractionRequest), written from this program's calls; not the library.
using System;

namespace Prism.Interactivity.InteractionRequest
{
    /// <summary>
    /// What an interaction request hands to the view that answers it: the notification to show
    /// and the callback to call once the user has answered.
    /// </summary>
    public class InteractionRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event data.
        /// </summary>
        public InteractionRequestedEventArgs(INotification context, Action callback)
        {
            Context = context;
            Callback = callback;
        }

        /// <summary>
        /// Gets the notification to show; the answering view fills in the answer (e.g. Confirmed).
        /// </summary>
        public INotification Context { get; }

        /// <summary>
        /// Gets the callback the answering view calls when the interaction is done.
        /// </summary>
        public Action Callback { get; }
    }
}
