/*
 * Runs a workflow that keeps a customer report bin file alongside it. A subclass must assign
 * CustomerReportFileHandler once, before InitializeAsync is called. InitializeAsync then creates
 * the file for a fresh run or resumes a suspended one, writes the Started or ReStarted state and,
 * when configured, checks a report-creation right before base initialization. StartItem hands the
 * handler on to report activities, and FinalizeWorkflow records the Closed state before finishing.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Xml;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Workflow;


namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report
{
    public abstract class WorkflowBaseProReportExecutable : WorkflowBaseProExecutable
    {
        protected readonly ILogger Logger = new Logging.Logger();

        private IWorkflowProCustomerReportFileHandler _CustomerReportFileHandler;

        protected IWorkflowProCustomerReportFileHandler CustomerReportFileHandler
        {
            get => _CustomerReportFileHandler;
            set
            {
                // The handler can be assigned only once. Any later assignment throws, even of the
                // same instance, while assigning null leaves it unset.
                if (_CustomerReportFileHandler == null)
                {
                    _CustomerReportFileHandler = value;
                }
                else
                {
                    throw new Exception("Error: CustomerReportFileHandler can not be replaced!");
                }
            }
        }

        protected IArmService _ArmService;
        protected ICore _Core;
        protected string _ReportUserRightsNode;
        protected Instruction _MissingCreateReportPermissionInstruction;
        protected WorkflowBaseProReportExecutable(string WorkFlowName, ICore core, IArmService armService,
            IRecordService recordService, IActivityFactory activityFactory) : base(WorkFlowName, recordService, activityFactory)
        {
            _CustomerReportFileHandler = null;
            _ArmService = armService;
            _Core = core;
        }

        /// <summary>
        /// The permission check in InitializeAsync runs only when both values are non-null;
        /// otherwise it is skipped and a debug message is logged.
        /// </summary>
        protected void SetCreateReportUserRight(string reportUserRightsNode, Instruction missingCreateReportPermissionInstruction)
        {
            _ReportUserRightsNode = reportUserRightsNode;
            _MissingCreateReportPermissionInstruction = missingCreateReportPermissionInstruction;
        }

        public override async Task InitializeAsync()
        {
            if (_CustomerReportFileHandler == null)
            {
                throw new Exception("Error: CustomerReportFileHandler must be set first!");
            }
            // Runs first, so the bin file exists, or is kept for a suspended run, before the
            // branch on WasSuspended.
            InitializeCustomerReportFileHandler();
            if (_CustomerReportFileHandler.WasSuspended())
            {
                // A resumed run restores the workflow from the handler and records ReStarted. It
                // neither calls _workflow.InitializeAsync nor adds a new executable section.
                InitializeRestartedWorkflow();
                _workflow.writeWorkflowStateInBinFile(_CustomerReportFileHandler, BinSectionState.ReStarted);
            }
            else
            {
                await _workflow.InitializeAsync();
                _CustomerReportFileHandler.AddDataToBinFile(new BinSection(this, BinSectionState.Started));
                _workflow.writeWorkflowStateInBinFile(_CustomerReportFileHandler, BinSectionState.Started);
            }

            if (_ReportUserRightsNode != null && _MissingCreateReportPermissionInstruction != null)
            {
                XmlNode node;
                XmlDocument doc = new XmlDocument();
                // The rights data is parsed as XML and _ReportUserRightsNode is used as its XPath.
                // Only a missing node or the exact text "False" denies the right; "True" or a
                // lowercase "false" allows it.
                doc.LoadXml(await _ArmService.GetRightsManagementDataAsync(_Core.Session.User.TechnicianId, ServiceTools.WorkFlowPro));
                node = doc.SelectSingleNode(_ReportUserRightsNode);

                if (node == null || node.InnerText == "False")
                {
                    CustomerReportFileHandler.SetNoPermissionToCreateFinalResult();
                    Workflow.SetNoPermissionToCreateFinalResult();
                    Workflow.updateWorkflowInstruction(_MissingCreateReportPermissionInstruction);
                }
                
            }
            else
            {
                Logger.Debug("No ReportPermission has been set");
            }

            // Base initialization runs last, after the report state and the permission have been
            // set up.
            await base.InitializeAsync();
        }

        protected void InitializeRestartedWorkflow()
        {
            _workflow.InitializeAfterRestart(_CustomerReportFileHandler);
        }

        protected virtual void InitializeCustomerReportFileHandler()
        {
            // A missing handler or a report type of None throws here.
            if (_CustomerReportFileHandler == null || _CustomerReportFileHandler.GetActTypeOfCustomerReport() == TypeOfReport.None)
            {
                throw new Exception(
                    "Error: WorkflowBaseProReportExecutable requires an CustomerReportFileHandler before Initialisation");
            }

            if (_CustomerReportFileHandler.WasSuspended() == false)
            {
                // A new file is created only for a run that was not suspended, so a suspended run
                // keeps its existing file.
                _CustomerReportFileHandler.CreateFile(_CustomerReportFileHandler.GetActTypeOfCustomerReport());
            }
        }

        public override void StartItem(IWorkflowItem item)
        {
            base.StartItem(item, _CustomerReportFileHandler);
            // CurrentActivity is read after base.StartItem, so the check applies to the activity
            // that was just started.
            if (_CustomerReportFileHandler != null && CurrentActivity is IReportActivity reportActivity)
            {
                reportActivity.SetCustomerReportFileHandler(_CustomerReportFileHandler);
            }
        }

        protected override bool FinalizeWorkflow()
        {
            // The Closed workflow state is written before base finalization, whose result is
            // returned unchanged.
            _workflow.writeWorkflowStateInBinFile(_CustomerReportFileHandler, BinSectionState.Closed);
            return base.FinalizeWorkflow();
        }
    }
}
