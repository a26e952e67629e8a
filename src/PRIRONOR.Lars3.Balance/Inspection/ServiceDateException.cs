/*
 * Exception for service dates in the wrong order, thrown by ServiceDateActivity when the last date
 * would be later than a set next date or the next date would not be after the last. It derives
 * from ArgumentException and only forwards the standard constructors, including the serialization
 * one, so handlers for ArgumentException catch it too.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRONOR.Lars3.Balance.Inspection
{
    public class ServiceDateException : ArgumentException
    {
        public ServiceDateException()
        {
        }

        public ServiceDateException(string message) : base(message)
        {
        }

        public ServiceDateException(string message, string paramName) : base(message, paramName)
        {
        }

        public ServiceDateException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public ServiceDateException(string message, string paramName, Exception innerException)
            : base(message, paramName, innerException)
        {
        }

        protected ServiceDateException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
