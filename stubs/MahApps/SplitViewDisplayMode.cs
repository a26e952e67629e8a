// Stand-in for MahApps.Metro's controls (MahApps.Metro.Controls), written from this program's calls; not the library.
// The program only names the namespace (using MahApps.Metro.Controls;) and uses none of its types;
// this one type keeps the namespace.
namespace MahApps.Metro.Controls
{
    /// <summary>
    /// How a split view shows its pane.
    /// </summary>
    public enum SplitViewDisplayMode
    {
        /// <summary>The pane covers the content.</summary>
        Overlay,
        /// <summary>The pane stands beside the content.</summary>
        Inline,
        /// <summary>A narrow pane that covers the content when open.</summary>
        CompactOverlay,
        /// <summary>A narrow pane beside the content.</summary>
        CompactInline
    }
}
