// Stand-in for Prism's events (Prism.Events), written from this program's calls; not the library.
// The program only names the namespace (using Prism.Events;) and uses none of its types (its own
// IEventNotifier carries the events); this one type keeps the namespace.
namespace Prism.Events
{
    /// <summary>
    /// The thread on which a subscriber of an event is called.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>On the publisher's thread.</summary>
        PublisherThread,
        /// <summary>On the UI thread.</summary>
        UIThread,
        /// <summary>On a worker thread.</summary>
        BackgroundThread
    }
}
