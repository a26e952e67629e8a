/*
 * Shared base for InMotion checklist activities that turns a finished checklist into two outputs:
 * a record built through the record service, and an entry in the customer report file.
 * CreateRecord opens a record named after the concrete type, then calls the hooks
 * AppendChecklistTable and AppendRemarks to fill one formatted result. CreateCustomerReportEntry
 * picks its report section by matching NameOnReport against the display names of the
 * InMotionActivity values. It then adds the tables from GetChecklistTablesForCustomerReportItems
 * and, if one is returned, the AddComments item. Subclasses shape the report through NameOnReport,
 * TableHeaderOneText and AddComments.
 */
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.Style.Converter;
using PRIRONOR.Lars3.WorkflowBase.Checklist;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;
using Title = PRIRONOR.Lars3.Record.Title;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist
{
    public abstract class InMotionChecklistBaseActivity : WorkflowChecklistBaseActivity
    {

        #region InMotionChecklistBaseActivity


        private readonly IRecordService _recordService;

        /// <summary>
        /// Throws ArgumentNullException when recordService is null; the service is kept here
        /// because CreateRecord drives it directly.
        /// </summary>
        public InMotionChecklistBaseActivity(ChecklistActivityState initialState,
            IRecordService recordService)
            : base(initialState, recordService, null, "", "", "", "")
        {
            if (recordService == null)
            {
                throw new ArgumentNullException("recordService");
            }

            _recordService = recordService;
        }

        protected override void CreateRecord()
        {
            // Start, append and finish must run in this order; the record is named with the
            // runtime type's full name, so each subclass gets its own record.
            _recordService.StartRecord(GetType().FullName);

            var formattedResult = new FormattedResult();
            formattedResult.AppendTitle(new Title { Key = "Base:Results" });
            AppendChecklistTable(formattedResult);
            AppendRemarks(formattedResult);

            _recordService.AppendPart(formattedResult);
            _recordService.FinishRecord();
        }

        protected override void CreateCustomerReportEntry()
        {
            // _needsCustomerReportEntry is inherited; when it is false nothing is written to the
            // report file.
            if (!_needsCustomerReportEntry)
            {
                return;
            }

            // Only Passed, Failed and Canceled results produce an entry; any other result leaves
            // the report file untouched.
            if (Result != ExecutorResult.Passed && Result != ExecutorResult.Failed && Result != ExecutorResult.Canceled)
            {
                return;
            }

            // Any exception while building or writing the entry is caught below and not rethrown,
            // so the caller carries on.
            try
            {
                // If no enum value matches NameOnReport, this empty section is the one that gets
                // written.
                var customerReport = new Section("", "", "");

                var converter = new EnumToDisplayAttributeConverter();

                foreach (var name in Enum.GetValues(typeof(InMotionActivity)))
                {
                    // Display names are read with invariant culture, so NameOnReport must equal
                    // the Name attribute text exactly; the first match ends the loop.
                    var nameOnReport = (string)converter.Convert(name, typeof(InMotionActivity), "Name", CultureInfo.InvariantCulture);
                    if (NameOnReport == nameOnReport)
                    {
                        customerReport = new Section(name.ToString(), "", Result.ToString());
                        foreach (ICustomerReportItem tableBuilder in GetChecklistTablesForCustomerReportItems())
                        {
                            ICustomerReportItem reportItem = tableBuilder;
                            customerReport.addChild(ref reportItem);
                        }

                        // A null from AddComments, the default, leaves the section with only the
                        // checklist tables.
                        ICustomerReportItem comments = AddComments();
                        if (comments == null) break;
                        customerReport.addChild(ref comments);

                        break;
                    }
                }

                CustomerReportFileHandler.AddDataToFile(customerReport);
            }
            catch (Exception)
            {
            }
        }

        protected virtual string NameOnReport
        {
            get { return Name; }
        }

        protected virtual string TableHeaderOneText
        {
            get { return Text.Task; }
        }

        protected override IEnumerable<ICustomerReportItem> GetChecklistTablesForCustomerReportItems()
        {
            // One table titled with NameOnReport, with columns TableHeaderOneText and Result;
            // items without options get no row, and an item with options must have one checked,
            // since First throws otherwise.
            var table = TableBuilder.createTable("", NameOnReport, TableHeaderOneText, Text.Result);

            foreach (var checklistItem in Checklist)
            {
                if (checklistItem.Options.Any())
                {
                    TableBuilder.addDataRowToTable(table, "", "", checklistItem.Text, checklistItem.Options.First(option => option.IsChecked).Name);
                }
            }
            return new List<ICustomerReportItem> { table };
        }

        /// <summary>
        /// Default hook adds no comments section; VisualInspectionActivity overrides it with a
        /// remarks table.
        /// </summary>
        protected virtual ICustomerReportItem AddComments()
        {
            return null;
        }

        #endregion
    }
}
