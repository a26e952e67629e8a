/*
 * Writes the key-value entries named in BinReportReader so that BinSectionConverter can read them
 * back: child sections with a running count, embedded XDocuments, and named tables. A named table
 * has to be built in order. First the header, which sets NoOfRows to 0; then, if wanted, the
 * column mapping while no row exists; then each row followed by its cells, because cells always go
 * to the newest row. A wrong order, a duplicate or a null required argument throws rather than
 * returning a status. Each method changes the passed BinSection in place.
 */
using System.Xml.Linq;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using System;
using PRIRONOR.Lars3.Activity;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report
{
    public class BinSectionCreatorTool
    {
        /// <summary>
        /// Adds subBinSection as a child and keeps NoOfSubBinSectionDataKey equal to the number of
        /// children added this way.
        /// </summary>
        public static void BinSection_AddSubBinSection(ref BinSection binSection, ref BinSection subBinSection)
        {
            int noOfSubBinSection = binSection.GetValueAsInt(BinReportReader.NoOfSubBinSectionDataKey, "");
            // A negative count is read as meaning the counter is not there yet, so it is created
            // with 0 before the first increment; later calls only replace it.
            if (0 > noOfSubBinSection)
            {
                noOfSubBinSection = 0;
                binSection.AddKeyValue(BinReportReader.NoOfSubBinSectionDataKey, noOfSubBinSection);
            }

            binSection.addChild(ref subBinSection);
            noOfSubBinSection++;
            // The new count is stored as a string tagged EValueType.Int.
            binSection.ReplaceValue(BinReportReader.NoOfSubBinSectionDataKey, noOfSubBinSection.ToString(),
                EValueType.Int);
        }

        /// <summary>
        /// Wraps xDoc in a new child section named childName. The child is marked with the
        /// XDocument converter value, which ConverterBinSectionToXDocument checks for.
        /// </summary>
        public static void BinSection_AddXDocument(IActivity activity, ref BinSection binSection, XDocument xDoc, string childName)
        {
            BinSection subBinSection = new BinSection(activity, xDoc, childName);
            subBinSection.AddKeyValue(BinReportReader.BinSectionConverterKey,
                BinReportReader.BinSectionConverterValue_XDocument, EValueType.String);

            BinSection_AddSubBinSection(ref binSection, ref subBinSection);
        }

        #region Named Table
        /// <summary>
        /// Starts a named table on this section. The optional column labels default to "", not
        /// null, and any null argument throws. A section holds only one table, so a second header
        /// throws ArgumentException.
        /// </summary>
        public static void NamedTableCreator_AddTableHeaderToBinSection(ref BinSection binSelection, string tableLabel, string tableKey, string column1Label, string column2Label = "", string column3Label = "", string column4Label = "", string column5Label = "")
        {
            if (null == binSelection)
                throw new System.ArgumentNullException("binSelection");
            if (null == tableLabel ||
                null == tableKey ||
                null == column1Label ||
                null == column2Label ||
                null == column3Label ||
                null == column4Label ||
                null == column5Label
                )
                throw new System.ArgumentNullException("tableLabel");
            string addHeader = binSelection.GetValueAsString(BinReportReader.BinSectionConverterKey, "");
            if (null != addHeader && addHeader.Equals(BinReportReader.BinSectionConverterValue_NamedTable))
                throw new System.ArgumentException(@"The BinSection already contains a table, please use another BinSection (e.g. Child) or remove the existing table first.");
            binSelection.AddKeyValue(BinReportReader.BinSectionConverterKey, BinReportReader.BinSectionConverterValue_NamedTable, EValueType.String);
            binSelection.AddKeyValue(BinReportReader.TableLabelAttrKey, tableLabel, EValueType.String);
            binSelection.AddKeyValue(BinReportReader.TableKeyAttrKey, tableKey, EValueType.String);
            binSelection.AddKeyValue(BinReportReader.TableColumnLabelAttrKey_1, column1Label, EValueType.String);
            binSelection.AddKeyValue(BinReportReader.TableColumnLabelAttrKey_2, column2Label, EValueType.String);
            binSelection.AddKeyValue(BinReportReader.TableColumnLabelAttrKey_3, column3Label, EValueType.String);
            binSelection.AddKeyValue(BinReportReader.TableColumnLabelAttrKey_4, column4Label, EValueType.String);
            binSelection.AddKeyValue(BinReportReader.TableColumnLabelAttrKey_5, column5Label, EValueType.String);

            // The row count starts at 0, and the mapping and row methods test it.
            binSelection.AddKeyValue(BinReportReader.TableNoOfRowsKey, 0);
        }

        /// <summary>
        /// Stores the column prefixes that cell keys are built from. It must run after the header
        /// and before the first row.
        /// </summary>
        public static void NamedTableCreator_AddTableMappingToBinSection(ref BinSection binSelection,
            string tableColumn1Mapping, string tableColumn2Mapping = "", string tableColumn3Mapping = "", string tableColumn4Mapping = "", string tableColumn5Mapping = "")
        {
            if (null == binSelection)
                throw new System.ArgumentNullException("binSelection");
            if (null == tableColumn1Mapping ||
                null == tableColumn1Mapping ||
                null == tableColumn2Mapping ||
                null == tableColumn3Mapping ||
                null == tableColumn4Mapping ||
                null == tableColumn5Mapping
                )
                throw new System.ArgumentNullException("tableColumn1Mapping");
            int noOfRows = binSelection.GetValueAsInt(BinReportReader.TableNoOfRowsKey, "");
            // Any count other than zero throws. This covers rows that were already added and the
            // negative count read when no header exists.
            if (0 != noOfRows)
                throw new System.Exception(@"The Table Mapping must be added directly after the table has been created with the header");

            string col1Key = binSelection.GetValueAsString(BinReportReader.TableColumnMappingKey_1, "");
            // Only the first mapping entry is checked, and a non-null read counts as a mapping
            // that is already present.
            if (null != col1Key)
                throw new System.Exception(@"The BinSection already contains a table mapping");


            binSelection.AddKeyValue(BinReportReader.TableColumnMappingKey_1, tableColumn1Mapping, EValueType.String);
            binSelection.AddKeyValue(BinReportReader.TableColumnMappingKey_2, tableColumn2Mapping, EValueType.String);
            binSelection.AddKeyValue(BinReportReader.TableColumnMappingKey_3, tableColumn3Mapping, EValueType.String);
            binSelection.AddKeyValue(BinReportReader.TableColumnMappingKey_4, tableColumn4Mapping, EValueType.String);
            binSelection.AddKeyValue(BinReportReader.TableColumnMappingKey_5, tableColumn5Mapping, EValueType.String);
        }

        /// <summary>
        /// Appends a row: the count is raised first and the new number becomes the suffix. The
        /// first call writes RowLabel_1 and RowKey_1 and sets NoOfRows to 1.
        /// </summary>
        public static void NamedTableCreator_AddTableRowToBinSection(ref BinSection binSelection, string rowLabel, string rowKey)
        {
            if (null == binSelection)
                throw new System.ArgumentNullException("binSelection");
            int noOfRows = binSelection.GetValueAsInt(BinReportReader.TableNoOfRowsKey, "");
            if (0 > noOfRows)
                throw new System.Exception(@"The Table must be added first");

            noOfRows++;
            binSelection.ReplaceValue(BinReportReader.TableNoOfRowsKey, noOfRows.ToString(), EValueType.Int);

            string rowIDSave = @"_" + noOfRows.ToString();

            binSelection.AddKeyValue(BinReportReader.RowLabelAttrKey + rowIDSave, rowLabel, EValueType.String);
            binSelection.AddKeyValue(BinReportReader.RowKeyAttrKey + rowIDSave, rowKey, EValueType.String);
        }

        /// <summary>
        /// Adds a cell to the newest row under Key + "_" + row count. Key must equal a column
        /// mapping prefix for ConverterBinSectionToNamedRow to find the cell. A cell that already
        /// exists throws. Before any row is added the suffix is "_0", a row number the converter
        /// never reads.
        /// </summary>
        public static void NamedTableCreator_AddCellToLastTableRowOfBinSection(ref BinSection binSelection, string Key, string cellData)
        {
            if (null == binSelection)
                throw new System.ArgumentNullException("binSelection");
            int noOfRows = binSelection.GetValueAsInt(BinReportReader.TableNoOfRowsKey, "");
            if (0 > noOfRows)
                throw new System.Exception(@"The Table must be added first");

            string cellKey = Key + @"_" + noOfRows.ToString();
            string colData = binSelection.GetValueAsString(cellKey, "");
            if (null != colData)
                throw new System.Exception(@"The Cell with the key " + cellKey + @" already exists");
            binSelection.AddKeyValue(cellKey, cellData, EValueType.String);

        }

        /// <summary>
        /// columnIndex is 1-based. The cell key is the column mapping prefix plus "_" plus the row
        /// number, as ConverterBinSectionToNamedRow reads it, or ANONYM_COLUMN_ plus the index plus
        /// "_" plus the row number when there is no mapping.
        /// </summary>
        public static void NamedTableCreator_AddCellToLastTableRowOfBinSection(ref BinSection binSelection, int columnIndex, string cellData, bool replaceIfExist = false)
        {
            if (null == binSelection)
                throw new System.ArgumentNullException("binSelection");
            if (1 > columnIndex)
                throw new System.Exception(@"The Column Index must > 0");
            if (null == cellData)
                throw new System.ArgumentNullException("cellData");


            int noOfRows = binSelection.GetValueAsInt(BinReportReader.TableNoOfRowsKey, "");
            if (0 > noOfRows)
                throw new System.Exception(@"The Table must be added first");

            // Reads TableColumnMappingKey_<columnIndex>, the same key form as
            // TableColumnMappingKey_1 to _5.
            string cellKey = binSelection.GetValueAsString(BinReportReader.TableColumnMappingKey + @"_" + columnIndex.ToString(), "");
            if (string.IsNullOrEmpty(cellKey))
                cellKey = @"ANONYM_COLUMN_" + columnIndex.ToString() + "_" + noOfRows.ToString();
            else
                cellKey = cellKey + "_" + noOfRows.ToString();

            // A null read means the cell is new. An existing cell is replaced only when
            // replaceIfExist is true; otherwise ArgumentException is thrown.
            string colData = binSelection.GetValueAsString(cellKey, "");
            if (null == colData)
                binSelection.AddKeyValue(cellKey, cellData, EValueType.String);
            else
                if (replaceIfExist)
                binSelection.ReplaceValue(cellKey, cellData, EValueType.String);
            else
                throw new System.ArgumentException(@"The Cell with the key " + cellKey + @" already exists, use replaceIfExist to overwrite it.");

        }
        #endregion
    }
}
