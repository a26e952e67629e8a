/*
 * Wraps the SICS status command for DRAVOLIA balances. A reply whose first field is "C" keeps the
 * command waiting for a further reply instead of finishing it, and any other reply goes to the
 * base handling.
 */
using PRIRONOR.Lars3.Sics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRONOR.Lars3.Balance.OemBalances.DRAVOLIA
{
    public class StatusCommand : PRIRONOR.Lars3.Sics.StatusCommand
    {
        public StatusCommand(ISicsClient sicsClient, string requestCode, string responseCode = null)
            : base(sicsClient, requestCode, responseCode)
        {
        }

        public StatusCommand(ISicsClient sicsClient, string requestCode, IEnumerable<string> responseCodes)
            : base(sicsClient, requestCode, responseCodes)
        {
        }

        protected override State OnNewResponse(Response response)
        {
            // An empty reply throws ResponseParsingException, because First below needs at least
            // one field.
            if (response.Data.Count < 1)
            {
                throw new ResponseParsingException();
            }

            if (response.Data.First() == "C")
            {
                return State.WaitForNewResponse;
            }

            return base.OnNewResponse(response);
        }
    }
}
