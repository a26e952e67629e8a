// Stand-in for Prism's interaction requests (Prism.Interactivity.InteractionRequest), written from this program's calls; not the library.
using System;

namespace Prism.Interactivity.InteractionRequest
{
    /// <summary>
    /// Lets a view model ask its view to interact with the user: <see cref="Raise(T, Action{T})"/>
    /// raises <see cref="Raised"/> with the notification, and the view (or a test) that answers it
    /// calls the event's callback, which hands the answered notification to the view model's callback.
    /// </summary>
    /// <typeparam name="T">The kind of notification.</typeparam>
    public class InteractionRequest<T> : IInteractionRequest
        where T : INotification
    {
        /// <inheritdoc />
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        /// <summary>
        /// Asks for the interaction without a callback; a view answering synchronously fills in
        /// the context before this returns.
        /// </summary>
        public void Raise(T context)
        {
            Raise(context, c => { });
        }

        /// <summary>
        /// Asks for the interaction; <paramref name="callback"/> gets the context once the
        /// answering view calls the event's callback. Nothing happens while no view listens.
        /// </summary>
        public void Raise(T context, Action<T> callback)
        {
            var handler = Raised;
            if (handler != null)
                handler(this, new InteractionRequestedEventArgs(context, () => { if (callback != null) callback(context); }));
        }
    }
}
