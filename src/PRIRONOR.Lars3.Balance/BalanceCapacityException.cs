using System;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// Thrown when a weight entered for a balance lies outside what its capacity allows.
    /// </summary>
    public class BalanceCapacityException : Exception
    {
        public BalanceCapacityException(string message) : base(message)
        {
        }
    }
}
