using System.Collections.Generic;
using System.Globalization;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Reads a reply of two fields and returns the second as an unsigned integer.
    /// </summary>
    public class SingleUIntReadCommand : SingleReadCommand<uint>
    {
        public SingleUIntReadCommand(ISicsClient sicsClient, string cmd, string responseCode = null)
            : base(sicsClient, Parse, cmd, new[] { responseCode })
        {
        }

        private static uint Parse(IReadOnlyList<string> data)
        {
            uint value;
            if (data.Count != 2 || !uint.TryParse(data[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                throw new ResponseParsingException();
            }

            return value;
        }
    }
}
