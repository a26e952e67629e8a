// Stand-in for Prism's interaction requests (Prism.Interactivity.InteractionRequest), written from this program's calls; not the library.
namespace Prism.Interactivity.InteractionRequest
{
    /// <summary>
    /// A plain <see cref="INotification"/>.
    /// </summary>
    public class Notification : INotification
    {
        /// <inheritdoc />
        public string Title { get; set; }

        /// <inheritdoc />
        public object Content { get; set; }
    }
}
