using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Inspection;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.DropLet.Inspection
{
  /// <summary>
  /// Implementation for the SerialNumberActivity
  /// at the DropLet version
  /// </summary>
  public class SerialNumberActivity : SerialNumberBaseActivity
  {
    #region Construction

    /// <summary>
    /// Initializes a new instance of the <see cref="SerialNumberActivity"/> class.
    /// </summary>
    public SerialNumberActivity(ICore core, IBalance balance, IBalanceModeManager modeManager, IRecordService recordService)
      : base(core, balance, modeManager, recordService)
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// Switches the balance mode.
    /// </summary>
    protected override async Task SwitchBalanceMode(CancellationToken cancellationToken)
    {
      // A Finished mode switch moves on to Downloading; every other reported state of the mode
      // manager shows the switch in progress.
      await BalanceModeManager.EnsureModeAsync(BalanceMode.ExpertUser, ((BalanceModeManagerState state) => {State = (state == BalanceModeManagerState.Finished ? SerialNumberState.Downloading : SerialNumberState.SwitchingMode);}), cancellationToken);
    }

    #endregion
  }
}
