using System;
using System.Globalization;

namespace PRIRONOR.Lars3.Balance.ToleranceProfile
{
  #region Decimal utility

  /// <summary>
  /// Implements a Utility class which helps to everything with English decimal values and a <see cref="CultureInfo"/> InvariantCulture <seealso cref="DecimalConverter"/>.
  /// </summary>
  /// <example>"0.0"</example>
  public class DecimalUtility
  {
    #region Error State Enum

    /// <summary>
    /// Possible error states of an given input.
    /// </summary>
    public enum ErrorState
    {
      /// <summary>
      /// Input has no errors.
      /// </summary>
      NoError,

      /// <summary>
      /// No input.
      /// </summary>
      NullValue,

      /// <summary>
      /// Only empty input.
      /// </summary>
      EmptyValue,

      /// <summary>
      /// Input was not in an correct format <example> a-2.0.yx </example>.
      /// </summary>
      InvalidInput,

      /// <summary>
      /// The input has more than the allowed decimal places.
      /// </summary>
      MoreThanMaxDecimalPlaces,

      /// <summary>
      /// The minimum value was not matched.
      /// </summary>
      InputValueMustBeGreater,

      /// <summary>
      /// The maximum value was not matched.
      /// </summary>
      InputValueMustBeSmaller
    }

    #endregion

    /// <summary>
    /// Return the error state of an given input.
    /// </summary>
    /// <param name="value">The input to be check, valid example: "3.0".</param>
    /// <param name="minValue">The minimum possible value for input.</param>
    /// <param name="maxValue">The maximum possible value for input.</param>
    /// <param name="decimals">The maximum allowed decimal places.</param>
    /// <returns><see cref="ErrorState" />.</returns>
    public static ErrorState TestDecimalValue(string value, decimal minValue, decimal maxValue, int decimals)
    {
      if (value == null)
      {
        return ErrorState.NullValue;
      }
      if (value.Length == 0)
      {
        return ErrorState.EmptyValue;
      }

      decimal notUsed;
      // ',' and '\'' are read as decimal points, and NumberStyles.Any allows signs and spaces.
      // This matches the separator handling in DecimalConverter.
      if (decimal.TryParse(value.Replace(",", ".").Replace("'", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out notUsed))
      {
        // The current value has decimal places
        if (BitConverter.GetBytes(decimal.GetBits(notUsed)[3])[2] > decimals)
        {
          // The decimal-place check runs before the range checks, so an input with too many digits
          // reports only that error, even if it is also out of range.
          return ErrorState.MoreThanMaxDecimalPlaces;
        }
        if (notUsed < minValue)
        {
          return ErrorState.InputValueMustBeGreater;
        }
        if (notUsed > maxValue)
        {
          return ErrorState.InputValueMustBeSmaller;
        }
      }
      else
      {
        return ErrorState.InvalidInput;
      }

      return ErrorState.NoError;
    }
  }

  #endregion
}
