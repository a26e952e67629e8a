using System;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.Balance.Workflow.Configuration
{
    /// <summary>
    /// Base of the load data workflows of the balance families: the load cell data (unless skipped)
    /// and then the type data are loaded into the balance. The derived workflow builds the chapter
    /// and the dashboard and decides when the type data is loaded.
    /// </summary>
    public abstract class LoadDataExecutable : WorkflowExecutable
    {
        private LoadDataState _state;

        protected LoadDataExecutable(IRecordService recordService)
            : base(recordService)
        {
        }

        public override string Name
        {
            get { return Text.LoadDataTitle; }
        }

        /// <summary>
        /// True where the workflow loads the type data only.
        /// </summary>
        public bool SkipLoadCellData { get; protected set; }

        public ActivityWorkflowItem LoadCellDataItem { get; protected set; }

        public ActivityWorkflowItem LoadTypeDataItem { get; protected set; }

        public LoadDataState State
        {
            get { return _state; }
            protected set
            {
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        /// <summary>
        /// The type data is loaded after the load cell data passed.
        /// </summary>
        public override bool CanStartItem(IWorkflowItem item)
        {
            if (CanFinish || !base.CanStartItem(item))
            {
                return false;
            }

            if (item == LoadTypeDataItem)
            {
                return SkipLoadCellData || LoadCellDataItem == null || LoadCellDataItem.Result == ExecutorResult.Passed;
            }

            return item == LoadCellDataItem;
        }

        protected virtual void _loadCellDataItem_Completed(object sender, EventArgs e)
        {
            if (LoadCellDataItem.Result == ExecutorResult.Passed)
            {
                State = LoadDataState.TypeData;
            }
        }

        protected abstract void _loadTypeDataItem_Completed(object sender, EventArgs e);
    }
}
