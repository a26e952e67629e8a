/*
 * Loads cell data into the balance and restarts it while the activity is in the Loading state,
 * recording a pass or fail. All other states are handled by the base class.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.LoadCellData;
using PRIRONOR.Lars3.Balance.BaseClasses.LoadCellData.Commands;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.DropLet.LoadCellData
{
  public class LoadCellDataActivity:LoadCellDataBaseActivity
  {
    public LoadCellDataActivity(IArmService armService, ITextCommandManager textCommandManager, IBalance balance,
      IRecordService recordService, IBalanceModeManager balanceModeManager, IEventNotifier eventNotifier, ICore core)
      : base(armService, textCommandManager, balance, recordService, balanceModeManager, eventNotifier, core)
    {
    }

    /// <summary>
    /// The method is async void, so callers cannot await it. Every exception is caught here and
    /// becomes ErrorLoading.
    /// </summary>
    public override async void Proceed()
    {
      if (State == LoadCellDataState.Loading)
      {
        try
        {
          await LoadDataToBalance();
          await RestartBalance();
          Result = ExecutorResult.Passed;
          State = LoadCellDataState.Success;
        }
        catch (Exception e)
        {
          Logger.Error(e);
          Result = ExecutorResult.Failed;
          State = LoadCellDataState.ErrorLoading;
        }
      }
      else
      {
        base.Proceed();
      }
    }

    protected override void OnDeactivate()
    {
      // Clearing FileName on deactivation means a new file must be chosen next time.
      FileName = "";
    }



    protected override async Task RestartBalance()
    {
      try
      {
        await Balance.RestartAsync(CancellationTokenSource.Token, true);
      }
      catch (ConnectorException e)
      {
        // A ConnectorException during restart is only logged, so the load still counts as passed.
        Logger.Error(e);
      }
    }
  }
}
