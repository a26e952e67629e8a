using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;

namespace PRIRONOR.Lars3.Workflow
{
    /// <summary>
    /// Base of the dashboard activities of a workflow: it shows the chapters of the workflow, starts
    /// the items the workflow allows and completes, and with it the workflow, once the workflow can
    /// finish.
    /// </summary>
    public abstract class WorkflowExecutableActivity : BaseActivity
    {
        protected WorkflowExecutableActivity(WorkflowExecutable workflow)
        {
            if (workflow == null)
            {
                throw new ArgumentNullException(nameof(workflow));
            }

            Workflow = workflow;
            Workflow.PropertyChanged += Workflow_PropertyChanged;
        }

        protected WorkflowExecutable Workflow { get; }

        public override string Name
        {
            get { return Workflow.Name; }
        }

        public ObservableCollection<Chapter> Chapters
        {
            get { return Workflow.Chapters; }
        }

        public bool CanFinish
        {
            get { return Workflow.CanFinish; }
        }

        public bool CanStartItem(IWorkflowItem item)
        {
            return item != null && Workflow.CanStartItem(item);
        }

        public void StartItem(IWorkflowItem item)
        {
            Workflow.StartItem(item);
        }

        /// <summary>
        /// Completes the dashboard with the worst result of the chapters: Failed before Attention,
        /// else Passed.
        /// </summary>
        public virtual void Finish()
        {
            if (!CanFinish)
            {
                throw new InvalidOperationException();
            }

            var results = Chapters.Select(chapter => chapter.Result).ToList();
            Result = results.Contains(ExecutorResult.Failed) ? ExecutorResult.Failed
                : results.Contains(ExecutorResult.Attention) ? ExecutorResult.Attention
                : ExecutorResult.Passed;
            RaiseCompleted();
        }

        /// <summary>
        /// Coming back from an item, everything shown may have changed.
        /// </summary>
        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            RaiseAllPropertiesChanged();
            return base.OnActivateAsync(cancellationToken);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Workflow.PropertyChanged -= Workflow_PropertyChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Changes of the workflow are passed on under the same name.
        /// </summary>
        protected virtual void Workflow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }
    }
}
