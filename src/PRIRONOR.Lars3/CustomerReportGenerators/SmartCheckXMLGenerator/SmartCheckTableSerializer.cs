using System;
using System.Collections.Generic;
using System.IO;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.CustomerReportGenerators.SmartCheckXMLGenerator
{
    /// <summary>
    /// Writes a plain report Table as one table element, with the labels of its first row as column
    /// label attributes, and one self-closing row element per further row with its cells as column
    /// attributes. The element names depend on the number of columns.
    /// </summary>
    [Serializable]
    public class SmartCheckTableSerializer : IReportItemSerializer
    {
        private static readonly ILogger Logger = new Logger();
        private readonly List<string> _log = new List<string>();

        /// <summary>
        /// The messages written while serializing, each with its prefix and postfix.
        /// </summary>
        public IReadOnlyList<string> Log
        {
            get { return _log; }
        }

        public virtual bool serialize(ICustomerReportItem customerReportItem, string Prefix, string Postfix, ref StreamWriter ioStream)
        {
            bool isSupported;
            int noOfColumns;
            string tableElementName;
            string rowElementName;
            getSmartCheckTableInfo(customerReportItem, out isSupported, out noOfColumns, out tableElementName, out rowElementName);
            if (!isSupported)
            {
                writeLog(eLogMsgType.Warning, "<!--", "CustomerReportItem " + customerReportItem.getClassName() + " is not supported by " + GetType().Name, "-->");
                return false;
            }

            writeTableStartElement(customerReportItem, Prefix, tableElementName, noOfColumns, Postfix, ref ioStream);
            // Child 0 holds the column labels.
            for (int rowIndex = 1; rowIndex < customerReportItem.getNoOfChildren(); rowIndex++)
            {
                writeRowElement(customerReportItem.getChild(rowIndex), Prefix + getTabulatorString(), rowElementName, noOfColumns, Postfix, ref ioStream);
            }
            writeTableEndElement(Prefix, tableElementName, Postfix, ref ioStream);
            return true;
        }

        public virtual string getTabulatorString()
        {
            return "  ";
        }

        public virtual string getErrorString(ICustomerReportItem customerReportItem)
        {
            return "<!-- " + GetType().Name + " can not write " + (customerReportItem?.getClassName() ?? "null") + " -->";
        }

        /// <summary>
        /// Tables of one to four columns are supported.
        /// </summary>
        protected virtual void getSmartCheckTableInfo(ICustomerReportItem customerReportItem, out bool isTableSupported, out int NoOfColumns, out string TableElementName, out string RowElementName)
        {
            isTableSupported = false;
            NoOfColumns = -1;
            TableElementName = "";
            RowElementName = "";

            if (!(customerReportItem is Table))
            {
                writeLog(eLogMsgType.Error, "<!-- ", "CustomerReportItem " + customerReportItem?.getClassName() + " is not a Table", "-->");
                return;
            }

            NoOfColumns = TableBuilder.getNoOfColumns(customerReportItem);
            switch (NoOfColumns)
            {
                case 1:
                    TableElementName = "OneColumnTable";
                    RowElementName = "OneColumnRow";
                    isTableSupported = true;
                    break;
                case 2:
                    TableElementName = "TwoColumnTable";
                    RowElementName = "TwoColumnRow";
                    isTableSupported = true;
                    break;
                case 3:
                    TableElementName = "ThreeColumnTable";
                    RowElementName = "ThreeColumnRow";
                    isTableSupported = true;
                    break;
                case 4:
                    TableElementName = "FourColumnTable";
                    RowElementName = "FourColumnRow";
                    isTableSupported = true;
                    break;
                default:
                    writeLog(eLogMsgType.Error, "<!-- ", "CustomerReportItem " + customerReportItem.getClassName() + " with " + NoOfColumns + " columns is not supported", "-->");
                    break;
            }
        }

        protected virtual void writeTableStartElement(ICustomerReportItem inTable, string Prefix, string TableElementName, int NoOfColumns, string Postfix, ref StreamWriter ioStream)
        {
            string attributes = getLabelAttributStringForTableElement(inTable) + getKeyAttributStringForTableElement(inTable);
            ICustomerReportItem header = inTable.getChild(0);
            for (int columnIndex = 0; columnIndex < NoOfColumns; columnIndex++)
            {
                attributes += getAttributeStringForColumnLabelForTableElement(columnIndex, header?.getChild(columnIndex), NoOfColumns);
            }
            ioStream.WriteLine(Prefix + "<" + TableElementName + attributes + ">" + Postfix);
        }

        protected virtual void writeTableEndElement(string Prefix, string TableElementName, string Postfix, ref StreamWriter ioStream)
        {
            ioStream.WriteLine(Prefix + "</" + TableElementName + ">" + Postfix);
        }

        protected virtual void writeRowElement(ICustomerReportItem RowCandidate, string RowPrefix, string RowElementName, int NoOfColumns, string Postfix, ref StreamWriter ioStream)
        {
            if (!(RowCandidate is Row))
            {
                writeLog(eLogMsgType.Info, "<!-- ", "Exclude " + RowCandidate?.GetType().Name + " from the table", "-->");
                return;
            }

            string attributes = getLabelAttributStringForRowElement(RowCandidate) + getKeyAttributStringForRowElement(RowCandidate);
            for (int columnIndex = 0; columnIndex < NoOfColumns; columnIndex++)
            {
                attributes += getCellAttributStringForRowElement(columnIndex, RowCandidate.getChild(columnIndex));
            }
            ioStream.WriteLine(RowPrefix + "<" + RowElementName + attributes + " />" + Postfix);
        }

        protected virtual string getAttributeStringForColumnLabelForTableElement(int ColumnIndex, ICustomerReportItem inColumnHeaderRowCell, int NoOfColumnsInTable)
        {
            if (inColumnHeaderRowCell == null)
            {
                return "";
            }
            return " Column" + (ColumnIndex + 1) + "Label=\"" + inColumnHeaderRowCell.getTitleAndValueAsOneString(" ") + "\"";
        }

        protected virtual string getLabelAttributStringForTableElement(ICustomerReportItem inTable)
        {
            return inTable == null ? "" : " Label=\"" + inTable.getTitle() + "\"";
        }

        protected virtual string getKeyAttributStringForTableElement(ICustomerReportItem inTable)
        {
            return inTable == null ? "" : " Key=\"" + inTable.getItemId() + "\"";
        }

        protected virtual string getLabelAttributStringForRowElement(ICustomerReportItem inRow)
        {
            return inRow == null ? "" : " Label=\"" + inRow.getTitle() + "\"";
        }

        protected virtual string getKeyAttributStringForRowElement(ICustomerReportItem inRow)
        {
            return inRow == null ? "" : " Key=\"" + inRow.getItemId() + "\"";
        }

        protected virtual string getCellAttributStringForRowElement(int ColumnIndex, ICustomerReportItem inCell)
        {
            return inCell == null ? "" : " Column" + (ColumnIndex + 1) + "=\"" + inCell.getValue() + "\"";
        }

        /// <summary>
        /// Keeps the message, framed by prefix and postfix, and logs it.
        /// </summary>
        protected void writeLog(eLogMsgType type, string prefix, string message, string postfix)
        {
            _log.Add(prefix + " " + type + ": " + message + " " + postfix);
            switch (type)
            {
                case eLogMsgType.Error:
                    Logger.Error(message);
                    break;
                case eLogMsgType.Warning:
                    Logger.Warn(message);
                    break;
                default:
                    Logger.Debug(message);
                    break;
            }
        }
    }
}
