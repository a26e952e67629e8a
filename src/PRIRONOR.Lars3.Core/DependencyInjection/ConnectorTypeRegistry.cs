using System.Linq;
using StructureMap;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Core.DependencyInjection
{
    /// <summary>
    /// Registers every connector class (a concrete IConnector) of the program for IConnector.
    /// </summary>
    public class ConnectorTypeRegistry : Registry
    {
        /// <summary>
        /// All parts are built into the program's assembly, so the connectors are taken from there
        /// rather than from assemblies under deploymentInfo.ConnectorPath.
        /// </summary>
        public ConnectorTypeRegistry(DeploymentInfo deploymentInfo)
        {
            foreach (var type in ProgramTypes.Classes.Where(t => typeof(IConnector).IsAssignableFrom(t)))
            {
                For(typeof(IConnector)).Add(type);
            }
        }
    }
}
