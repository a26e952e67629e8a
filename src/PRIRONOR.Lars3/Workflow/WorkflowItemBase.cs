using System;
using PRIRONOR.Lars3.Activity;

namespace PRIRONOR.Lars3.Workflow
{
    /// <summary>
    /// State shared by the workflow items: name, chapter, result and the IsMandatory and IsNext
    /// flags. A new item has the result NoInfo, so it counts as not yet done.
    /// </summary>
    public abstract class WorkflowItemBase : ObservableObject, IWorkflowItem
    {
        private ExecutorResult _result = ExecutorResult.NoInfo;
        private bool _isMandatory;
        private bool _isNext;

        public event EventHandler Completed;

        protected WorkflowItemBase(Chapter chapter)
        {
            Chapter = chapter;
        }

        public abstract string Name { get; }

        public Chapter Chapter { get; }

        public virtual object WorkflowItemConfiguration
        {
            get { return null; }
        }

        public ExecutorResult Result
        {
            get { return _result; }
            protected set
            {
                if (value != _result)
                {
                    _result = value;
                    RaisePropertyChanged(nameof(Result));
                }
            }
        }

        public bool IsMandatory
        {
            get { return _isMandatory; }
            set
            {
                if (value != _isMandatory)
                {
                    _isMandatory = value;
                    RaisePropertyChanged(nameof(IsMandatory));
                }
            }
        }

        public bool IsNext
        {
            get { return _isNext; }
            set
            {
                if (value != _isNext)
                {
                    _isNext = value;
                    RaisePropertyChanged(nameof(IsNext));
                }
            }
        }

        public virtual bool HasUnsavedData
        {
            get { return false; }
        }

        public abstract IActivity Start();

        protected void RaiseCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }
}
