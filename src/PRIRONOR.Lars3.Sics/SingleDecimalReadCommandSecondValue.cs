using System.Collections.Generic;
using System.Globalization;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Reads a reply whose first value is an echoed index and returns the second value as a
    /// decimal, e.g. "XP1801 A 26 22.5" for "XP1801 26 0".
    /// </summary>
    public class SingleDecimalReadCommandSecondValue : SingleReadCommand<decimal>
    {
        public SingleDecimalReadCommandSecondValue(ISicsClient sicsClient, string cmd, string responseCode = null)
            : base(sicsClient, Parse, cmd, new[] { responseCode })
        {
        }

        private static decimal Parse(IReadOnlyList<string> data)
        {
            decimal value;
            if (data.Count < 3 || !decimal.TryParse(data[2], NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                throw new ResponseParsingException();
            }

            return value;
        }
    }
}
