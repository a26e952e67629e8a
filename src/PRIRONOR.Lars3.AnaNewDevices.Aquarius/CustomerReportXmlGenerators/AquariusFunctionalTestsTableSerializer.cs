using System;
using System.Linq;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators
{
    /// <summary>
    /// Picks the XML table and row element names for Aquarius functional test tables by column
    /// count and by the item ids of the table and its parent.
    /// </summary>
    public class AquariusFunctionalTestsTableSerializer : CertificateTableSerializer
    {
        /// <summary>
        /// The function groups two generic columns to a special table , like instead of the generic TwoColumnTable a TwoColumnCheckListTable is used.
        /// </summary>
        /// <param name="customerReportItem">complete Table (from definition till last row)</param>
        /// <param name="isTableSupported">out : True, if table will be handled with special table function or false, if no special treatment will be applied. </param>
        /// <param name="NoOfColumns"> no of columns in table </param>
        /// <param name="TableElementName">The name of the Element, which should be used</param>
        /// <param name="RowElementName">The name of the row element, which should be used</param>
        protected override void getSmartCheckTableInfo(ICustomerReportItem customerReportItem, out Boolean isTableSupported, out int NoOfColumns, out String TableElementName, out String RowElementName)
        {
            // Defaults mean "not supported", so every early return leaves the table to generic
            // handling.
            NoOfColumns = -1;
            TableElementName = "";
            RowElementName = "";
            isTableSupported = false;
            Table tableInput = customerReportItem as Table;
            if (tableInput == null)
            {
                // A non-Table item is only logged; the out values keep their unsupported defaults.
                writeLog(eLogMsgType.error, "<!-- ", "CustomerReportItem " + customerReportItem.getClassName() + " is not a Table", "-->");
                return;
            }
            // The column count is set before the type check, so it is reported even for tables
            // left to generic handling.
            NoOfColumns = TableBuilder.getNoOfColumns(tableInput);

            // Only the exact Table type gets a special layout; subclasses of Table return here as
            // unsupported.
            if (!tableInput.GetType().Name.Equals("Table")) return;


            switch (NoOfColumns)
            {
                case 1:
                    // One-column tables inside the "Remarks" section are written without a grid;
                    // other one-column tables use the base choice.
                    if (customerReportItem.getParent().getItemId() == "Remarks")
                    {
                        TableElementName = "OneColumnNoGridTable";
                        RowElementName = "OneColumnNoGridRow";
                        isTableSupported = true;
                    }
                    else
                    {
                        // The base call overwrites all four out values, including NoOfColumns.
                        base.getSmartCheckTableInfo(customerReportItem, out isTableSupported, out NoOfColumns, out TableElementName, out RowElementName);
                    }
                    break;
                case 2:
                    // Any parent whose id starts with "TestEquipment" gets the gridless two-column
                    // layout, which wins over the item's own id.
                    if (customerReportItem.getParent().getItemId().StartsWith("TestEquipment"))
                    {
                        TableElementName = "TwoColumnNoGridTable";
                        RowElementName = "TwoColumnNoGridRow";
                        isTableSupported = true;
                    }
                    else
                    {
                        // As-found/as-left pairs are matched on the table's own id, not the
                        // parent's.
                        if (customerReportItem.getItemId().StartsWith("AsFoundAsLeft"))
                        {
                            TableElementName = "LabeledTwoColumnsWithSpaceTable";
                            RowElementName = "LabeledTwoColumnsWithSpaceRow";
                            isTableSupported = true;
                        }
                        else
                        {
                            TableElementName = "TwoColumnChecklistTable ";
                            RowElementName = "TwoColumnChecklistTableRow ";
                            isTableSupported = true;
                        }
                    }
                    break;
                case 3:
                    TableElementName = "LabeledThreeColumnsTable";
                    RowElementName = "LabeledThreeColumnsRow";
                    isTableSupported = true;
                    break;
                case 4:
                    TableElementName = "LabeledFourColumnsTable";
                    RowElementName = "LabeledFourColumnsRow";
                    isTableSupported = true;
                    break;
                case 5:
                    TableElementName = "LabeledFiveColumnsTable";
                    RowElementName = "LabeledFiveColumnsRow";
                    isTableSupported = true;
                    break;
                // Zero, negative and more than five columns fall back to the base layout.
                default:
                    base.getSmartCheckTableInfo(customerReportItem, out isTableSupported, out NoOfColumns, out TableElementName, out RowElementName);
                    break;
            }
        }

        /// <summary>
        /// Function creates an element (, Text=&quot; ... &quot;), can be overwritten by specialized formatter
        /// </summary>
        /// <param name="inTable">One row of this table will be serialized</param>
        protected override String getLabelAttributStringForTableElement(ICustomerReportItem inTable)
        {
            // A null item gives an empty attribute string after a warning, so the element is
            // written without a label.
            if (inTable == null)
            {
                writeLog(eLogMsgType.warning, "<!-- ", "Can't create AttributeString for a TableElemet, if CustomerReportItem doesn't exist", "-->");
                return "";
            }
            String s = inTable.getTitleAndValueAsOneString(" ");
            return (s.Length > 0 ? base.getLabelAttributStringForTableElement(inTable) : " Label=\"" + s + "\"");
        }
    }
}
