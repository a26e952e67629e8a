/*
 * Report item for a section. One constructor also records optional Label, Key and NotStandard
 * entries as metadata.
 */
using System;

namespace PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems
{
    [Serializable]
    public class Section : CustomerReportItem
    {
        public Section(string InItemId, string inTitle)
            : base(InItemId, inTitle)
        {
        }

        public Section(string InItemId, string inTitle, string inValue)
            : base(InItemId, inTitle, inValue)
        {
        }

        /// <summary>
        /// Label and Key are added whenever they are non-null, even if empty.
        /// </summary>
        public Section(string InItemId, string inTitle, string inLabel, string inKey, string inNotStandard = null)
            : base(InItemId, inTitle)
        {
            if (inLabel != null)
                this.addMetaData("Label", inLabel);

            if (inKey != null)
                this.addMetaData("Key", inKey);

            // NotStandard is stored only when non-empty, so the default null adds nothing.
            if (!String.IsNullOrEmpty(inNotStandard))
                this.addMetaData("NotStandard", inNotStandard);
        }
    }
}
