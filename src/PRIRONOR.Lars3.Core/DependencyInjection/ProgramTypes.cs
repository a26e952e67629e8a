using System;
using System.Linq;
using System.Reflection;

namespace PRIRONOR.Lars3.Core.DependencyInjection
{
    /// <summary>
    /// The concrete, non-generic classes of the program's assembly that can be loaded. Where WPF
    /// is missing (tests on plain .NET) the classes built on WPF types cannot be loaded and are
    /// left out.
    /// </summary>
    public static class ProgramTypes
    {
        private static readonly Lazy<Type[]> LoadableClasses = new Lazy<Type[]>(() =>
        {
            Type[] types;
            try
            {
                types = typeof(ProgramTypes).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                types = exception.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && CanLoad(t)).ToArray();
        });

        /// <summary>
        /// A class nested in a class built on WPF is returned, but its namespace and interfaces cannot be read.
        /// </summary>
        private static bool CanLoad(Type type)
        {
            try
            {
                return type.Namespace != null | type.GetInterfaces() != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static Type[] Classes => LoadableClasses.Value;
    }
}
