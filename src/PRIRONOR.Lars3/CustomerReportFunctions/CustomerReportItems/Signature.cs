/*
 * Report item for a signature. The signature text is kept in its own read-only property rather
 * than in the base value.
 */
using System;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems
{
    [Serializable]
    public class Signature : CustomerReportItem, ICustomerReportSignature
    {
        public string SignatureValue
        {
            get;
        }

        public Signature()
        {
        }

        public Signature(string InItemId)
            : base(InItemId)
        {
        }

        public Signature(string InItemId, string inTitle)
            : base(InItemId, inTitle)
        {
        }

        /// <summary>
        /// The third argument goes to SignatureValue, not to the base value, so getValue still
        /// returns "".
        /// </summary>
        public Signature(string InItemId, string inTitle, string inValue)
            : base(InItemId, inTitle)
        {
            SignatureValue = inValue;
        }
    }
}
