using System.Collections.Generic;
using System.Globalization;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Reads a reply of two fields and returns the second as an integer, e.g. "XP0600 A 0".
    /// </summary>
    public class SingleIntReadCommand : SingleReadCommand<int>
    {
        public SingleIntReadCommand(ISicsClient sicsClient, string cmd, string responseCode = null)
            : base(sicsClient, Parse, cmd, new[] { responseCode })
        {
        }

        private static int Parse(IReadOnlyList<string> data)
        {
            int value;
            if (data.Count != 2 || !int.TryParse(data[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                throw new ResponseParsingException();
            }

            return value;
        }
    }
}
