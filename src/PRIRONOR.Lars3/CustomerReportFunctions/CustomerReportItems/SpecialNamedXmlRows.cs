/*
 * Defines two report tree elements built on NamedXmlElement that carry their data as string
 * metadata rather than as a value or children. NamedRow passes the element name, label and key to
 * the base constructor, then runs each column argument through NOTNULL and stores it under Column1
 * onward, in argument order. Signature_Standard fixes the element name and stores its Key, an
 * empty Label and the signature payload. Both use addMetaData, which calls Dictionary.Add, so each
 * key can be stored only once per item.
 */
using System;
using System.Runtime.ConstrainedExecution;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportExtendedItems;
using Prism.Events;
using System.Drawing.Printing;

namespace PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems
{
    /// <summary>
    /// Row whose columns are stored as metadata entries Column1 to ColumnN, with N from 1 to 5
    /// depending on the constructor.
    /// </summary>
    [Serializable]
    public class NamedRow : NamedXmlElement
    {
        /// <summary>
        /// This constructor adds no column entries itself, so reading any ColumnN key relies on
        /// getMetaDataValue returning an empty string for a missing key.
        /// </summary>
        public NamedRow(string elementName) : base(elementName)
        {
        }

        public NamedRow(string elementName, string attrLabelValue) : base(elementName, attrLabelValue)
        {
        }

        public NamedRow(string elementName, string attrLabelValue, string attrKeyValue) : base(elementName, attrLabelValue, attrKeyValue)
        {
        }

        public NamedRow(string elementName, string attrLabelValue, string attrKeyValue, string attrColumn1) : base(elementName, attrLabelValue, attrKeyValue)
        {
            // NOTNULL takes the argument by reference so it can change it before it is stored as
            // metadata.
            NOTNULL(ref attrColumn1);

            addMetaData("Column1", attrColumn1);
        }

        /// <summary>
        /// Every NOTNULL call runs before the first addMetaData, the order kept by the larger
        /// overloads too; keys are numbered by argument position, so attrColumn2 always lands under
        /// Column2.
        /// </summary>
        public NamedRow(string elementName, string attrLabelValue, string attrKeyValue, string attrColumn1, string attrColumn2) : base(elementName, attrLabelValue, attrKeyValue)
        {
            NOTNULL(ref attrColumn1);
            NOTNULL(ref attrColumn2);

            addMetaData("Column1", attrColumn1);
            addMetaData("Column2", attrColumn2);
        }

        public NamedRow(string elementName, string attrLabelValue, string attrKeyValue, string attrColumn1, string attrColumn2, string attrColumn3) : base(elementName, attrLabelValue, attrKeyValue)
        {
            NOTNULL(ref attrColumn1);
            NOTNULL(ref attrColumn2);
            NOTNULL(ref attrColumn3);

            addMetaData("Column1", attrColumn1);
            addMetaData("Column2", attrColumn2);
            addMetaData("Column3", attrColumn3);
        }

        public NamedRow(string elementName, string attrLabelValue, string attrKeyValue, string attrColumn1, string attrColumn2, string attrColumn3, string attrColumn4)
            : base(elementName, attrLabelValue, attrKeyValue)
        {
            NOTNULL(ref attrColumn1);
            NOTNULL(ref attrColumn2);
            NOTNULL(ref attrColumn3);
            NOTNULL(ref attrColumn4);

            addMetaData("Column1", attrColumn1);
            addMetaData("Column2", attrColumn2);
            addMetaData("Column3", attrColumn3);
            addMetaData("Column4", attrColumn4);
        }

        /// <summary>
        /// This is the widest overload; callers read the columns back with
        /// getMetaDataValue("Column1") through getMetaDataValue("Column5").
        /// </summary>
        public NamedRow(string elementName, string attrLabelValue, string attrKeyValue, string attrColumn1, string attrColumn2, string attrColumn3, string attrColumn4, string attrColumn5)
            : base(elementName, attrLabelValue, attrKeyValue)
        {
            NOTNULL(ref attrColumn1);
            NOTNULL(ref attrColumn2);
            NOTNULL(ref attrColumn3);
            NOTNULL(ref attrColumn4);
            NOTNULL(ref attrColumn5);

            addMetaData("Column1", attrColumn1);
            addMetaData("Column2", attrColumn2);
            addMetaData("Column3", attrColumn3);
            addMetaData("Column4", attrColumn4);
            addMetaData("Column5", attrColumn5);
        }
    }

    /// <summary>
    /// Fixed element "Signature" with Key "Signature" and an empty Label; the signature payload
    /// goes under the SignatureData metadata key.
    /// </summary>
    public class Signature_Standard : NamedXmlElement
    {
        public Signature_Standard(string SignatureData) : base("Signature")
        {
            // The payload passes through NOTNULL before it is stored. Label is stored as an empty
            // string rather than left out, so the Label entry is present in the metadata
            // dictionary.
            NOTNULL(ref SignatureData);

            addMetaData("Key", "Signature");
            addMetaData("Label", "");
            addMetaData("SignatureData", SignatureData);
        }
    }
}
