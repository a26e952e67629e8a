/*
 * Report item for a table. Its attributes are stored in the base metadata dictionary.
 */
using System;

namespace PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems
{
    [Serializable]
    public class Table : CustomerReportItem
    {
        public Table()
        {
        }

        public Table(string InItemId)
            : base(InItemId)
        {
        }

        public Table(string InItemId, string inTitle)
            : base(InItemId, inTitle)
        {
        }

        public Table(string InItemId, string inTitle, string inValue)
            : base(InItemId, inTitle, inValue)
        {
        }

        /// <summary>
        /// Goes through addMetaData, so setting the same key a second time throws.
        /// </summary>
        public virtual void setTableAttribute(string key, string value)
        {
                this.addMetaData(key, value);
        }
    }
}
