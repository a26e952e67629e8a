using System;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// The balance answered "EL": it understood the command but cannot carry it out in its
    /// current state.
    /// </summary>
    [Serializable]
    public class LogicErrorException : Exception
    {
        public LogicErrorException()
            : base("The balance reported a logical error (EL).")
        {
        }

        public LogicErrorException(string message)
            : base(message)
        {
        }
    }
}
