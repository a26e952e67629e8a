using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper
{
    /// <summary>
    /// Builds plain report tables: the first row of a table holds the column labels, every further
    /// row one value per column.
    /// </summary>
    public static class TableBuilder
    {
        public static ICustomerReportItem createTable(string tableId, string tableTitle, params string[] columnLabels)
        {
            ICustomerReportItem table = new Table(tableId ?? "", tableTitle ?? "");
            ICustomerReportItem header = new Row("", "");
            foreach (var label in columnLabels)
            {
                ICustomerReportItem cell = new Text("", "", label ?? "");
                cell.setValueType(EValueType.Text);
                header.addChild(ref cell);
            }
            table.addChild(ref header);
            return table;
        }

        /// <summary>
        /// Appends a row; its id and title become the row's key and label.
        /// </summary>
        public static void addDataRowToTable(ICustomerReportItem table, string rowId, string rowTitle, params string[] values)
        {
            ICustomerReportItem row = new Row(rowId ?? "", rowTitle ?? "");
            foreach (var value in values)
            {
                ICustomerReportItem cell = new Text("", "", value ?? "");
                cell.setValueType(EValueType.Text);
                row.addChild(ref cell);
            }
            table.addChild(ref row);
        }

        /// <summary>
        /// The number of column labels; -1 for a table without a label row.
        /// </summary>
        public static int getNoOfColumns(ICustomerReportItem table)
        {
            var header = table?.getChild(0);
            return header == null ? -1 : header.getNoOfChildren();
        }
    }
}
