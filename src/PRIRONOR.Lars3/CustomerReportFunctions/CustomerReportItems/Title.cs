/*
 * Report item for a title. It adds no behaviour and only exposes the base constructors.
 */
using System;

namespace PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems
{
    [Serializable]
    public class Title : CustomerReportItem
    {
        public Title()
        {
        }

        public Title(string InItemId)
            : base(InItemId)
        {
        }

        public Title(string InItemId, string inTitle)
            : base(InItemId, inTitle)
        {
        }

        public Title(string InItemId, string inTitle, string inValue)
            : base(InItemId, inTitle, inValue)
        {
        }
    }
}
