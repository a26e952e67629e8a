using System;
using System.Globalization;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// Turns a weight reply ("S S 100.0012 g", "SI D 12.3 g", "S +", "S -") into a weight sample.
    /// </summary>
    public static class WeightParser
    {
        /// <summary>
        /// "S" is a stable and "D" a dynamic value with its unit; "+" and "-" report an overload
        /// and an underload without a value. Any other status (e.g. "I", the balance cannot
        /// weigh now) fails with a CommandFailedException.
        /// </summary>
        public static IWeightSample Parse(Response response)
        {
            if (response == null) throw new ArgumentNullException(nameof(response));

            var data = response.Data;
            if (data.Count < 1)
            {
                throw new ResponseParsingException();
            }

            bool isStable;
            switch (data[0])
            {
                case "S":
                    isStable = true;
                    break;
                case "D":
                    isStable = false;
                    break;
                case "+":
                    return new WeightSample(null, LoadRange.Overload, false, Unit.None);
                case "-":
                    return new WeightSample(null, LoadRange.Underload, false, Unit.None);
                default:
                    throw new CommandFailedException(response, "The balance cannot weigh now (status " + data[0] + ")");
            }

            if (data.Count != 3)
            {
                throw new ResponseParsingException();
            }

            Weight weight;
            Unit unit = data[2].ToUnit();
            try
            {
                weight = Weight.FromString(data[1], unit, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new ResponseParsingException("The weight " + data[1] + " " + data[2] + " cannot be read", e);
            }

            return new WeightSample(weight, LoadRange.Normal, isStable, unit);
        }
    }
}
