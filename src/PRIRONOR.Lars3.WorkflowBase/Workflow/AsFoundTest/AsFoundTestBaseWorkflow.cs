using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.WorkflowBase.Workflow.AsFoundTest
{
    /// <summary>
    /// Base of the test workflows of a report: their chapters come from a test chapter factory, and
    /// a derived workflow decides in InitializeAsync which chapters it shows and when it can finish.
    /// Completed is raised by the derived workflow whenever one of its tests completes.
    /// </summary>
    public abstract class AsFoundTestBaseWorkflow : ObservableObject, IWorkflow
    {
        private bool _canFinish;

        public event EventHandler Completed;

        protected AsFoundTestBaseWorkflow(IWorkflowTestChapterBaseFactory testChapterFactory)
        {
            if (testChapterFactory == null)
            {
                throw new ArgumentNullException(nameof(testChapterFactory));
            }

            TestChapterFactory = testChapterFactory;
        }

        public abstract string Name { get; }

        public ObservableCollection<Chapter> Chapters { get; } = new ObservableCollection<Chapter>();

        /// <summary>
        /// The factory the chapters of the workflow are built with.
        /// </summary>
        protected IWorkflowTestChapterBaseFactory TestChapterFactory { get; }

        public bool CanFinish
        {
            get { return _canFinish; }
            protected set
            {
                if (value != _canFinish)
                {
                    _canFinish = value;
                    RaisePropertyChanged(nameof(CanFinish));
                }
            }
        }

        public bool HasUnsavedData
        {
            get { return Chapters.Any(chapter => chapter.Items.Any(item => item.HasUnsavedData)); }
        }

        public abstract Task InitializeAsync();

        /// <summary>
        /// By default an item can start while its chapter belongs to this workflow and is open.
        /// </summary>
        public virtual bool CanStartItem(IWorkflowItem item)
        {
            return Chapters.Any(chapter => chapter.IsOpen && chapter.Items.Contains(item));
        }

        protected void RaiseCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }
}
