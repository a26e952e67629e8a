using System;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Reads a list: every reply line ("B" lines and the final "A" line) goes to the callback.
    /// </summary>
    public class ListReadCommand : StatusCommand
    {
        public delegate void ProcessNewItemDelegate(IReadOnlyList<string> data);

        private readonly ProcessNewItemDelegate _processNewItem;

        public ListReadCommand(ISicsClient sicsClient, ProcessNewItemDelegate processNewItem, string cmd, string responseCode = null)
            : base(sicsClient, cmd, responseCode)
        {
            if (processNewItem == null) throw new ArgumentNullException(nameof(processNewItem));

            _processNewItem = processNewItem;
        }

        protected override State OnNewResponse(Response response)
        {
            var state = base.OnNewResponse(response);

            _processNewItem.Invoke(response.Data);

            return state;
        }
    }
}
