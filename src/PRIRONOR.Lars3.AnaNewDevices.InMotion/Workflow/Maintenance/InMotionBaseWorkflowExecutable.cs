using System;
using System.ComponentModel;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Workflow.Maintenance
{
    /// <summary>
    /// Base of the InMotion report workflows: the report file of <see cref="ReportBaseExecutable"/>,
    /// the preparation and create report steps and the test phases the derived workflow runs.
    /// </summary>
    public abstract class InMotionBaseWorkflowExecutable : ReportBaseExecutable
    {
        protected ActivityWorkflowItem _preparationItem;
        protected ActivityWorkflowItem _createReportItem;
        protected Chapter _createReportChapter;
        protected IFunctionalTestsWorkflow _functionalTestsWorkflow;
        protected IAdjustmentsWorkflow _adjustmentsWorkflow;
        protected ITestsAfterAdjustmentWorkflow _testsAfterAdjustmentWorkflow;

        protected InMotionBaseWorkflowExecutable(ICustomerReportFileHandler customerReportFileHandler, IRecordService recordService)
            : base(customerReportFileHandler, recordService)
        {
            if (customerReportFileHandler == null) { throw new ArgumentNullException(nameof(customerReportFileHandler)); }
        }

        /// <summary>
        /// The report file is kept on leaving the dashboard only while the job is suspended.
        /// </summary>
        public override System.Threading.Tasks.Task InitializeAsync()
        {
            DashBoard.Completed += DashBoard_Completed;
            DashBoard.PropertyChanged += DashBoard_PropertyChanged;
            return base.InitializeAsync();
        }

        /// <summary>
        /// A device missing in DSM or missing rights allow no report: the chapters close and the
        /// report may only be finished.
        /// </summary>
        private void DashBoard_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var dashBoard = sender as CertificateReportBaseActivity;
            if (dashBoard != null && (dashBoard.DeviceNotInDsm || dashBoard.HasNoUserRights))
            {
                foreach (var chapter in Chapters)
                {
                    chapter.IsOpen = false;
                }
                CanFinish = true;
            }
        }
    }
}
