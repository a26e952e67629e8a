/*
 * Status command that hands the data fields of every reply it receives to a callback given by the
 * caller, one reply at a time, while the base class decides whether the command keeps waiting.
 */
using PRIRONOR.Lars3.Sics;
using System;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.Balance.OemBalances.DRAVOLIA
{
    public class ListReadCommand : StatusCommand
    {
        public delegate void ProcessNewItemDelegate(IReadOnlyList<string> data);

        private readonly ProcessNewItemDelegate _processNewItem;

        public ListReadCommand(ISicsClient sicsClient, ProcessNewItemDelegate processNewItem, string requestCode, string responseCode = null)
            : base(sicsClient, requestCode, responseCode)
        {
            if (processNewItem == null) throw new ArgumentNullException("processNewItem");

            _processNewItem = processNewItem;
        }

        protected override State OnNewResponse(Response response)
        {
            // The base handling runs first, so a reply with no fields throws before the callback
            // sees it, while a "C" reply still reaches the callback.
            var state = base.OnNewResponse(response);

            _processNewItem.Invoke(response.Data);

            return state;
        }
    }
}
