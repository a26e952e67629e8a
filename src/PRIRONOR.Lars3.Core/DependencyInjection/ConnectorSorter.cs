using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Core.DependencyInjection
{
    /// <summary>
    /// Gives the connectors their base order: those that need no configuration first, then by
    /// type name.
    /// </summary>
    public static class ConnectorSorter
    {
        public static IEnumerable<IConnector> Sort(IEnumerable<IConnector> connectors)
        {
            return connectors.OrderBy(c => c.RequiresConfiguration).ThenBy(c => c.GetType().FullName);
        }
    }
}
