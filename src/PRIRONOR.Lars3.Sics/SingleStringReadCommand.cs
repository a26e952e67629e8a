using System.Collections.Generic;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Reads a reply of two fields and returns the second, e.g. "I4 A "B123456789"".
    /// </summary>
    public class SingleStringReadCommand : SingleReadCommand<string>
    {
        public SingleStringReadCommand(ISicsClient sicsClient, string cmd, string responseCode = null)
            : base(sicsClient, Parse, cmd, new[] { responseCode })
        {
        }

        private static string Parse(IReadOnlyList<string> data)
        {
            if (data.Count != 2)
            {
                throw new ResponseParsingException();
            }

            return data[1];
        }
    }
}
