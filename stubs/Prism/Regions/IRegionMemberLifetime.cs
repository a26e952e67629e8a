// Stand-in for Prism's regions (Prism.Regions), written from this program's calls; not the library.
// The program only names the namespace (using Prism.Regions;) and uses none of its types; this one
// type keeps the namespace.
namespace Prism.Regions
{
    /// <summary>
    /// A view or view model that says whether it stays in its region when it is deactivated.
    /// </summary>
    public interface IRegionMemberLifetime
    {
        /// <summary>
        /// Gets whether the object is kept alive when deactivated.
        /// </summary>
        bool KeepAlive { get; }
    }
}
