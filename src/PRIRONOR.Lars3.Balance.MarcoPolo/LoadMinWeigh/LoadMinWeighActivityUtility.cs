/*
 * Static helpers for the activity: a check that reports which rule a decimal breaks, either too
 * many places or out of range, and a parse-and-round routine for numbers read as text.
 */
using System;
using System.Globalization;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.LoadMinWeigh
{
    public class LoadMinWeighActivityUtility
    {
        public enum ErrorState
        {
            NoError,
            MoreThanMaxDecimalPlaces,
            InputValueMustBeGreater,
            InputValueMustBeSmallerOrEqual
        }
        
        public static ErrorState TestDecimalValues(decimal value, decimal minValue, decimal maxValue, int decimals)
        {
            // Element 3 of decimal.GetBits is the flags word, whose third byte is the scale. Scale
            // counts trailing zeros too, so 1.50M has scale 2 and fails a limit of 1.
            if (BitConverter.GetBytes(decimal.GetBits(value)[3])[2] > decimals)
            {
                return ErrorState.MoreThanMaxDecimalPlaces;
            }
            // Decimal places are checked before the range, so a value that breaks both rules
            // reports the decimal-place error.
            if (value < minValue)
            {
                return ErrorState.InputValueMustBeGreater;
            }
            if (value > maxValue)
            {
                return ErrorState.InputValueMustBeSmallerOrEqual;
            }
            return ErrorState.NoError;
        }

        public static decimal RoundDecimalValue(string input, int decimalPlaces)
        {
            // A string that does not parse leaves zero here, so empty text yields 0.
            decimal.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out var decimalValue);
            decimal roundedValue = Math.Round(decimalValue, decimalPlaces, MidpointRounding.AwayFromZero);
            var roundedString = roundedValue.ToString(CultureInfo.InvariantCulture);
            // Zeros are trimmed only when a point is present, so "100" stays whole. For example
            // "0.12000" with four places rounds to 0.1200, is trimmed to "0.12" and parses back as
            // 0.12 with scale 2.
            if (roundedString.Contains(".")) roundedString = roundedString.TrimEnd('0');
            decimal.TryParse(roundedString, NumberStyles.Any, CultureInfo.InvariantCulture, out var result);
        
            return result;
        }
    }
}
