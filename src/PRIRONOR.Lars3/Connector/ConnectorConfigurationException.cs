/*
 * Connector exception that also carries the connectors that were available when the configuration
 * failed, for a handler to inspect.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIRONOR.Lars3.Properties;

namespace PRIRONOR.Lars3.Connector
{
    [Serializable]
    public class ConnectorConfigurationException : ConnectorException
    {
        public IEnumerable<IConnector> AvailableConnectors { get; }

        /// <summary>
        /// The sequence is stored as given; null is accepted.
        /// </summary>
        public ConnectorConfigurationException(string message, IEnumerable<IConnector> availableConnectors)
            :base(message)
        {
            AvailableConnectors = availableConnectors;
        }

        protected ConnectorConfigurationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
