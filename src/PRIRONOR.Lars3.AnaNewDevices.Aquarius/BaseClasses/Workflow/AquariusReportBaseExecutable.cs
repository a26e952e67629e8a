using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow
{
    /// <summary>
    /// Base of the Aquarius report workflows (maintenance, functional tests, single-module tests and
    /// calibrations): a collection of sub-workflows run one after the other, whose chapters are shown
    /// on the dashboard (<see cref="WorkflowActivity"/>) as they open. A sub-workflow opens together
    /// with the optional ones that follow it, up to the next one with a mandatory step; once it can
    /// finish, its chapters close and the next ones open; after the last one the report can finish.
    /// A report that was suspended is left to the derived executable to resume.
    /// </summary>
    public abstract class AquariusReportBaseExecutable : ReportBaseExecutable
    {
        private readonly IAquariusBaseWorkflowCollection _workflowCollection;

        protected AquariusReportBaseExecutable(IAquariusBaseWorkflowCollection workflowCollection,
            ICustomerReportFileHandler customerReportFileHandler, IRecordService recordService)
            : base(customerReportFileHandler, recordService)
        {
            if (workflowCollection == null)
            {
                throw new ArgumentNullException(nameof(workflowCollection));
            }
            if (customerReportFileHandler == null)
            {
                throw new ArgumentNullException(nameof(customerReportFileHandler));
            }

            _workflowCollection = workflowCollection;
            Chapters = new ObservableCollection<Chapter>();
        }

        /// <summary>
        /// The dashboard of the report; built by the derived executable.
        /// </summary>
        protected abstract IActivity WorkflowActivity { get; }

        /// <summary>
        /// The sub-workflows of the report, in their order.
        /// </summary>
        protected IAquariusBaseWorkflowCollection WorkflowCollection => _workflowCollection;

        /// <summary>
        /// The last workflow control (continue, suspend, repeat, stop) written to the report; none by
        /// default.
        /// </summary>
        protected virtual TypeOfWorkflowControl GetLastWorkflowControl(ICustomerReport customerReport)
        {
            return TypeOfWorkflowControl.None;
        }

        /// <summary>
        /// The report item of the last workflow control; none by default.
        /// </summary>
        protected virtual ICustomerReportItem GetLastWorkflowControlDetails(ICustomerReport customerReport)
        {
            return null;
        }

        /// <summary>
        /// Sets the dashboard, starts the report file (unless a suspended one is resumed), initializes
        /// the sub-workflows and opens the first ones.
        /// </summary>
        public override async Task InitializeAsync()
        {
            var dashBoard = WorkflowActivity;
            if (dashBoard == null)
            {
                throw new InvalidOperationException("The report has no dashboard.");
            }
            DashBoard = dashBoard;
            DashBoard.Completed += DashBoard_Completed;
            DashBoard.PropertyChanged += Dashboard_PropertyChanged;

            CustomerReportFileHandler.SetActTypeOfCustomerReport(TypeOfReport);
            var wasSuspended = CustomerReportFileHandler.WasSuspended();
            if (!wasSuspended)
            {
                CustomerReportFileHandler.CreateFile(TypeOfReport);
            }

            await InitializeWorkflowCollection();
            foreach (var workflow in _workflowCollection.List)
            {
                workflow.Completed += Workflow_Completed;
                workflow.PropertyChanged += Workflow_PropertyChanged;
                // A chapter a sub-workflow opens once its steps are done shows on the dashboard.
                workflow.Chapters.CollectionChanged += (sender, e) => RefreshInactiveChapters();
            }

            if (!wasSuspended && _workflowCollection.List.Count > 0)
            {
                OpenWorkflowsFrom(_workflowCollection.List[0]);
            }
            if (_workflowCollection.List.Count == 0)
            {
                CanFinish = true;
            }

            UpdateUpcomingChapters();
            await base.InitializeAsync();
        }

        /// <summary>
        /// A device missing in DSM or missing user rights allow no report: the chapters are taken off
        /// and the report may only be finished.
        /// </summary>
        private void Dashboard_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var dashboard = sender as CertificateReportBaseActivity;
            if (dashboard != null && (e.PropertyName == nameof(CertificateReportBaseActivity.DeviceNotInDsm) || e.PropertyName == nameof(CertificateReportBaseActivity.HasNoUserRights))
                && (dashboard.DeviceNotInDsm || dashboard.HasNoUserRights))
            {
                CanFinish = true;
                Chapters.Clear();
            }
        }

        /// <summary>
        /// Initializes every sub-workflow (all chapters inactive).
        /// </summary>
        protected virtual Task InitializeWorkflowCollection()
        {
            return _workflowCollection.InitializeAsync();
        }

        /// <summary>
        /// A sub-workflow changed: its newly opened chapters are shown; once it can finish, its
        /// chapters close and the next sub-workflows open, and after the last one the report can
        /// finish.
        /// </summary>
        protected virtual void Workflow_Completed(object sender, EventArgs e)
        {
            if (!(sender is IAquariusBaseWorkflow workflow))
            {
                return;
            }

            RefreshInactiveChapters();
            if (workflow.CanFinish && workflow.Status != WorkflowStatus.Finished)
            {
                var next = _workflowCollection.GetNextWorkflow(workflow);
                CloseChaptersForWorkflow(workflow);
                ActiveSubWorkflows.Remove(workflow);
                workflow.SetToFinished();

                if (next == null)
                {
                    CanFinish = true;
                }
                else if (!IsSuspended && next.Status != WorkflowStatus.Finished && !ActiveSubWorkflows.Contains(next))
                {
                    OpenWorkflowsFrom(next);
                }
            }

            UpdateUpcomingChapters();
            UpdateIsNext();
        }

        /// <summary>
        /// Opens the workflow and the ones after it until one with a mandatory step is open or the
        /// next one has a mandatory step.
        /// </summary>
        protected void OpenWorkflowsFrom(IAquariusBaseWorkflow workflow)
        {
            var next = workflow;
            while (next != null)
            {
                if (!ActiveSubWorkflows.Contains(next))
                {
                    ActiveSubWorkflows.Add(next);
                }
                AddWorkflowChaptersToActiveChapters(next);
                var previous = next;
                next = _workflowCollection.GetNextWorkflow(next);
                if (HasMandatoryItem(previous) || next == null || HasMandatoryItem(next))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Activates the workflow (its first chapter opens) and shows its open chapters.
        /// </summary>
        protected void AddWorkflowChaptersToActiveChapters(IWorkflow workflow)
        {
            (workflow as IAquariusBaseWorkflow)?.SetToActive();
            foreach (var chapter in workflow.Chapters)
            {
                if (!Chapters.Contains(chapter))
                {
                    Chapters.Add(chapter);
                }
            }
        }

        /// <summary>
        /// Takes the chapters of the workflow off the dashboard.
        /// </summary>
        protected void RemoveWorkflowChaptersFromActiveChapters(IWorkflow workflow)
        {
            var chapters = workflow.Chapters.ToList();
            if (workflow is IAquariusBaseWorkflow aquariusWorkflow)
            {
                chapters.AddRange(aquariusWorkflow.InactiveChapters);
            }
            foreach (var chapter in chapters)
            {
                Chapters.Remove(chapter);
            }
        }

        /// <summary>
        /// Shows the chapters the open and finished workflows have now, in the order of the
        /// workflows, and takes off the dashboard the ones they no longer have (for example after
        /// the defined modules changed a workflow's chapters).
        /// </summary>
        protected void RefreshInactiveChapters()
        {
            var shown = new List<Chapter>();
            foreach (var workflow in _workflowCollection.List)
            {
                if (ActiveSubWorkflows.Contains(workflow) || workflow.Status == WorkflowStatus.Finished)
                {
                    shown.AddRange(workflow.Chapters);
                }
            }
            foreach (var chapter in Chapters.ToList())
            {
                if (!shown.Contains(chapter))
                {
                    Chapters.Remove(chapter);
                }
            }
            for (var index = 0; index < shown.Count; index++)
            {
                var current = Chapters.IndexOf(shown[index]);
                if (current < 0)
                {
                    Chapters.Insert(Math.Min(index, Chapters.Count), shown[index]);
                }
                else if (current != index && index < Chapters.Count)
                {
                    Chapters.Move(current, index);
                }
            }
        }

        /// <summary>
        /// The names of the chapters still to come: the inactive chapters of the workflows that are
        /// not finished.
        /// </summary>
        protected void UpdateUpcomingChapters()
        {
            UpcomingChapters.Clear();
            foreach (var workflow in _workflowCollection.List)
            {
                if (workflow.Status == WorkflowStatus.Finished)
                {
                    continue;
                }
                foreach (var chapter in workflow.Chapters.Concat(workflow.InactiveChapters))
                {
                    if (!Chapters.Contains(chapter) && chapter.Name != null && !UpcomingChapters.Contains(chapter.Name))
                    {
                        UpcomingChapters.Add(chapter.Name);
                    }
                }
            }
        }

        private static bool HasMandatoryItem(IAquariusBaseWorkflow workflow)
        {
            return workflow.Chapters.Concat(workflow.InactiveChapters).Any(chapter => chapter.Items.Any(item => item.IsMandatory));
        }
    }
}
