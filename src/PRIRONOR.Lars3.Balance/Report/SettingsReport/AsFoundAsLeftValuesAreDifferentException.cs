/*
 * An ArgumentException subtype that adds no state or behaviour; each of its four constructors only
 * forwards to the matching base constructor, the protected one being the serialization constructor
 * used when an instance is deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    public class AsFoundAsLeftValuesAreDifferentException : ArgumentException
    {
        public AsFoundAsLeftValuesAreDifferentException() : base()
        {
        }

        public AsFoundAsLeftValuesAreDifferentException(string message) : base(message)
        {
        }

        public AsFoundAsLeftValuesAreDifferentException(string message, Exception inner) : base(message, inner)
        {
        }

        protected AsFoundAsLeftValuesAreDifferentException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
