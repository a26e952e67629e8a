// Stand-in for Prism's logging (Prism.Logging), written from this program's calls; not the library.
// The program only names the namespace (using Prism.Logging;) and logs through its own
// PRIRONOR.Lars3.Logging; this one type keeps the namespace.
namespace Prism.Logging
{
    /// <summary>
    /// The category of a log entry.
    /// </summary>
    public enum Category
    {
        /// <summary>Debugging detail.</summary>
        Debug,
        /// <summary>An exception.</summary>
        Exception,
        /// <summary>Information.</summary>
        Info,
        /// <summary>A warning.</summary>
        Warn
    }
}
