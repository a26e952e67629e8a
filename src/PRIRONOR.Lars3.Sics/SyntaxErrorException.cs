using System;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// The balance answered "ES": it does not know the command (or not in its current command
    /// set).
    /// </summary>
    [Serializable]
    public class SyntaxErrorException : Exception
    {
        public SyntaxErrorException()
            : base("The balance does not know the command (ES).")
        {
        }
    }
}
