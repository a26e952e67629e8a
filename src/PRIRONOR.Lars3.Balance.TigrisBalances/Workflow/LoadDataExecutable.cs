/*
 * Sets up data loading as one chapter: a mandatory load cell data item, left out when
 * skipLoadCellData is true, then a mandatory type data item. State starts at the first step
 * present, and a Passed type data result moves it to Done and allows finishing.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.Workflow
{
  using System;
  using System.Collections.ObjectModel;
  using PRIRONOR.Lars3.Balance.TigrisBalances.LoadCellData;
  using PRIRONOR.Lars3.Balance.TigrisBalances.TypeData;
  using PRIRONOR.Lars3.Balance.Workflow.Configuration;
  using PRIRONOR.Lars3.Balance.Workflow;
  using PRIRONOR.Lars3.Record;
  using PRIRONOR.Lars3.Workflow;

  public class LoadDataExecutable : PRIRONOR.Lars3.Balance.Workflow.Configuration.LoadDataExecutable
  {
    public LoadDataExecutable(IActivityFactory activityFactory, IRecordService recordService, ICore core, bool skipLoadCellData = false) : base(recordService)
    {
      SkipLoadCellData = skipLoadCellData;

      Chapters = new ObservableCollection<Chapter>();

      Chapter chapter = new Chapter();

      if (!skipLoadCellData)
      {
        LoadCellDataItem = new ActivityWorkflowItem(activityFactory, typeof(LoadCellDataActivity), chapter);
        LoadCellDataItem.IsMandatory = true;
        LoadCellDataItem.Completed += _loadCellDataItem_Completed;
        chapter.AddItem(LoadCellDataItem);
      }

      LoadTypeDataItem = new ActivityWorkflowItem(activityFactory, typeof(TypeDataActivity), chapter);
      LoadTypeDataItem.IsMandatory = true;
      LoadTypeDataItem.Completed += _loadTypeDataItem_Completed;
      chapter.AddItem(LoadTypeDataItem);

      // With skipLoadCellData true no load cell item exists, so the start state is LoadTypeData;
      // otherwise it is LoadCellData.
      State = SkipLoadCellData ? LoadDataState.LoadTypeData : LoadDataState.LoadCellData;

      Chapters.Add(chapter);

      // Created only after Chapters and State are set, and handed this executable.
      DashBoard = new LoadDataActivity(this, core);
    }

    protected override void _loadTypeDataItem_Completed(object sender, EventArgs e)
    {
      // A Failed or any other result leaves State and CanFinish unchanged.
      if (LoadTypeDataItem.Result == ExecutorResult.Passed)
      {
        State = LoadDataState.Done;
        CanFinish = true;
      }
    }
  }
}
