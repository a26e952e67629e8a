// Stand-in for Prism's interaction requests (Prism.Interactivity.InteractionRequest), written from this program's calls; not the library.
namespace Prism.Interactivity.InteractionRequest
{
    /// <summary>
    /// What a view shows for an interaction request: a title and a content.
    /// </summary>
    public interface INotification
    {
        /// <summary>
        /// Gets or sets the title of the notification.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the content of the notification.
        /// </summary>
        object Content { get; set; }
    }
}
