/*
 * Builds a one-chapter load-data workflow with an optional load cell data activity, then a
 * mandatory type data activity, and a dashboard activity over both. State starts at the first step
 * that is present. It becomes Completed, which also enables finishing, only when the type data
 * item passes.
 */
using PRIRONOR.Lars3.Balance.TigrisBalances.LoadCellData;
using PRIRONOR.Lars3.Balance.TigrisBalances.TypeData;
using PRIRONOR.Lars3.Balance.Workflow;
using PRIRONOR.Lars3.Balance.Workflow.Configuration;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;
using System;
using System.Collections.ObjectModel;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Workflow
{
    public class LoadDataExecutable : PRIRONOR.Lars3.Balance.Workflow.Configuration.LoadDataExecutable
    {
        public LoadDataExecutable(IActivityFactory activityFactory, IRecordService recordService, ICore core, bool skipLoadCellData = false ) : base(recordService)
        {
            this.SkipLoadCellData = skipLoadCellData;
            this.Chapters = new ObservableCollection<Chapter>();

            var chapter = new Chapter();

            // With skipLoadCellData set, LoadCellDataItem is never assigned and no completion
            // handler is attached for it.
            if (!skipLoadCellData)
            {
                this.LoadCellDataItem = new ActivityWorkflowItem(activityFactory, typeof(LoadCellDataActivity), chapter)
                {
                    IsMandatory = true
                };

                this.LoadCellDataItem.Completed += this._loadCellDataItem_Completed;
                chapter.AddItem(this.LoadCellDataItem);
            }

            this.LoadTypeDataItem = new ActivityWorkflowItem(activityFactory, typeof(TypeDataActivity), chapter)
            {
                IsMandatory = true
            };

            this.LoadTypeDataItem.Completed += this._loadTypeDataItem_Completed;
            chapter.AddItem(this.LoadTypeDataItem);

            // State must match the first item actually added, so skipping load cell data makes the
            // workflow start at TypeData.
            this.State = this.SkipLoadCellData ? LoadDataState.TypeData : LoadDataState.LoadCellData;
            this.Chapters.Add(chapter);
            this.DashBoard = new LoadDataActivity(this, core);
        }

        protected override void _loadTypeDataItem_Completed(object sender, EventArgs e)
        {
            // A result other than Passed leaves State and CanFinish unchanged, so the workflow
            // cannot finish until a later completion passes.
            if (this.LoadTypeDataItem.Result == ExecutorResult.Passed)
            {
                this.State = LoadDataState.Completed;
                this.CanFinish = true;
            }
        }
    }
}
