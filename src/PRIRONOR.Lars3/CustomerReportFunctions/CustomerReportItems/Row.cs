/*
 * Report item for a row. It adds no behaviour and only exposes the base constructors.
 */
using System;

namespace PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems
{
    [Serializable]
    public class Row : CustomerReportItem
    {
        public Row()
        {
        }

        /// <summary>
        /// The id-only constructor is protected, so outside code must create a row with no
        /// arguments or with a title.
        /// </summary>
        protected Row(string InItemId)
            : base(InItemId)
        {
        }

        public Row(string InItemId, string inTitle)
            : base(InItemId, inTitle)
        {
        }

        public Row(string InItemId, string inTitle, string inValue)
            : base(InItemId, inTitle, inValue)
        {
        }
    }
}
