using System;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.Balance.OemBalances.TypeData;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.Balance.OemBalances.SPC.Configuration
{
    /// <summary>
    /// The load data workflow of the SPC balances: they take no load cell data, so the workflow
    /// loads the type data only, and can finish once it passed. Its dashboard is the SPC
    /// <see cref="LoadDataActivity"/>.
    /// </summary>
    public class LoadDataExecutable : PRIRONOR.Lars3.Balance.Workflow.Configuration.LoadDataExecutable
    {
        public LoadDataExecutable(IActivityFactory activityFactory, IRecordService recordService, ICore core)
            : base(recordService)
        {
            SkipLoadCellData = true;
            Chapters = new ObservableCollection<Chapter>();

            var chapter = new Chapter();
            LoadTypeDataItem = new ActivityWorkflowItem(activityFactory, typeof(TypeDataActivity), chapter);
            LoadTypeDataItem.IsMandatory = true;
            LoadTypeDataItem.Completed += _loadTypeDataItem_Completed;
            chapter.AddItem(LoadTypeDataItem);
            State = PRIRONOR.Lars3.Balance.Workflow.Configuration.LoadDataState.LoadTypeData;
            Chapters.Add(chapter);

            DashBoard = new LoadDataActivity(this, core);
        }

        protected override void _loadTypeDataItem_Completed(object sender, EventArgs e)
        {
            if (LoadTypeDataItem.Result == ExecutorResult.Passed)
            {
                State = PRIRONOR.Lars3.Balance.Workflow.Configuration.LoadDataState.Done;
                CanFinish = true;
            }
        }
    }
}
