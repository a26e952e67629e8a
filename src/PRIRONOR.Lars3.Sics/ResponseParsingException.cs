using System;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// A reply of the balance does not have the form the command expects.
    /// </summary>
    [Serializable]
    public class ResponseParsingException : Exception
    {
        public ResponseParsingException()
            : base("The reply of the balance cannot be read.")
        {
        }

        public ResponseParsingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
