/*
 * Report item for text. It has no parameterless constructor, so an id is always given.
 */
using System;

namespace PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems
{
    [Serializable]
    public class Text : CustomerReportItem
    {
        /// <summary>
        /// Passes only the id; title and value stay "".
        /// </summary>
        public Text(string InItemId)
            : base(InItemId)
        {
        }

        public Text(string InItemId, string inTitle)
            : base(InItemId, inTitle)
        {
        }

        public Text(string InItemId, string inTitle, string inValue)
            : base(InItemId, inTitle, inValue)
        {
        }
    }
}
