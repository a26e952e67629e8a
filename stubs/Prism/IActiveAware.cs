// Stand-in for Prism's root namespace (Prism), written from this program's calls; not the library.
// The program only names the namespace (using Prism;) and uses none of its types; this one type keeps the namespace.
using System;

namespace Prism
{
    /// <summary>
    /// An object that knows whether it is the active one (e.g. the shown view).
    /// </summary>
    public interface IActiveAware
    {
        /// <summary>
        /// Gets or sets whether the object is active.
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Occurs when <see cref="IsActive"/> changes.
        /// </summary>
        event EventHandler IsActiveChanged;
    }
}
