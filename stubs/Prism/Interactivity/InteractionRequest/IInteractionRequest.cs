// Stand-in for Prism's interaction requests (Prism.Interactivity.InteractionRequest), written from this program's calls; not the library.
using System;

namespace Prism.Interactivity.InteractionRequest
{
    /// <summary>
    /// A request from a view model to its view to interact with the user.
    /// </summary>
    public interface IInteractionRequest
    {
        /// <summary>
        /// Occurs when the view model asks for the interaction.
        /// </summary>
        event EventHandler<InteractionRequestedEventArgs> Raised;
    }
}
