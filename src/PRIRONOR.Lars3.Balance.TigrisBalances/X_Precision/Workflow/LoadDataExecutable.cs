/*
 * Sets up the load-data workflow for X_Precision balances as one chapter of mandatory activity
 * items: an optional load cell data step followed by a type data step. The starting State matches
 * the first step present. A Passed type data result moves the workflow to its result state and
 * lets it finish.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using PRIRONOR.Lars3;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Balance.Workflow.Configuration;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Balance.TigrisBalances.TypeData;
using PRIRONOR.Lars3.Balance.TigrisBalances.LoadCellData;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.X_Precision.Workflow
{
  public class LoadDataExecutable : PRIRONOR.Lars3.Balance.Workflow.Configuration.LoadDataExecutable
  {
    public LoadDataExecutable(IActivityFactory activityFactory, IRecordService recordService, ICore core, bool skipLoadCellData = false) : base(recordService)
    {
      SkipLoadCellData = skipLoadCellData;

      Chapters = new ObservableCollection<Chapter>();

      Chapter chapter1 = new Chapter();

      // When load cell data is skipped, this item is not created and its Completed handler is
      // never attached.
      if (!skipLoadCellData)
      {
        LoadCellDataItem = new ActivityWorkflowItem(activityFactory, typeof(LoadCellDataActivity), chapter1);
        LoadCellDataItem.IsMandatory = true;
        LoadCellDataItem.Completed += _loadCellDataItem_Completed;
        chapter1.AddItem(LoadCellDataItem);
      }

      // The type data item is always added, after the load cell item, so it is listed last in the
      // chapter.
      LoadTypeDataItem = new ActivityWorkflowItem(activityFactory, typeof(X_Precision.TypeData.TypeDataActivity), chapter1);
      LoadTypeDataItem.IsMandatory = true;
      LoadTypeDataItem.Completed += _loadTypeDataItem_Completed;
      chapter1.AddItem(LoadTypeDataItem);

      State = SkipLoadCellData ? LoadDataState.DownloadData : LoadDataState.LoadCellData;
      Chapters.Add(chapter1);

      // The dashboard activity is created last and receives this instance after its chapters and
      // state are set.
      DashBoard = new PRIRONOR.Lars3.Balance.Workflow.Configuration.LoadDataActivity(this, core);
    }

    /// <summary>
    /// Only a Passed type data result ends the workflow; any other result leaves State and
    /// CanFinish unchanged.
    /// </summary>
    protected override void _loadTypeDataItem_Completed(object sender, EventArgs e)
    {
      if (LoadTypeDataItem.Result == ExecutorResult.Passed)
      {
        State = LoadDataState.Result;
        CanFinish = true;
      }
    }
  }
}
