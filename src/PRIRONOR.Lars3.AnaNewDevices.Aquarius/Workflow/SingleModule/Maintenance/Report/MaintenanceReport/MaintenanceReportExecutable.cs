/*
 * Drives the single-module maintenance report: it owns the report activity, supplies the report
 * name and type, and reads the last workflow control from a customer report. When a workflow
 * completes, a define-modules sender that can finish first causes every maintenance workflow to
 * refresh its chapters, and then the inactive chapters are refreshed. After that the base handler
 * runs. Finally, the open state of each chapter from a repeat-adjustments sender is copied onto
 * the matching chapter here. The workflow collection is both given to the base and kept for the
 * refresh step.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Threading;
using System.Xml.Serialization;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportFileHandler;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.AnaNewDevicesCertificateReport;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Report;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport
{
    /// <summary>
    /// Representation of the maintenance report 
    /// </summary>
    public class MaintenanceReportExecutable : AquariusReportBaseExecutable
    {
        /// <summary>
        /// Created once in the constructor with this executable as its owner, and returned by
        /// WorkflowActivity.
        /// </summary>
        private readonly IActivity _maintenanceReportActivity;
        /// <summary>
        /// The same collection that is passed to the base; Workflow_Completed reads it to refresh
        /// each maintenance workflow.
        /// </summary>
        private readonly ISingleModuleMaintenanceWorkflowCollection _workflowCollection;

        /// <inheritdoc />
        public override string Name
        {
            get { return AquariusText.SingleModuleMaintenanceTitle; }
        }

        /// <inheritdoc />
        protected override TypeOfReport TypeOfReport
        {
            // The maintenance report, which the single-module report file handler writes.
            get { return TypeOfReport.Maintenance; }
        }

        /// <inheritdoc />
        protected override IActivity WorkflowActivity
        {
            get { return _maintenanceReportActivity; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceReportExecutable"/> class.
        /// </summary>
        /// <param name="maintenanceWorkflowChapters">
        /// The maintenanceWorkflowChapters.
        /// </param>
        /// <param name="core">
        /// The core.
        /// </param>
        /// <param name="dsmService">
        /// The device setting manager 
        /// </param>
        /// <param name="armService">
        /// Accelerate service interface.
        /// </param>
        public MaintenanceReportExecutable(ISingleModuleMaintenanceWorkflowCollection maintenanceWorkflowChapters,
            ICore core, IDsmService dsmService, IArmService armService, IDeviceCommunication deviceCommunication,
            IAquariusSingleModuleCustomerReportFileHandler customerReportFileHandler, IRecordService recordService)
            : base(maintenanceWorkflowChapters, customerReportFileHandler, recordService)
        {
            // Passing this binds the activity to its own executable; the activity also needs the
            // core, DSM, ARM and device services, which the base does not take.
            _maintenanceReportActivity = new MaintenanceReportActivity( this, core, dsmService, armService, deviceCommunication);
            // Starts empty; Workflow_Completed later finds chapters in it with IndexOf.
            Chapters = new ObservableCollection<PRIRONOR.Lars3.Workflow.Chapter>();
            _workflowCollection = maintenanceWorkflowChapters;
        }

        /// <inheritdoc />
        protected override TypeOfWorkflowControl GetLastWorkflowControl(ICustomerReport customerReport)
        {
            // A new report wrapper is built on every call, so nothing is cached between this
            // lookup and the details lookup.
            return new AquariusSingleModuleMaintenanceReport(customerReport, "").GetLastWorkflowControl();
        }

        /// <inheritdoc />
        protected override ICustomerReportItem GetLastWorkflowControlDetails(ICustomerReport customerReport)
        {
            return new AquariusSingleModuleMaintenanceReport(customerReport, "").GetLastWorkflowControlDetails();
        }

        /// <inheritdoc />
        protected override async void Workflow_Completed(object sender, EventArgs e)
        {
            // Only a define-modules workflow that reports CanFinish triggers the chapter refresh;
            // any other sender goes straight to the base handler.
            IDefineModulesWorkflow definedModulesWorkflow = sender as IDefineModulesWorkflow;
            if (definedModulesWorkflow != null && definedModulesWorkflow.CanFinish)
            {
                foreach (IDefinableModulesWorkflow childWorkflow in _workflowCollection.MaintenanceWorkflows)
                {
                    // The workflows are refreshed one at a time with no cancellation. Because the
                    // method is async void, its caller resumes at the first await, and the
                    // remaining steps run only after every refresh has finished.
                    await childWorkflow.RefreshChaptersFromDefinedModules(CancellationToken.None);
                }

                RefreshInactiveChapters();
            }

            // Runs after any refresh, whatever the type of the sender.
            base.Workflow_Completed(sender, e);

            IRepeatAdjustmentsWorkflow adjustmentLinks = sender as IRepeatAdjustmentsWorkflow;
            // Only a sender that offers repeat-adjustment chapters has its open state copied
            // across.
            if (adjustmentLinks != null)
            {
                foreach (PRIRONOR.Lars3.Workflow.Chapter oldChapter in adjustmentLinks.Chapters)
                {
                    // IndexOf returns -1 for a chapter that is not in this list. For example, if
                    // the sender has chapters A and B and only B is here, only B is updated.
                    int i = Chapters.IndexOf(oldChapter);
                    if (i > -1)
                    {
                        // Only IsOpen is copied; the rest of the chapter's state stays as it is.
                        Chapters[i].IsOpen = oldChapter.IsOpen;
                    }
                }
            }
        }
    }
}
