// Stand-in for Prism's interaction requests (Prism.Interactivity.InteractionRequest), written from this program's calls; not the library.
namespace Prism.Interactivity.InteractionRequest
{
    /// <summary>
    /// A notification that the user answers: the view sets <see cref="Confirmed"/> when the user accepts.
    /// </summary>
    public interface IConfirmation : INotification
    {
        /// <summary>
        /// Gets or sets whether the user accepted.
        /// </summary>
        bool Confirmed { get; set; }
    }
}
