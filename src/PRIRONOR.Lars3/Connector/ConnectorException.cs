/*
 * Base exception for connector failures. The subclasses chain to its constructors, and the
 * protected one supports serialization as [Serializable] requires.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRONOR.Lars3.Connector
{
    [Serializable]
    public class ConnectorException : Exception
    {
        /// <summary>
        /// Uses an empty message instead of the default text Exception would supply.
        /// </summary>
        public ConnectorException()
            : base("")
        {
        }

        public ConnectorException(string message)
            : base(message)
        {
        }

        public ConnectorException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected ConnectorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
