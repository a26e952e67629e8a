using System;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportExtendedItems;

namespace PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems
{
    /// <summary>
    /// Starts a new page in the report.
    /// </summary>
    [Serializable]
    public class PageBreak : NamedXmlElement
    {
        public PageBreak() : base("PageBreak")
        {
        }
    }
}
