using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport
{
    /// <summary>
    /// Certificate report of a device, run as four sub-workflows one after the other: the as-found
    /// tests, the definition of the next steps, the as-left tests and the creation of the
    /// certificate. A chapter is added to the dashboard when its step is reached; the names of the
    /// steps still to come are listed in UpcomingChapters. The next step chosen decides the way on:
    /// Continue or Repeat runs the as-left tests, Suspend ends the report for later, any other choice
    /// creates the certificate from the as-found results.
    /// </summary>
    public abstract class CertificateReportBaseExecutable : ReportBaseExecutable
    {
        private readonly IActivityFactory _activityFactory;

        protected CertificateReportBaseExecutable(IRecordService recordService, IActivityFactory activityFactory,
            ICertificateAsFoundTestBaseWorkflow asFoundTestWorkflow,
            ICertificateAsLeftTestBaseWorkflow asLeftTestWorkflow,
            ICustomerReportFileHandler customerReportFileHandler)
            : base(customerReportFileHandler, recordService)
        {
            if (activityFactory == null)
            {
                throw new ArgumentNullException(nameof(activityFactory));
            }
            if (asFoundTestWorkflow == null)
            {
                throw new ArgumentNullException(nameof(asFoundTestWorkflow));
            }
            if (asLeftTestWorkflow == null)
            {
                throw new ArgumentNullException(nameof(asLeftTestWorkflow));
            }

            _activityFactory = activityFactory;
            AsFoundTestWorkflow = asFoundTestWorkflow;
            AsLeftTestWorkflow = asLeftTestWorkflow;
        }

        #region Abstract definitions

        /// <summary>
        /// The dashboard of the report.
        /// </summary>
        protected abstract IActivity WorkflowActivity { get; }

        protected abstract Type DefineNextStepsActivityType { get; }

        protected abstract Type CreateCertificateActivityType { get; }

        /// <summary>
        /// The next step chosen after the as-found tests, as the customer report holds it.
        /// </summary>
        protected abstract TypeOfWorkflowControl GetWorkflowControl(ICustomerReport customerReport);

        /// <summary>
        /// The as-found results a suspended report holds, to resume its as-found tests from.
        /// </summary>
        protected abstract Dictionary<object, ExecutorResult> GetAsFoundResults(ICustomerReport customerReport);

        #endregion

        #region Properties

        public ICertificateAsFoundTestBaseWorkflow AsFoundTestWorkflow { get; }

        public ICertificateAsLeftTestBaseWorkflow AsLeftTestWorkflow { get; }

        /// <summary>
        /// The step that defines the next steps, in a chapter of its own.
        /// </summary>
        public ActivityWorkflowItem DefineNextStepsWorkflow { get; private set; }

        /// <summary>
        /// The step that creates the certificate, in a chapter of its own.
        /// </summary>
        public ActivityWorkflowItem CreateCertificateWorkflow { get; private set; }

        #endregion

        /// <summary>
        /// A suspended report is resumed from its customer report file, else a new file is created.
        /// The as-found tests open at once unless a derived class has already listed chapters of its
        /// own (e.g. a preparation), which then opens them itself.
        /// </summary>
        public override async Task InitializeAsync()
        {
            DashBoard = WorkflowActivity;
            DashBoard.Completed += DashBoard_Completed;
            DashBoard.PropertyChanged += DashBoard_PropertyChanged;

            CustomerReportFileHandler.SetActTypeOfCustomerReport(TypeOfReport);
            var isResumed = CustomerReportFileHandler.WasSuspended();
            if (!isResumed)
            {
                CustomerReportFileHandler.CreateFile(TypeOfReport);
            }

            DefineNextStepsWorkflow = CreateStep(DefineNextStepsActivityType);
            DefineNextStepsWorkflow.Completed += _defineNextStepsWorkflow_Completed;
            CreateCertificateWorkflow = CreateStep(CreateCertificateActivityType);
            CreateCertificateWorkflow.Completed += _createCertificateWorkflow_Completed;

            AsFoundTestWorkflow.PropertyChanged += Workflow_PropertyChanged;
            AsFoundTestWorkflow.Completed += _asFoundTestWorkflow_Completed;
            AsLeftTestWorkflow.PropertyChanged += Workflow_PropertyChanged;
            AsLeftTestWorkflow.Completed += _asLeftTestWorkflow_Completed;
            if (isResumed)
            {
                await AsFoundTestWorkflow.InitializeAsync(GetAsFoundResults(CustomerReportFileHandler.GetActCustomerReport()));
            }
            else
            {
                await AsFoundTestWorkflow.InitializeAsync();
            }
            await AsLeftTestWorkflow.InitializeAsync();

            UpcomingChapters.Add(AsFoundTestWorkflow.Name);
            UpcomingChapters.Add(DefineNextStepsWorkflow.Name);
            UpcomingChapters.Add(AsLeftTestWorkflow.Name);
            UpcomingChapters.Add(CreateCertificateWorkflow.Name);
            if (!Chapters.Any())
            {
                ActiveSubWorkflows.Add(AsFoundTestWorkflow);
                UpcomingChapters.Remove(AsFoundTestWorkflow.Name);
                foreach (var chapter in AsFoundTestWorkflow.Chapters)
                {
                    Chapters.Add(chapter);
                }
                OpenDefineNextSteps();
            }

            await base.InitializeAsync();
        }

        /// <summary>
        /// Raised per completed test; the next steps open once the as-found tests can finish.
        /// </summary>
        protected virtual void _asFoundTestWorkflow_Completed(object sender, EventArgs e)
        {
            OpenDefineNextSteps();
            UpdateIsNext();
        }

        /// <summary>
        /// Closes the as-found tests and goes on as the next step chosen says.
        /// </summary>
        protected virtual void _defineNextStepsWorkflow_Completed(object sender, EventArgs e)
        {
            if (DefineNextStepsWorkflow.Result != ExecutorResult.Passed)
            {
                return;
            }

            CloseChaptersForWorkflow(AsFoundTestWorkflow);
            ActiveSubWorkflows.Remove(AsFoundTestWorkflow);
            DefineNextStepsWorkflow.Chapter.IsOpen = false;

            switch (GetWorkflowControl(CustomerReportFileHandler.GetActCustomerReport()))
            {
                case TypeOfWorkflowControl.Suspend:
                    IsSuspended = true;
                    CanFinish = true;
                    break;

                case TypeOfWorkflowControl.Continue:
                case TypeOfWorkflowControl.Repeat:
                    // The as-left part of the customer report starts here.
                    CustomerReportFileHandler.AddDataToFile(new Section(TypeOfControl.ControlStart.ToString(), TypeOfDataControl.AsLeftStarted.ToString()));
                    ActiveSubWorkflows.Add(AsLeftTestWorkflow);
                    UpcomingChapters.Remove(AsLeftTestWorkflow.Name);
                    foreach (var chapter in AsLeftTestWorkflow.Chapters)
                    {
                        Chapters.Add(chapter);
                    }
                    OpenCreateCertificate();
                    break;

                default:
                    UpcomingChapters.Remove(AsLeftTestWorkflow.Name);
                    OpenCreateCertificate(true);
                    break;
            }
            UpdateIsNext();
        }

        protected virtual void _asLeftTestWorkflow_Completed(object sender, EventArgs e)
        {
            OpenCreateCertificate();
            UpdateIsNext();
        }

        /// <summary>
        /// Once the certificate is created, the tests are closed and the report can be finished.
        /// </summary>
        protected virtual void _createCertificateWorkflow_Completed(object sender, EventArgs e)
        {
            if (CreateCertificateWorkflow.Chapter.Result != ExecutorResult.Passed)
            {
                return;
            }

            CloseChaptersForWorkflow(AsLeftTestWorkflow);
            ActiveSubWorkflows.Remove(AsLeftTestWorkflow);
            CreateCertificateWorkflow.Chapter.IsOpen = false;
            CanFinish = true;
            UpdateIsNext();
        }

        /// <summary>
        /// A device missing in DSM or missing rights allow no certificate: the chapters close and the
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

        private ActivityWorkflowItem CreateStep(Type activityType)
        {
            var chapter = new Chapter { Name = _activityFactory.GetActivityDisplayName(activityType) };
            var step = new ActivityWorkflowItem(_activityFactory, activityType, chapter) { IsMandatory = true };
            chapter.AddItem(step);
            step.PropertyChanged += Workflow_PropertyChanged;
            return step;
        }

        /// <summary>
        /// The next steps are defined once the as-found tests can finish.
        /// </summary>
        private void OpenDefineNextSteps()
        {
            if (AsFoundTestWorkflow.CanFinish && !Chapters.Contains(DefineNextStepsWorkflow.Chapter))
            {
                UpcomingChapters.Remove(DefineNextStepsWorkflow.Name);
                Chapters.Add(DefineNextStepsWorkflow.Chapter);
            }
        }

        /// <summary>
        /// The certificate is created once the as-left tests can finish, or at once without them.
        /// </summary>
        private void OpenCreateCertificate(bool withoutAsLeftTests = false)
        {
            if ((withoutAsLeftTests || AsLeftTestWorkflow.CanFinish) && !Chapters.Contains(CreateCertificateWorkflow.Chapter))
            {
                UpcomingChapters.Remove(CreateCertificateWorkflow.Name);
                Chapters.Add(CreateCertificateWorkflow.Chapter);
            }
        }
    }
}
