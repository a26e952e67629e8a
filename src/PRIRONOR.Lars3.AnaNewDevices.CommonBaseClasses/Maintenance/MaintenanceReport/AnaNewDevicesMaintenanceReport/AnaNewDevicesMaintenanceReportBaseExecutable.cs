using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.Connectors.ConnectorBaseClasses;
using PRIRONOR.Lars3.DeviceInfo;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Maintenance.MaintenanceReport.AnaNewDevicesMaintenanceReport
{
    /// <summary>
    /// Base executable for a device maintenance report. It wires a device specific dashboard
    /// activity to a fixed chapter order: preparation first, then any device chapters, then the
    /// create certificate chapter.
    /// </summary>
    public abstract class AnaNewDevicesMaintenanceReportBaseExecutable : ReportBaseExecutable
    {
        #region Private Member Variables

        #region Injected References
        private readonly IActivityFactory _activityFactory;
        #endregion

        #region Private DataMembers
        /// <summary>
        /// Dummy workflows to support the CertificateBaseReport and to display the activities at the right time in the right order.
        /// </summary>
        private ActivityWorkflowItem _preparationWorkflow;
        private ActivityWorkflowItem _createMaintenanceReportWorkflow;
        #endregion
        #endregion

        #region Public/Protected interface
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AnaNewDevicesMaintenanceReportBaseExecutable"/> class.
        /// </summary>
        /// <param name="activityFactory"></param>
        /// <param name="customerReportFileHandler"></param>
        /// <param name="recordService"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public AnaNewDevicesMaintenanceReportBaseExecutable(IActivityFactory activityFactory, ICustomerReportFileHandler customerReportFileHandler, IRecordService recordService) : base(customerReportFileHandler, recordService)
        {
            if (activityFactory == null)
            {
                throw new ArgumentNullException(nameof(activityFactory));
            }

            Chapters = new ObservableCollection<Chapter>();
            _activityFactory = activityFactory;
        }
        #endregion

        #region Methods

        /// <summary>
        /// The function used to initialize the executable activity.
        /// </summary>
        /// <returns>
        /// Async Task. 
        /// </returns>
        public override async Task InitializeAsync()
        {
            // The dashboard is taken from the derived class, so it must already be built when
            // InitializeAsync runs. Without it no workflow can be set up.
            if (MaintenanceReportActivity == null)
            {
                throw new ArgumentNullException(nameof(MaintenanceReportActivity));
            }

            // The execute activity is the part we can see in the workflow view.
            DashBoard = MaintenanceReportActivity;
            // Subscribed on every call. Calling InitializeAsync twice on the same instance would
            // attach the handlers twice.
            DashBoard.Completed += DashBoard_Completed;
            // We need this event to control the device dependent behaviors.
            ((INotifyPropertyChanged)DashBoard).PropertyChanged += Dashboard_PropertyChanged;

            // The preparation part.
            InitializeCustomerReportFileHandler();
            // The preparation chapter is added to Chapters before InitializeOtherChapters runs, so
            // device chapters always follow it in display order.
            var chapter = new Chapter { Name = _activityFactory.GetActivityDisplayName(PreparationActivityType) };
            _preparationWorkflow = new ActivityWorkflowItem(_activityFactory, PreparationActivityType, chapter) { IsMandatory = true };
            // The Completed handler is attached before the item is added to its chapter, so a
            // completion raised while the chapter is built still reaches the derived class.
            PreparationWorkflow.Completed += PreparationActivity_Completed;
            chapter.AddItem(PreparationWorkflow);
            Chapters.Add(chapter);

            // Additional stuff per device, e.g. chart settings
            await InitializeOtherChapters();

            // Create certificate.
            var createMaintenanceReport = new Chapter { Name = _activityFactory.GetActivityDisplayName(CreateMaintenanceReportActivityType) };
            // The create certificate chapter is not added to Chapters here. Only its name goes
            // into UpcomingChapters, which shows it as still to come after the other chapters.
            _createMaintenanceReportWorkflow = new ActivityWorkflowItem(_activityFactory, CreateMaintenanceReportActivityType, createMaintenanceReport) { IsMandatory = true };
            createMaintenanceReport.AddItem(CreateMaintenanceReportWorkflow);
            CreateMaintenanceReportWorkflow.PropertyChanged += Workflow_PropertyChanged;
            CreateMaintenanceReportWorkflow.Completed += CreateCertificateWorkflow_Completed;
            UpcomingChapters.Add(CreateMaintenanceReportWorkflow.Name);

            // Base initialization runs last, so it sees the complete chapter list and the upcoming
            // list.
            await base.InitializeAsync();
        }

        /// <summary>
        /// Reacts only to the two flags that mean no certificate can be made. Every other property
        /// change is ignored.
        /// </summary>
        private void Dashboard_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CertificateReportBaseActivity.DeviceNotInDsm) || e.PropertyName == nameof(CertificateReportBaseActivity.HasNoUserRights))
            {
                var dashboard = (CertificateReportBaseActivity)DashBoard;
                ProcessDeviceError(dashboard.DeviceNotInDsm || dashboard.HasNoUserRights);
            }
        }

        /// <summary>
        /// Only true does anything. A later false does not restore the cleared chapters, so once an
        /// error is seen the report stays reduced to preparation.
        /// </summary>
        private void ProcessDeviceError(bool hasErrors)
        {
            // If an error occurs, there is no certificate to print. Show only preparation activity.
            if (hasErrors)
            {
                // Lets the user finish the workflow even though the certificate step can no longer
                // be reached.
                CanFinish = true;
                Chapters.Clear();
                if (!UpcomingChapters.Contains(PreparationWorkflow.Name))
                {
                    // Inserted at index 0 so preparation is listed before the certificate name.
                    // The Contains check stops a repeated error notification from adding it twice.
                    UpcomingChapters.Insert(0, PreparationWorkflow.Name);
                }
            }
        }

        #endregion
        #endregion

        #region Protected/Internal abstract members
        /// <summary>
        /// Device specific implementation of the maintenance report activity.
        /// </summary>
        protected abstract IActivity MaintenanceReportActivity { get; }

        /// <summary>
        /// Type of the device specific preparation activity.
        /// </summary>
        protected abstract Type PreparationActivityType { get; }
        /// <summary>
        /// Type of the device specific create certificate activity.
        /// </summary>
        protected abstract Type CreateMaintenanceReportActivityType { get; }

        /// <summary>
        /// Device specific implementation to initiate the customer report file handler.
        /// </summary>
        protected abstract void InitializeCustomerReportFileHandler();

        /// <summary>
        /// Device specific implementation to initialize any chapters or other information in the executable.
        /// </summary>
        protected abstract Task InitializeOtherChapters();

        /// <summary>
        /// Device specific event handling of the completed event of the preparation workflow.
        /// </summary>
        protected abstract void PreparationActivity_Completed(object sender, EventArgs e);
        /// <summary>
        /// Device specific event handling of the completed event of the create certificate workflow.
        /// </summary>
        protected abstract void CreateCertificateWorkflow_Completed(object sender, EventArgs e);
        #endregion

        #region Public & Protected Members
        /// <summary>
        /// The preparation workflow.
        /// </summary>
        protected ActivityWorkflowItem PreparationWorkflow
        {
            get { return _preparationWorkflow; }
        }
        /// <summary>
        /// The create certificate workflow.
        /// </summary>
        protected ActivityWorkflowItem CreateMaintenanceReportWorkflow
        {
            get { return _createMaintenanceReportWorkflow; }
        }
        #endregion
    }
}
