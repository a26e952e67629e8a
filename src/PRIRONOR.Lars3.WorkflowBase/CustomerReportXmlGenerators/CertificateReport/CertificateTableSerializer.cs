/*
 * Writes Table report items as XML elements for the certificate report. serialize asks
 * getSmartCheckTableInfo for the element names that match the column count. It then writes the
 * table start element, one row element per child from index 1, and the end element. Attribute
 * strings for labels, keys and cells come from the overrides below. Unsupported items are passed
 * to writeLog and make serialize return false.
 */
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using System;
using System.Linq;
using System.IO;
using PRIRONOR.Lars3.CustomerReportGenerators.SmartCheckXMLGenerator;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;

namespace PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport
{
  public abstract class CertificateTableSerializer : SmartCheckTableSerializer
  {
    public override bool serialize(ICustomerReportItem customerReportItem, string Prefix, string Postfix, ref StreamWriter ioStream)
    {
      bool isSupported;
      int noOfColumns;
      string tableElementName;
      string rowElementName;
      // All four outputs are assigned on every path, even for unsupported items.
      getSmartCheckTableInfo(customerReportItem, out isSupported, out noOfColumns, out tableElementName, out rowElementName);

      if (isSupported == true)
      {
        string tableOuterPrefix = Prefix;
        string tableInnerPrefix = Prefix + getTabulatorString();
        writeTableStartElement(customerReportItem, tableOuterPrefix, tableElementName, noOfColumns, Postfix, ref ioStream);

        int noOfChildren = customerReportItem.getNoOfChildren();

        // Rows start at index 1; child 0 is not written as a row element.
        for (int RowIndex = 1; RowIndex < noOfChildren; RowIndex++)
        {
          ICustomerReportItem CustomReportRow = customerReportItem.getChild(RowIndex);
          writeRowElement(CustomReportRow, tableInnerPrefix, rowElementName, noOfColumns, Postfix, ref ioStream);
        }
        writeTableEndElement(tableOuterPrefix, tableElementName, Postfix, ref ioStream);
        
      }
      else
      { 
        // The message is passed with XML comment delimiters as prefix and postfix.
        writeLog(eLogMsgType.WARNING, "<!--", "CustomerReportItem " + customerReportItem.getClassName() + " is not supported by " + GetType().Name, "-->");
        return false;
      }
      return true;
    }

    protected override void getSmartCheckTableInfo(ICustomerReportItem customerReportItem, out bool isTableSupported, out int NoOfColumns, out string TableElementName, out string RowElementName)
    {
      isTableSupported = false;
      NoOfColumns = -1;
      TableElementName = "";
      RowElementName = "";

      // Anything that is not a Table leaves the outputs at their defaults: unsupported, -1 columns
      // and empty names.
      Table table = customerReportItem as Table;
      if (table != null)
      {
        NoOfColumns = TableBuilder.getNoOfColumns(table);
        // Only the exact runtime type named Table is handled; a subclass of Table is reported as
        // unsupported without a log entry.
        if (table.GetType().Name.Equals("Table") == true)
        {
          // Example: a three-column table gets ThreeColumnTable and ThreeColumnRow; five columns
          // fall to the default and are rejected.
          switch (NoOfColumns)
          {
            case 1:
              TableElementName = "OneColumnTable";
              RowElementName = "OneColumnRow";
              isTableSupported = true;
              break;
            case 2:
              // default StandardReportTable has only two columns, also for label-value pair
              TableElementName = "TwoColumnTable";
              RowElementName = "TwoColumnRow";
              // A two-column table whose parent carries the Summary title uses the
              // labeled-with-space variant instead.
              if (customerReportItem.getParent().getTitle() == Properties.WorkflowBaseText.Summary)
              {
                TableElementName = "LabeledTwoColumnsWithSpaceTable";
                RowElementName = "LabeledTwoColumnsWithSpaceRow";
              }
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
              isTableSupported = false;
              writeLog(eLogMsgType.ERROR, "<!-- ", "CustomerReportItem " + table.getClassName() + " with " + NoOfColumns.ToString() + " columns is not supported", "-->");
              break;
          }
        }
      }
      else
      {
        writeLog(eLogMsgType.ERROR, "<!-- ", "CustomerReportItem " + customerReportItem.getClassName() + " is not a Table", "-->");
      }
    }

    protected override string getAttributeStringForColumnLabelForTableElement(int ColumnIndex, ICustomerReportItem inColumnHeaderRowCell, int NoOfColumnsInTable)
    {
      if (inColumnHeaderRowCell != null)
      {
        string value = inColumnHeaderRowCell.getTitleAndValueAsOneString(" ");
        // ColumnIndex is zero-based, so index 0 yields a Column1Label attribute built from the
        // cell's title and value with a space between them.
        return " Column" + (ColumnIndex+1).ToString() + "Label=\"" + value + "\"";
      }
      writeLog(eLogMsgType.WARNING, "<!-- ", "No ColumnLable for Column " + ColumnIndex.ToString() + "exists!", "-->");
      return "";
    }

    /// <summary>
    /// Always emits exactly NoOfColumns cell attributes; a row with fewer cells gets the missing
    /// columns logged and left out rather than failing.
    /// </summary>
    protected override void writeRowElement(ICustomerReportItem RowCandidate, string RowPrefix, string RowElementName, int NoOfColumns, string Postfix, ref StreamWriter ioStream)
    {
      if (RowCandidate is Row)
      {
        string attributeList = "";
        attributeList += getLabelAttributStringForRowElement(RowCandidate);
        attributeList += getKeyAttributStringForRowElement(RowCandidate);

        int NoOfRowCells = RowCandidate.getNoOfChildren();
        // Loops over the table's column count, not the row's cell count. Cells beyond NoOfColumns
        // are ignored, and for missing ones a null cell is passed, which logs a warning and adds
        // nothing. Example: 3 columns and 2 cells give Column1 and Column2 only.
        for (int ColumnIndex = 0; ColumnIndex < NoOfColumns; ColumnIndex++)
        {
          ICustomerReportItem RowCell = null;
          if (ColumnIndex < NoOfRowCells)
          {
            RowCell = RowCandidate.getChild(ColumnIndex);
          }
          attributeList += getCellAttributStringForRowElement(ColumnIndex, RowCell);
        }

        ioStream.WriteLine(RowPrefix + "<" + RowElementName + attributeList + " />");
      }
      else
      {
        // Children that are not rows are skipped with an info entry instead of failing the table.
        writeLog(eLogMsgType.INFO, "<!-- ", "Exclude " + RowCandidate.GetType().Name + " from the table", "-->");
      }
    }


    protected override string getLabelAttributStringForRowElement(ICustomerReportItem inRow)
    {
      if (inRow != null)
      {
        // Non-row items are logged and then rejected with an exception; writeRowElement only calls
        // this method for rows.
        if (inRow is Row)
        {
          string label = inRow.getTitle();
          return " Label=\"" + label + "\"";

        }
        else
        {
          Exception exception = new Exception("SmartCheckTableSerializer::getLabelAttributStringForRowElement does only accept rows as parameter");
          writeLog(eLogMsgType.ERROR, "<!-- ", "SmartCheckTableSerializer::getLabelAttributStringForRowElement does only accept rows as parameter", "-->");
          throw (exception);
        }
      }
      else
      {
        writeLog(eLogMsgType.WARNING, "<!-- ", "Can't create AttributeString for a RowElemet, if CustomerReportItem doesn't exist", "-->");
        return "";
      }
    }

    protected override string getCellAttributStringForRowElement(int ColumnIndex, ICustomerReportItem inCell)
    {
      if (inCell != null)
      {
        string value = inCell.getValue();
        int column = ColumnIndex + 1;
        // Example: ColumnIndex 2 with value 5 gives Column3="5".
        return " Column" + column.ToString() + "=\"" + value + "\"";
      }
      else
      {
        writeLog(eLogMsgType.WARNING, "<!-- ", "No ColumnLabel for Column " + ColumnIndex.ToString() + "exists!", "-->");
        return "";
      }
    }

    protected override string getKeyAttributStringForTableElement(ICustomerReportItem inTable)
    {
      // Table and row keys both come from the item id.
      return " Key=\"" + inTable.getItemId() + "\"";
    }
    protected override string getKeyAttributStringForRowElement(ICustomerReportItem inRow)
    {
      return " Key=\"" + inRow.getItemId() + "\"";
    }

    protected override string getLabelAttributStringForTableElement(ICustomerReportItem inTable)
    {
      if (inTable != null)
      {
        // The label depends on the parent's title. Under the Procedure, Summary, ReferenceWeights
        // or remarks titles, the table's own title and value are used; all other tables keep the
        // base class label.
        string name = inTable.getParent().getTitle();
        if ((name == Properties.WorkflowBaseText.Procedure) || (name == Properties.WorkflowBaseText.Summary) || (name == Properties.WorkflowBaseText.ReferenceWeights) || (name == Properties.WorkflowBaseText.RemarksTitle))
        {
          string value = inTable.getTitleAndValueAsOneString(" ");
          return " Label=\"" + value + "\"";
        }
        return base.getLabelAttributStringForTableElement(inTable);
      }
      else
      {
        writeLog(eLogMsgType.WARNING, "<!-- ", "Can't create AttributeString for a TableElemet, if CustomerReportItem doesn't exist", "-->");
        return "";
      }
    }
  }
}
