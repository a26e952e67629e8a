using System;
using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportExtendedItems;

namespace PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems
{
    /// <summary>
    /// A table element of one of the NamedTableType layouts; the column labels are stored as the
    /// metadata Column1Label to ColumnNLabel. Its rows are its children.
    /// </summary>
    [Serializable]
    public class NamedTable : NamedXmlElement
    {
        public NamedTable(NamedTableType tableType, string attrLabelValue, string attrKeyValue)
            : base(NamedTableCreator.GetElementName(tableType), attrLabelValue, attrKeyValue)
        {
            TableType = tableType;
        }

        public NamedTableType TableType { get; }
    }

    /// <summary>
    /// Creates named tables. A table takes as many column labels as its layout has columns; further
    /// labels are dropped.
    /// </summary>
    public static class NamedTableCreator
    {
        public static NamedTable NamedTable(NamedTableType tableType)
        {
            return NamedTable(tableType, "", "");
        }

        public static NamedTable NamedTable(NamedTableType tableType, string label, string key, params string[] columnLabels)
        {
            var table = new NamedTable(tableType, label, key);
            int noOfColumns = GetNoOfColumns(tableType);
            for (int i = 0; i < noOfColumns && i < columnLabels.Length; i++)
            {
                table.addMetaData("Column" + (i + 1) + "Label", columnLabels[i] ?? "");
            }
            return table;
        }

        public static NamedTable NamedTable(NamedTableType tableType, string label, string key, List<string> columnLabels)
        {
            return NamedTable(tableType, label, key, (columnLabels ?? new List<string>()).ToArray());
        }

        public static NamedTable OneColumnNoGridTable(string label = "", string key = "")
        {
            return NamedTable(NamedTableType.OneColumnNoGridTable, label, key);
        }

        public static NamedTable ThreeColumnTable(string label, string key, string column1Label, string column2Label, string column3Label)
        {
            return NamedTable(NamedTableType.ThreeColumnTable, label, key, column1Label, column2Label, column3Label);
        }

        /// <summary>
        /// Number of value columns of the layout; 0 for None.
        /// </summary>
        public static int GetNoOfColumns(NamedTableType tableType)
        {
            switch (tableType)
            {
                case NamedTableType.OneColumnTable:
                case NamedTableType.OneColumnNoGridTable:
                case NamedTableType.OnePictureTable:
                    return 1;
                case NamedTableType.TwoColumnTable:
                case NamedTableType.TwoColumnChecklistTable:
                case NamedTableType.TwoColumnNoGridTable:
                case NamedTableType.LabeledTwoColumnsWithSpaceTable:
                case NamedTableType.LabeledTwoColumnsSplittedWithSpaceTable:
                case NamedTableType.TwoPictureTable:
                    return 2;
                case NamedTableType.ThreeColumnTable:
                case NamedTableType.ThreeColumnNoGridTable:
                case NamedTableType.ThreeColumnChecklistTable:
                case NamedTableType.LabeledThreeColumnsTable:
                    return 3;
                case NamedTableType.FourColumnTable:
                case NamedTableType.FourColumnNoGridTable:
                case NamedTableType.LabeledFourColumnsTable:
                case NamedTableType.LabeledFourColumnsWithSpaceTable:
                    return 4;
                case NamedTableType.LabeledFiveColumnsTable:
                    return 5;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The row layout that belongs to a table layout; None for the picture tables.
        /// </summary>
        public static NamedRowType GetNamedRowType(NamedTableType tableType)
        {
            switch (tableType)
            {
                case NamedTableType.OneColumnTable: return NamedRowType.OneColumnRow;
                case NamedTableType.OneColumnNoGridTable: return NamedRowType.OneColumnNoGridRow;
                case NamedTableType.TwoColumnTable: return NamedRowType.TwoColumnRow;
                case NamedTableType.TwoColumnChecklistTable: return NamedRowType.TwoColumnChecklistTableRow;
                case NamedTableType.TwoColumnNoGridTable: return NamedRowType.TwoColumnNoGridRow;
                case NamedTableType.LabeledTwoColumnsWithSpaceTable: return NamedRowType.LabeledTwoColumnsWithSpaceRow;
                case NamedTableType.LabeledTwoColumnsSplittedWithSpaceTable: return NamedRowType.LabeledTwoColumnsSplittedWithSpaceRow;
                case NamedTableType.ThreeColumnTable: return NamedRowType.ThreeColumnRow;
                case NamedTableType.ThreeColumnNoGridTable: return NamedRowType.ThreeColumnNoGridTableRow;
                case NamedTableType.ThreeColumnChecklistTable: return NamedRowType.ThreeColumnChecklistRow;
                case NamedTableType.LabeledThreeColumnsTable: return NamedRowType.LabeledThreeColumnsRow;
                case NamedTableType.FourColumnTable: return NamedRowType.FourColumnRow;
                case NamedTableType.FourColumnNoGridTable: return NamedRowType.FourColumnNoGridRow;
                case NamedTableType.LabeledFourColumnsTable: return NamedRowType.LabeledFourColumnsRow;
                case NamedTableType.LabeledFourColumnsWithSpaceTable: return NamedRowType.LabeledFourColumnsWithSpaceRow;
                case NamedTableType.LabeledFiveColumnsTable: return NamedRowType.LabeledFiveColumnsRow;
                default: return NamedRowType.None;
            }
        }

        internal static string GetElementName(NamedTableType tableType)
        {
            return tableType == NamedTableType.None ? "Table" : tableType.ToString();
        }
    }

    /// <summary>
    /// Creates named rows. A row takes as many column values as its layout has columns, stored as the
    /// metadata Column1 to ColumnN; further values are dropped.
    /// </summary>
    public static class NamedRowCreator
    {
        public static NamedRow NamedRow(NamedRowType rowType, string label, string key, params string[] columns)
        {
            var row = new NamedRow(GetElementName(rowType), label, key);
            int noOfColumns = GetNoOfColumns(rowType);
            for (int i = 0; i < noOfColumns && i < columns.Length; i++)
            {
                row.addMetaData("Column" + (i + 1), columns[i] ?? "");
            }
            return row;
        }

        public static NamedRow NamedRow(NamedRowType rowType, string label, string key, List<string> columns)
        {
            return NamedRow(rowType, label, key, (columns ?? new List<string>()).ToArray());
        }

        public static NamedRow OneColumnNoGridRow(string label, string key, string column1)
        {
            return NamedRow(NamedRowType.OneColumnNoGridRow, label, key, column1);
        }

        public static NamedRow ThreeColumnRow(string label, string key, string column1, string column2, string column3)
        {
            return NamedRow(NamedRowType.ThreeColumnRow, label, key, column1, column2, column3);
        }

        private static int GetNoOfColumns(NamedRowType rowType)
        {
            switch (rowType)
            {
                case NamedRowType.OneColumnRow:
                case NamedRowType.OneColumnNoGridRow:
                    return 1;
                case NamedRowType.TwoColumnRow:
                case NamedRowType.TwoColumnChecklistTableRow:
                case NamedRowType.TwoColumnNoGridRow:
                case NamedRowType.LabeledTwoColumnsWithSpaceRow:
                case NamedRowType.LabeledTwoColumnsSplittedWithSpaceRow:
                    return 2;
                case NamedRowType.ThreeColumnRow:
                case NamedRowType.ThreeColumnNoGridTableRow:
                case NamedRowType.ThreeColumnChecklistRow:
                case NamedRowType.LabeledThreeColumnsRow:
                    return 3;
                case NamedRowType.FourColumnRow:
                case NamedRowType.FourColumnNoGridRow:
                case NamedRowType.LabeledFourColumnsRow:
                case NamedRowType.LabeledFourColumnsWithSpaceRow:
                    return 4;
                case NamedRowType.LabeledFiveColumnsRow:
                    return 5;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The element name the report serializers know the row layout by.
        /// </summary>
        private static string GetElementName(NamedRowType rowType)
        {
            switch (rowType)
            {
                case NamedRowType.None:
                    return "Row";
                case NamedRowType.ThreeColumnNoGridTableRow:
                    return "ThreeColumnNoGridRow";
                default:
                    return rowType.ToString();
            }
        }
    }
}
