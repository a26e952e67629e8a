/*
 * Builds a one-chapter load-data workflow holding an optional load-cell-data activity item
 * followed by a type-data activity item, both mandatory. The skip flag decides whether the first
 * item exists and which idle state the workflow starts in. The workflow reaches Completed, and may
 * finish, when the type-data item completes with Passed.
 */
using System;
using System.Collections.ObjectModel;

using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.TigrisBalances.LoadCellData;
using PRIRONOR.Lars3.Balance.Workflow.Configuration;
using PRIRONOR.Lars3.Workflow;

using PRIRONOR.Lars3.Record;


namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Workflow
{
    public class LoadDataExecutable : PRIRONOR.Lars3.Balance.Workflow.Configuration.LoadDataExecutable
    {
        public LoadDataExecutable(
            IActivityFactory activityFactory,
            IRecordService recordService,
            ICore core,
            bool skipLoadCellData = false):
            base(recordService)
        {
            SkipLoadCellData = skipLoadCellData;
            Chapters = new ObservableCollection<Chapter>();
            var loadCellDataChapter = new Chapter();

            // When load cell data is skipped, LoadCellDataItem is not assigned or subscribed here,
            // so the chapter holds only the type-data item.
            if(!skipLoadCellData)
            {
                LoadCellDataItem = new ActivityWorkflowItem(
                    activityFactory: activityFactory,
                    activityType: typeof(LoadCellDataActivity),
                    chapter: loadCellDataChapter);
                LoadCellDataItem.IsMandatory = true;
                LoadCellDataItem.Completed += _loadCellDataItem_Completed;
                loadCellDataChapter.AddItem(LoadCellDataItem);
            }
            // This item is added after the load-cell item, so within the chapter load cell data
            // comes first and type data second.
            LoadTypeDataItem = new ActivityWorkflowItem(
                activityFactory: activityFactory,
                activityType: typeof(PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.TypeData.TypeDataActivity),
                chapter: loadCellDataChapter);
            LoadTypeDataItem.IsMandatory = true;
            LoadTypeDataItem.Completed += _loadTypeDataItem_Completed;
            loadCellDataChapter.AddItem(LoadTypeDataItem);

            // The start state matches the first item in the chapter: TypeDataOnIdle when only type
            // data is present, LoadCellOnIdle otherwise.
            State = SkipLoadCellData ? LoadDataState.TypeDataOnIdle : LoadDataState.LoadCellOnIdle;
            Chapters.Add(loadCellDataChapter);
            // The dashboard is created last, after the chapter list and State have been set.
            DashBoard = new PRIRONOR.Lars3.Balance.Workflow.Configuration.LoadDataActivity(this, core);
        }

        /// <summary>
        /// Only a Passed result completes the step. Any other result leaves the state unchanged
        /// and CanFinish untouched.
        /// </summary>
        protected override void _loadTypeDataItem_Completed(object sender, EventArgs e)
        {
            if (LoadTypeDataItem.Result == ExecutorResult.Passed)
            {
                State = LoadDataState.Completed;
                CanFinish = true;
            }
        }
    }
}
