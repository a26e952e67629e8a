/*
 * Turns a completed checklist into a customer report entry. The constructor accepts only the
 * AwaitingStart or Started state and stores the titles, list id and report file handler. Supplying
 * a handler is what turns report output on. When the base record is created, CreateRecord builds a
 * Section from CreateReportSection and adds the tables from
 * GetChecklistTablesForCustomerReportItems plus a remarks table. It then appends the section to
 * the handler's report file, and subclasses can replace the section or the tables through the
 * virtual methods.
 */
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;
using PRIRONOR.Lars3.Properties;
using Text = PRIRONOR.Lars3.Properties.Text;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRONOR.Lars3.WorkflowBase.Checklist
{

  public abstract class WorkflowChecklistBaseActivity : ChecklistActivity, IReportActivity
  {
    /// <summary>
    /// Kept in step with the handler by SetCustomerReportFileHandler: true exactly when a non-null
    /// handler is present.
    /// </summary>
    protected bool _needsCustomerReportEntry = false;
    private readonly string _listTitle1;
    private readonly string _listTitle2;

    protected ICustomerReportFileHandler CustomerReportFileHandler { get; private set; }

    protected virtual String ListId { get; }

    protected virtual string MainTitle { get; }

    public WorkflowChecklistBaseActivity(ChecklistActivityState initialState, IRecordService recordService, ICustomerReportFileHandler customerReportFileHandler=null,
      String listId="", string mainTitle="", string listTitle1="", string listTitle2="")
      : base(initialState, recordService)
    {
      if (recordService == null)
      {
        throw new ArgumentNullException(nameof (recordService));
      }

      // Only AwaitingStart or Started is accepted as initial state; any other initial state throws.
      switch (initialState)
      {
        case ChecklistActivityState.AwaitingStart:
        case ChecklistActivityState.Started:

          _listTitle1 = listTitle1;
          _listTitle2 = listTitle2;
          ListId = listId;
          MainTitle = mainTitle;
          SetCustomerReportFileHandler(customerReportFileHandler);
          break;

        default:
          throw new InvalidOperationException();
      }
    }

    protected override void CreateRecord()
    {
      // The base record is created first, and the report entry follows. Any exception from the
      // entry is discarded, so a report failure never stops record creation.
      base.CreateRecord();
      if (_needsCustomerReportEntry)
      {
        try 
        {
          CreateCustomerReportEntry();      
        }
        catch (Exception e)
        {
        }
      }
    }

    protected virtual Section CreateReportSection()
    {
      // The activity's Result is stored as its ToString text, next to the list id and main title.
      return new Section(ListId, MainTitle, Result.ToString());
    }

    protected virtual void CreateCustomerReportEntry()
    {
      var myItem = CreateReportSection();

      CustomerReportFunctions.Interfaces.ICustomerReportItem table;
      foreach (ICustomerReportItem itemAdd in GetChecklistTablesForCustomerReportItems())
      {
        var item = itemAdd;
        myItem.addChild(ref item);
      }

      var remark = Text.Na;
      // An empty remark is reported as the not-applicable text; otherwise the remark goes through
      // the certificate helper's HTML conversion before it fills the single-row remarks table.
      if (Remark.Length > 0)
      {
        remark = CertificateTableHelper.ConvertToSafeHtmlString(Remark);
      }

      table = TableBuilder.createTable("Remarks", Text.RemarksTitle, Text.TextValue);
      TableBuilder.addDataRowToTable((Table) table, "", "", remark);

      myItem.addChild(ref table);
      // All child tables are attached before the section is handed to the file handler, which
      // stores it in the report file.
      CustomerReportFileHandler.AddDataToFile(myItem);
    }

    protected virtual IEnumerable<ICustomerReportItem> GetChecklistTablesForCustomerReportItems()
    {
      var result = new List<ICustomerReportItem>();
      // The titles are passed with the second list title before the first.
      var table = TableBuilder.createTable(ListId, Text.CheckList, _listTitle2, _listTitle1);
      
      foreach (var item in Checklist)
      {
        // Items without options are left out. For the rest, First throws InvalidOperationException
        // if no option is checked; CreateRecord then swallows it and no entry is written.
        if (item.Options.Any())
        {
          TableBuilder.addDataRowToTable((Table) table, "", "", item.Text, item.Options.First(option => option.IsChecked).Name);
        }
      }

      result.Add(table);
      return result;
    }

    public sealed override void SetCustomerReportFileHandler(ICustomerReportFileHandler customerReportFileHandler)
    {
      // A null handler disables the report entry that CreateRecord would otherwise create.
      _needsCustomerReportEntry = (customerReportFileHandler != null) ? true : false;
      CustomerReportFileHandler = customerReportFileHandler;
    }
  }
}
