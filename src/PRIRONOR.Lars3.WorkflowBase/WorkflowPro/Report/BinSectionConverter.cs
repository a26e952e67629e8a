/*
 * Turns BinSections written by BinSectionCreatorTool back into report items: named tables with
 * their rows, or an XDocument. Each converter first checks the converter entry stored in the
 * section, and returns null on a mismatch, a null section or a None type.
 * ConverterBinSectionToNamedTableWithRow combines the other two named converters: it builds the
 * table from the header entries, then converts rows 1 through NoOfRows and attaches each one as a
 * child.
 */
using System.Xml.Linq;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;

using System;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report
{
    public class BinSectionConverter
    {
        #region public static converter methods

        /// <summary>
        /// Returns null unless the converter entry can be read and equals NamedTable. Each label is
        /// then read with "" passed as the default.
        /// </summary>
        public static ICustomerReportItem ConverterBinSectionToNamedTable(BinSection binSection, NamedTableType tableType)
        {
            if (null == binSection)
                return null;
            if (NamedTableType.None == tableType)
                return null;
            string value;
            EValueType type;
            if (binSection.GetValue(BinReportReader.BinSectionConverterKey, out value, out type) &&
                BinReportReader.BinSectionConverterValue_NamedTable.Equals(value))
            {
                string label = binSection.GetValueAsString(BinReportReader.TableLabelAttrKey, "");
                string key = binSection.GetValueAsString(BinReportReader.TableKeyAttrKey, "");
                string columnLabel1 = binSection.GetValueAsString(BinReportReader.TableColumnLabelAttrKey_1, "");
                string columnLabel2 = binSection.GetValueAsString(BinReportReader.TableColumnLabelAttrKey_2, "");
                string columnLabel3 = binSection.GetValueAsString(BinReportReader.TableColumnLabelAttrKey_3, "");
                string columnLabel4 = binSection.GetValueAsString(BinReportReader.TableColumnLabelAttrKey_4, "");
                string columnLabel5 = binSection.GetValueAsString(BinReportReader.TableColumnLabelAttrKey_5, "");
                return NamedTableCreator.NamedTable(tableType, label, key, columnLabel1, columnLabel2, columnLabel3, columnLabel4, columnLabel5);
            }
            return null;
        }

        public static ICustomerReportItem ConverterBinSectionToNamedRow(BinSection binSection, NamedRowType RowType, int RowNo)
        {
            if (null == binSection)
                return null;
            if (NamedRowType.None == RowType)
                return null;

            // Row suffix: RowNo 3 gives "_3", which matches the keys written by
            // NamedTableCreator_AddTableRowToBinSection.
            string ending = @"_" + RowNo.ToString();

            string converterType = binSection.GetValueAsString(BinReportReader.BinSectionConverterKey, "");
            if (null != converterType && converterType.Equals(BinReportReader.BinSectionConverterValue_NamedTable))
            {
                int noOfRows = binSection.GetValueAsInt(BinReportReader.TableNoOfRowsKey, "");
                // Rows are 1-based; a table with no rows, or a RowNo above NoOfRows, yields null.
                if (0 < noOfRows && RowNo <= noOfRows)
                {
                    string rowLabel = binSection.GetValueAsString(BinReportReader.RowLabelAttrKey + ending, "");
                    string rowKey = binSection.GetValueAsString(BinReportReader.RowKeyAttrKey + ending, "");

                    // Each column value takes two lookups: the mapping entry gives a prefix, and
                    // that prefix plus the row suffix names the cell. Example:
                    // TableColumnMappingKey_1 holding "Temp" with RowNo 2 reads the cell stored
                    // under "Temp_2".
                    string columnKey = binSection.GetValueAsString(BinReportReader.TableColumnMappingKey_1, "");
                    string column1 = binSection.GetValueAsString(columnKey+ending, "");

                    columnKey = binSection.GetValueAsString(BinReportReader.TableColumnMappingKey_2, "");
                    string column2 = binSection.GetValueAsString(columnKey + ending, "");

                    columnKey = binSection.GetValueAsString(BinReportReader.TableColumnMappingKey_3, "");
                    string column3 = binSection.GetValueAsString(columnKey + ending, "");

                    columnKey = binSection.GetValueAsString(BinReportReader.TableColumnMappingKey_4, "");
                    string column4 = binSection.GetValueAsString(columnKey + ending, "");

                    columnKey = binSection.GetValueAsString(BinReportReader.TableColumnMappingKey_5, "");
                    string column5 = binSection.GetValueAsString(columnKey + ending, "");

                    return NamedRowCreator.NamedRow(RowType, rowLabel, rowKey, column1, column2, column3, column4, column5);
                }
            }
            return null;
        }

        public static ICustomerReportItem ConverterBinSectionToNamedTableWithRow(BinSection binSection, NamedTableType tableType)
        {
            ICustomerReportItem namedTable = ConverterBinSectionToNamedTable(binSection, tableType);
            if (null == namedTable)
                return null;
            // A zero or negative row count returns the table with no rows.
            int noOfRows = binSection.GetValueAsInt(BinReportReader.TableNoOfRowsKey, "");
            if (0 >= noOfRows)
                return namedTable;
            // The row type comes from the table type; when NamedTableCreator reports None, no rows
            // are added.
            NamedRowType rowType = NamedTableCreator.GetNamedRowType(tableType);
            if (rowType != NamedRowType.None)
            {
                for (int i = 1; i <= noOfRows; i++)
                {
                    // Rows that convert to null are skipped, so the table can end up with fewer
                    // children than NoOfRows.
                    ICustomerReportItem namedRow = ConverterBinSectionToNamedRow(binSection, rowType, i);
                    if (null != namedRow)
                        namedTable.addChild(ref namedRow);
                }
            }
            return namedTable;
        }

        public static XDocument ConverterBinSectionToXDocument(BinSection binSection)
        {
            if (null == binSection)
                return null;
            // Both the section type XMLStream and the converter value XDocument are needed.
            if (BinSectionType.XMLStream != binSection.SectionType)
                return null;
            string converterType = binSection.GetValueAsString(BinReportReader.BinSectionConverterKey, "");
            if (null == converterType || !BinReportReader.BinSectionConverterValue_XDocument.Equals(converterType))
                return null;
            // XDocument.Parse throws on malformed XML rather than returning null.
            return XDocument.Parse(binSection.AdditionalContent);
        }
        #endregion
    }
}
