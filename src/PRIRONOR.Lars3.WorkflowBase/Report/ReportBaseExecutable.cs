/*
 * Base for report workflows that keep a customer report file identified by TypeOfReport. It tracks
 * finish, suspend and checksum flags with change notifications and relays selected property
 * changes from sub-workflows. It decides unsaved data and which items may start across its own
 * chapters and the active sub-workflows. The report file is deleted on cancel, and also when the
 * dashboard completes without a suspension. Each started item's activity receives the file handler
 * when it implements IReportActivity.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.WorkflowBase.Report
{
    public abstract class ReportBaseExecutable : WorkflowExecutable
    {
        #region Abstract definitions
        protected abstract TypeOfReport TypeOfReport { get; }
        #endregion

        #region Variables
        private bool _canFinish;
        private bool _isSuspended;
        private bool _hasChecksumError;
        /// <summary>
        /// The sub-workflows consulted by HasUnsavedData and CanStartItem; subclasses manage
        /// membership through ActiveSubWorkflows.
        /// </summary>
        private readonly List<IWorkflow> _activeSubWorkflows = new List<IWorkflow>();

        #endregion

        #region Properties
        public ObservableCollection<string> UpcomingChapters { get; } = new ObservableCollection<string>();        
        protected ICustomerReportFileHandler CustomerReportFileHandler { get; }        

        protected List<IWorkflow> ActiveSubWorkflows
        {
            get { return _activeSubWorkflows; }
        }

        public override bool CanFinish
        {
            get { return _canFinish; }
            // Raises CanFinish only on a real change. Once it is true, CanStartItem refuses every
            // item.
            protected set
            {
                if (value != _canFinish)
                {
                    _canFinish = value;
                    RaisePropertyChanged("CanFinish");
                }
            }
        }

        public bool IsSuspended
        {
            get { return _isSuspended; }
            protected set
            {
                if (value == _isSuspended)
                {
                    return;
                }
                _isSuspended = value;
                RaisePropertyChanged("IsSuspended");
            }
        }

        public bool HasChecksumError
        {
            get { return _hasChecksumError; }
            protected set
            {
                if (value == _hasChecksumError)
                {
                    return;
                }
                _hasChecksumError = value;
                RaisePropertyChanged("HasChecksumError");
            }
        }

        #endregion
        public ReportBaseExecutable(ICustomerReportFileHandler customerReportFileHandler, IRecordService recordService) : base(recordService)
        {
            CustomerReportFileHandler = customerReportFileHandler;
        }
        
        protected virtual void Workflow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CanFinish")
            {
                RaisePropertyChanged("CanFinish");
            }
            if (e.PropertyName == "CanStartItem")
            {
                RaisePropertyChanged("CanStartItem");
            }
            if (e.PropertyName == "HasUnsavedData")
            {
                RaisePropertyChanged("HasUnsavedData");
            }
            // CanBack depends on the current activity, so a State change is reported as a CanBack
            // change.
            if (e.PropertyName == "State")
            {
                RaisePropertyChanged("CanBack");
            }
        }

        public override bool HasUnsavedData
        {
            get
            {
                // Example: if any chapter holds an item with result Passed, this gives true. If no
                // item is Passed or Failed and no active sub-workflow has unsaved data, it stays
                // false.
                var hasUnsavedData = false;
                foreach (var chapter in Chapters)
                {
                    // An item counts as unsaved data once it has a Passed or Failed result, even if
                    // nothing was written yet.
                    hasUnsavedData |= chapter.Items.Any(item =>
                        item.Result == ExecutorResult.Passed || item.Result == ExecutorResult.Failed);
                }
                // Unsaved data in any active sub-workflow also counts, even when every own chapter
                // is clean.
                hasUnsavedData |= _activeSubWorkflows.Any(workflow => workflow.HasUnsavedData);
                return hasUnsavedData;
            }
        }

        public override bool CanStartItem(IWorkflowItem item)
        {
            // A workflow that may finish starts nothing more.
            if (CanFinish)
            {
                return false;
            }
            // The first active sub-workflow whose chapters contain the item decides, through its
            // own CanStartItem.
            foreach (var workflow in _activeSubWorkflows)
            {
                if (workflow.Chapters.Any(chapter => chapter.Items.Contains(item)))
                {
                    return workflow.CanStartItem(item);
                }
            }
            // Otherwise only items of the last chapter may start. Last throws
            // InvalidOperationException when Chapters is empty.
            return Chapters.Last().Items.Contains(item);
        }

        protected void DashBoard_Completed(object sender, EventArgs e)
        {
            // A suspended report's file is not deleted here, so it remains after the dashboard
            // completes.
            if (!IsSuspended)
            {
                CustomerReportFileHandler.DeleteFile(TypeOfReport);
            }
        }

        public override async Task CancelAsync()
        {            
            // The file is deleted before the base cancellation runs, regardless of IsSuspended.
            CustomerReportFileHandler.DeleteFile(TypeOfReport);            
            await base.CancelAsync();
            
        }

        protected void CloseChaptersForWorkflow(IWorkflow workflow)
        {
            foreach (var chapter in Chapters)
            {
                // Only chapters found in both this workflow and the given one are closed; the rest
                // keep their IsOpen value.
                if (workflow.Chapters.Contains(chapter))
                {
                    chapter.IsOpen = false;
                }
            }
        }

        public override bool CanBack
        {
            get { return CanCurrentActivityBack(); }
        }

        private bool CanCurrentActivityBack()
        {
            // IsSubclassOf is false for CreateRecordBaseActivity itself, so only derived
            // activities use CanCancel; all others fall back to the base CanBack.
            if (CurrentActivity.GetType().IsSubclassOf(typeof(CreateRecord.CreateRecordBaseActivity)))
            {
                return (CurrentActivity as CreateRecord.CreateRecordBaseActivity).CanCancel;
            }
            else
            {
                return base.CanBack;
            }
        }

        public override void StartItem(IWorkflowItem item)
        {
            // The handler goes to whatever CurrentActivity is after base.StartItem; activities
            // that do not implement IReportActivity are skipped by the null-conditional call.
            base.StartItem(item);
            (CurrentActivity as IReportActivity)?.SetCustomerReportFileHandler(CustomerReportFileHandler);
        }
    }
}
