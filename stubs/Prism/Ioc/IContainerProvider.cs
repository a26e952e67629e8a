// Stand-in for Prism's container abstraction (Prism.Ioc), written from this program's calls; not the library.
// The program only names the namespace (using Prism.Ioc;) and resolves through StructureMap; this
// one type keeps the namespace.
using System;

namespace Prism.Ioc
{
    /// <summary>
    /// Resolves instances from a dependency injection container.
    /// </summary>
    public interface IContainerProvider
    {
        /// <summary>
        /// Returns an instance of the given type.
        /// </summary>
        object Resolve(Type type);
    }
}
