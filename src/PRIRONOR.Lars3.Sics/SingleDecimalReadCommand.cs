using System.Collections.Generic;
using System.Globalization;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Reads a reply and returns its second field as a decimal in invariant format, e.g.
    /// "XP0126 A 22.5"; a trailing unit field is allowed.
    /// </summary>
    public class SingleDecimalReadCommand : SingleReadCommand<decimal>
    {
        public SingleDecimalReadCommand(ISicsClient sicsClient, string cmd, string responseCode = null)
            : base(sicsClient, Parse, cmd, new[] { responseCode })
        {
        }

        private static decimal Parse(IReadOnlyList<string> data)
        {
            decimal value;
            if (data.Count < 2 || !decimal.TryParse(data[1], NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                throw new ResponseParsingException();
            }

            return value;
        }
    }
}
