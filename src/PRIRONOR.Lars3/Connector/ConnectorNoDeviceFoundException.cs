/*
 * Connector exception for the case where no device is found. It adds nothing beyond the
 * ConnectorException constructors it chains to.
 */
using System;
using System.Runtime.Serialization;
using PRIRONOR.Lars3.Properties;

namespace PRIRONOR.Lars3.Connector
{
    [Serializable]
    public class ConnectorNoDeviceFoundException : ConnectorException
    {
        /// <summary>
        /// Chains to the parameterless ConnectorException constructor, so the message is empty.
        /// </summary>
        public ConnectorNoDeviceFoundException()
        {
        }

        public ConnectorNoDeviceFoundException(string message)
            : base(message)
        {
        }

        public ConnectorNoDeviceFoundException(string message, Exception inner) 
            : base(message,inner)
        {
        }

        protected ConnectorNoDeviceFoundException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
        }
    }
}
