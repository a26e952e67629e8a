/*
 * A command sent to the device as one JSON line: name, string arguments and token.
 */
using System.Collections.Generic;

namespace PRIRONOR.Lars3.Checkweigher.Communication
{
    public class CommandMessage
    {
        public string Command { get; set; }

        public Dictionary<string, string> Args { get; set; }

        public string Token { get; set; }
    }
}
