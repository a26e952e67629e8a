using System;

namespace PRIRONOR.Lars3.Balance.Weighing
{
  /// <summary>
  /// Thrown when a weight is asked for in a unit the weighing classes do not support.
  /// </summary>
  public class UnsupportedUnitException : Exception
  {
    public UnsupportedUnitException(string message) : base(message)
    {
    }
  }
}
