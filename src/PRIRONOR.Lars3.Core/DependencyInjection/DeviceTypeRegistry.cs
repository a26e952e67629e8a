using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StructureMap;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Components;
using PRIRONOR.Lars3.DeviceInfo;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Core.DependencyInjection
{
    /// <summary>
    /// The registrations of a loaded device's container:
    /// the extension classes (ISharedExtension, IUniqueExtension or [UniqueExtension]) of the
    /// device info's extension namespaces, then those among the auxiliary types, each for the
    /// interfaces it implements (and those named by [RegisterType]); a shared extension is one
    /// instance for the device container, a unique one a new instance each time;
    /// and every activity, executable and tool the device info lists (a class of the program or
    /// an auxiliary type), as IActivity, IExecutable or ITool named by its full type name (a tool
    /// is one instance for the device container).
    /// </summary>
    public class DeviceTypeRegistry : Registry
    {
        private static readonly ILogger Logger = new Logger();

        private static readonly Dictionary<string, Type> ItemPluginTypes = new Dictionary<string, Type>
        {
            { "Activity", typeof(IActivity) },
            { "Executable", typeof(IExecutable) },
            { "Tool", typeof(ITool) }
        };

        /// <summary>
        /// All parts are built into the program's assembly, so the classes are taken from there
        /// rather than from the folders of deploymentInfo.
        /// </summary>
        public DeviceTypeRegistry(DeploymentInfo deploymentInfo, IDeviceInfo deviceInfo, IEnumerable<Type> auxiliaryTypes)
        {
            foreach (var extensionNamespace in deviceInfo.ExtensionNamespaces)
            {
                foreach (var type in ProgramTypes.Classes.Where(t => IsInNamespace(t, extensionNamespace) && IsExtension(t)))
                {
                    RegisterExtension(type);
                }
            }
            var auxiliaryClasses = auxiliaryTypes.ToArray();
            foreach (var type in auxiliaryClasses.Where(IsExtension))
            {
                RegisterExtension(type);
            }

            var items = deviceInfo.Groups.SelectMany(g => g.Items).Concat(deviceInfo.UnGroupedItems).ToList();
            if (deviceInfo.DefaultItem != null)
            {
                items.Add(deviceInfo.DefaultItem);
            }
            foreach (var item in items)
            {
                RegisterNamed(item.Class, item.Type, auxiliaryClasses);
            }
            foreach (var toolInfo in deviceInfo.ToolInfos)
            {
                RegisterNamed("Tool", toolInfo.Type, auxiliaryClasses);
            }
        }

        private static bool IsExtension(Type type)
        {
            return typeof(ISharedExtension).IsAssignableFrom(type)
                || typeof(IUniqueExtension).IsAssignableFrom(type)
                || type.GetCustomAttribute<UniqueExtensionAttribute>() != null;
        }

        /// <summary>
        /// "A.B" takes the namespace A.B only, "A.B.*" also the namespaces below it.
        /// </summary>
        private static bool IsInNamespace(Type type, string extensionNamespace)
        {
            if (extensionNamespace.EndsWith(".*"))
            {
                var root = extensionNamespace.Substring(0, extensionNamespace.Length - 2);
                return type.Namespace == root || (type.Namespace ?? "").StartsWith(root + ".");
            }
            return type.Namespace == extensionNamespace;
        }

        private void RegisterExtension(Type type)
        {
            // The markers and the framework's own interfaces (INotifyPropertyChanged, IDisposable,
            // ...) are not registered.
            var pluginTypes = type.GetInterfaces()
                .Where(i => i != typeof(ISharedExtension) && i != typeof(IUniqueExtension) && !(i.Namespace ?? "").StartsWith("System"))
                .Concat(type.GetCustomAttributes<RegisterTypeAttribute>().Select(a => a.Type))
                .Distinct();

            if (typeof(ISharedExtension).IsAssignableFrom(type))
            {
                // Every interface hands out the one instance of the class.
                For(type).Use(type).Singleton();
                foreach (var pluginType in pluginTypes)
                {
                    For(pluginType).Use("Shared " + type.FullName, c => c.GetInstance(type));
                }
            }
            else
            {
                // A new instance wherever it is injected, also within one build.
                foreach (var pluginType in pluginTypes)
                {
                    For(pluginType).Use(type).AlwaysUnique();
                }
            }
        }

        private void RegisterNamed(string itemClass, string typeName, IEnumerable<Type> auxiliaryClasses)
        {
            var type = auxiliaryClasses.Concat(ProgramTypes.Classes).FirstOrDefault(t => t.FullName == typeName);
            Type pluginType;
            if (type == null || itemClass == null || !ItemPluginTypes.TryGetValue(itemClass, out pluginType) || !pluginType.IsAssignableFrom(type))
            {
                // The item cannot be started; retrieving it fails with a ConfigurationException.
                Logger.Warn("Device info item " + typeName + " (" + itemClass + ") is not a class of the program of that kind.");
                return;
            }

            var instance = For(pluginType).Add(type).Named(typeName);
            if (pluginType == typeof(ITool))
            {
                // The core finds a running tool again by asking for it by name.
                instance.Singleton();
            }
        }
    }
}
