/*
 * Runs the maintenance report as an ordered chain of sub-workflows. It decides which sub-workflows
 * are active, which chapters are shown, and when the report may finish or is suspended. When a
 * suspended report is resumed, InitializeWorkflowCollection reads the saved define-next-steps
 * count into _defineNextStepCount. InitializeAsync then uses that count to replay the finished
 * workflows and reopen the next group. Workflow_Completed handles each sub-workflow's completion:
 * it closes finished workflows and opens following ones, grouped by whether they contain mandatory
 * items.
 */
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportFileHandler;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.Workflows;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.MaintenanceReport
{
    public class MaintenanceReportExecutable : AquariusReportBaseExecutable
    {
        /// <summary>
        /// Built in the constructor with this executable as its owner and exposed through
        /// WorkflowActivity.
        /// </summary>
        private readonly IActivity _maintenanceReportActivity;
        private readonly IMaintenanceWorkflowCollection _workflowCollection;
        /// <summary>
        /// Number of define-next-steps passes recorded in the suspended report; it stays zero
        /// unless the resume path in InitializeWorkflowCollection sets it.
        /// </summary>
        private int _defineNextStepCount;

        public override string Name => AquariusText.PreventiveMaintenanceTitle;

        protected override TypeOfReport TypeOfReport => TypeOfReport.Maintenance;

        protected override IActivity WorkflowActivity => _maintenanceReportActivity;

        public MaintenanceReportExecutable(IMaintenanceWorkflowCollection maintenanceWorkflowChapters,
                                           ICore core,
                                           IDsmService dsmService,
                                           IArmService armService,
                                           IDeviceCommunication deviceCommunication,
                                           IAquariusCustomerReportFileHandler customerReportFileHandler,
                                           IRecordService recordService)
            : base(maintenanceWorkflowChapters, customerReportFileHandler, recordService)
        {
            _maintenanceReportActivity = new MaintenanceReportActivity(this, core, dsmService, armService, deviceCommunication);
            // Starts empty and is filled only as workflows are opened through
            // AddWorkflowChaptersToActiveChapters.
            Chapters = new System.Collections.ObjectModel.ObservableCollection<Chapter>();
            _workflowCollection = maintenanceWorkflowChapters;
        }

        /// <summary>
        /// Each helper wraps the report in a new AquariusMaintenanceReport with an empty second
        /// argument and reads one value. No wrapper is kept, so every call reads the report's
        /// current contents.
        /// </summary>
        private MaintenanceResult GetMaintenanceResults(ICustomerReport customerReport)
        {
            var maintenanceReport = new AquariusMaintenanceReport(customerReport, "");
            return maintenanceReport.GetMaintenanceResults();
        }

        protected override TypeOfWorkflowControl GetLastWorkflowControl(ICustomerReport customerReport)
        {
            var maintenanceReport = new AquariusMaintenanceReport(customerReport, "");
            return maintenanceReport.GetLastWorkflowControl();
        }

        protected override ICustomerReportItem GetLastWorkflowControlDetails(ICustomerReport customerReport)
        {
            var maintenanceReport = new AquariusMaintenanceReport(customerReport, "");
            return maintenanceReport.GetLastWorkflowControlDetails();
        }

        private TypeOfWorkflowControl GetWorkflowControl(ICustomerReport customerReport)
        {
            var maintenanceReport = new AquariusMaintenanceReport(customerReport, "");
            return maintenanceReport.GetWorkflowControl();
        }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            
            // Only a resumed report needs the replay below; a fresh report keeps what
            // base.InitializeAsync set up.
            if (CustomerReportFileHandler.WasSuspended())
            {
                // Counts every workflow that is define-next-steps or repeat-adjustments; the
                // backward scan uses this to pick the one matching the saved pass count.
                var defineNextStepsWorkflowsCount = _workflowCollection.List.Count(workflow => workflow is IDefineNextStepsWorkflow || workflow is IRepeatAdjustmentsWorkflow);
                // Scans from the end and skips later matching workflows until the remaining count
                // equals _defineNextStepCount. For example, with matches at indices 2, 5 and 8 and
                // a saved count of 2, index 8 drops the count from 3 to 2 and is skipped, and
                // index 5 is chosen. With a saved count of 0, every match is skipped and nothing
                // is replayed.
                for (var i = _workflowCollection.List.Count - 1; i >= 0; i--)
                {
                    IAquariusBaseWorkflow defineNextStepsWorkflow = (IAquariusBaseWorkflow)(_workflowCollection.List[i] as IDefineNextStepsWorkflow) ?? _workflowCollection.List[i] as IRepeatAdjustmentsWorkflow;
                    if (defineNextStepsWorkflow != null)
                    {
                        if (defineNextStepsWorkflowsCount > _defineNextStepCount)
                        {
                            defineNextStepsWorkflowsCount -= 1;
                            continue;
                        }
                        // Replays every workflow up to and including the chosen one. Each is
                        // briefly opened with its chapters, then closed, removed from the active
                        // set and marked finished, which rebuilds the state the live run would
                        // have left.
                        for (var j = 0; j <= i; j++)
                        {
                            var index = j;
                            var uptoIndex = i;
                            // Mirrors the live define-modules completion, but refreshes only
                            // maintenance workflows placed after the chosen index, since the
                            // earlier ones are already finished.
                            if (_workflowCollection.List[j] is IDefineModulesWorkflow)
                            {
                                foreach (var maintenanceWorkflow in _workflowCollection.MaintenanceWorkflows)
                                {
                                    if (_workflowCollection.List.IndexOf(maintenanceWorkflow) > uptoIndex)
                                    {
                                        await maintenanceWorkflow.RefreshChaptersFromDefinedModules(System.Threading.CancellationToken.None);
                                    }
                                }
                                RefreshInactiveChapters();
                            }
                            else
                            {
                                ActiveSubWorkflows.Add(_workflowCollection.List[index]);
                                AddWorkflowChaptersToActiveChapters(_workflowCollection.List[index]);
                            }
                            CloseChaptersForWorkflow(_workflowCollection.List[index]);
                            ActiveSubWorkflows.Remove(_workflowCollection.List[index]);
                            _workflowCollection.List[index].SetToFinished();
                        }
                        // Opens the group after the chosen workflow with the same rule as
                        // Workflow_Completed. The first workflow is always added. Adding continues
                        // through optional ones and stops after a mandatory one, before a
                        // following mandatory one, or at the end. For example, with optional A,
                        // optional B and mandatory C, A and B are opened and C waits.
                        var next = _workflowCollection.GetNextWorkflow(defineNextStepsWorkflow);
                        do
                        {
                            ActiveSubWorkflows.Add(next);
                            AddWorkflowChaptersToActiveChapters(next);
                            var previous = next;
                            next = _workflowCollection.GetNextWorkflow(next);
                            if (HasMandatoryActivity(previous) || next == null)
                            {
                                break;
                            }
                        } while (!HasMandatoryActivity(next));
                        // Only the chosen workflow drives the replay, so the scan ends here.
                        break;
                    }
                }

                // Recomputes upcoming chapters and the next markers once the active set has been
                // restored.
                UpdateUpcomingChapters();
                UpdateIsNext();
            }
        }

        protected override async Task InitializeWorkflowCollection()
        {
            if (CustomerReportFileHandler.WasSuspended())
            {
                // The saved results seed the collection instead of the default setup and provide
                // the pass count used by InitializeAsync.
                var result = GetMaintenanceResults(CustomerReportFileHandler.GetActCustomerReport());
                _defineNextStepCount = result.DefineNextStepCount;
                await _workflowCollection.InitializeAsync(result);
            }
            else
            {
                await base.InitializeWorkflowCollection();
            }
        }

        protected override async void Workflow_Completed(object sender, System.EventArgs e)
        {
            // Once modules are defined, every maintenance workflow rebuilds its chapters from them
            // before any following workflow is opened below.
            if (sender is IDefineModulesWorkflow defineModulesWorkflow && defineModulesWorkflow.CanFinish)
            {
                foreach (var maintenanceWorkflow in _workflowCollection.MaintenanceWorkflows)
                {
                    await maintenanceWorkflow.RefreshChaptersFromDefinedModules(System.Threading.CancellationToken.None);
                }
                RefreshInactiveChapters();
            }
            
            var defineNextStepsWorkflow = sender as IDefineNextStepsWorkflow;
            var repeatAdjustmentsWorkflow = sender as IRepeatAdjustmentsWorkflow;
            // A repeat choice in define-next-steps, or a finishable repeat-adjustments workflow,
            // is a point where the report may be paused; it is paused only when the saved workflow
            // control asks whether to continue.
            // The repeat choice is the workflow control that define-next-steps wrote to the report
            // (the framework's results have no "repeat").
            if (defineNextStepsWorkflow != null && GetLastWorkflowControl(CustomerReportFileHandler.GetActCustomerReport()) == TypeOfWorkflowControl.Repeat ||
                repeatAdjustmentsWorkflow != null && repeatAdjustmentsWorkflow.CanFinish)
            {
                if (GetWorkflowControl(CustomerReportFileHandler.GetActCustomerReport()) ==
                    TypeOfWorkflowControl.Suspend)
                {
                    // Marks the report as both suspended and finishable. IsSuspended also stops
                    // the next workflows from being opened further down.
                    IsSuspended = true;
                    CanFinish = true;
                }
            }
            
            // Senders that are not sub-workflows only take part in the suspend check and leave
            // chapters untouched.
            if (!(sender is IAquariusBaseWorkflow workflow))
            {
                return;
            }
            
            // The successor is looked up before any closing, so it is always the workflow after
            // the one that completed.
            IAquariusBaseWorkflow next = _workflowCollection.GetNextWorkflow(workflow);
            if (workflow.CanFinish)
            {
                IAquariusBaseWorkflow currentWorkflow = workflow;
                // Closes the completed workflow. If it has a mandatory item, closing continues
                // backwards through optional predecessors and stops at the first mandatory one or
                // at the start. For example, with X mandatory, Y and Z optional and W mandatory,
                // finishing W closes W, Z and Y, but not X.
                do
                {
                    CloseChaptersForWorkflow(currentWorkflow);
                    ActiveSubWorkflows.Remove(currentWorkflow);
                    currentWorkflow.SetToFinished();
                    currentWorkflow = _workflowCollection.GetPrevWorkflow(currentWorkflow);
                } while (HasMandatoryActivity(workflow) && currentWorkflow != null && !HasMandatoryActivity(currentWorkflow));
                // Finishing the last workflow in the collection lets the whole report finish.
                if (next == null)
                {
                    CanFinish = true;
                }
                else if (!IsSuspended && next.InactiveChapters.Any() && !Chapters.Contains(next.InactiveChapters.First()))
                {
                    // Same grouping as on resume: optional workflows are opened one after another,
                    // and opening stops after a mandatory one or before the next mandatory one.
                    while (true)
                    {
                        ActiveSubWorkflows.Add(next);
                        AddWorkflowChaptersToActiveChapters(next);
                        IAquariusBaseWorkflow previous = next;
                        next = _workflowCollection.GetNextWorkflow(next);
                        if (HasMandatoryActivity(previous) || next == null)
                        {
                            break;
                        }

                        if (HasMandatoryActivity(next))
                        {
                            break;
                        }
                    }
                }
            }
            else if (!workflow.CanFinish)
            {
                // If the successor was already opened (its first chapter is shown), it is
                // deactivated and its chapters removed, undoing the opening above. The unfinished
                // workflow is then made active again.
                if (next != null && Chapters.Contains(next.Chapters.FirstOrDefault()))
                {
                    next.SetToInactive();
                    ActiveSubWorkflows.Remove(next);
                    RemoveWorkflowChaptersFromActiveChapters(next);
                }
                if (!ActiveSubWorkflows.Contains(workflow))
                {
                    ActiveSubWorkflows.Add(workflow);
                }
                workflow.SetToActive();
            }

            // Runs after both branches so the upcoming chapters and next markers match the changed
            // active set.
            UpdateUpcomingChapters();
            UpdateIsNext();
        }

        /// <summary>
        /// A workflow is mandatory when any item in any of its chapters is mandatory; a workflow
        /// without chapters counts as optional.
        /// </summary>
        private bool HasMandatoryActivity(IAquariusBaseWorkflow workflow)
        {
            return workflow.Chapters.Any(chapter => chapter.Items.Any(item => item.IsMandatory));
        }
    }
}
