using System;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.Weighing
{
    /// <summary>
    /// Turns a weight the user typed into a <see cref="Weight"/>; input that is no weight or is
    /// negative throws an ArgumentException whose message the view shows.
    /// </summary>
    public static class WeightInputValidation
    {
        /// <summary>
        /// The value in the given unit, parsed in the current culture.
        /// </summary>
        public static Weight FromString(string value, Unit unit)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException(Text.ArgumentExceptionInputNotValid);
            }

            var weight = Weight.FromString(value.Trim(), unit);
            if (weight.Gram < 0)
            {
                throw new ArgumentException(Text.ArgumentExceptionInputNotValid);
            }

            return weight;
        }
    }
}
