/*
 * Repeatability test activity for DropLet balances with an external weight. After the base
 * initialization it stops with an error unless the measurement unit in the test settings is
 * Kilogram.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.External;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.DropLet.Test.Repeatability.External
{
  public class ExternalRepeatabilityDropletTestActivity : ExternalRepeatabilityBaseTestActivity
  {
    public ExternalRepeatabilityDropletTestActivity( PRIRONOR.Lars3.Record.IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider, ICore core, ICustomerReportFileHandler customerReportFileHandler)
    :base( recordService, balance, balanceModeManager, weightProvider, testSpecificationProvider, core, customerReportFileHandler)
    { }

    protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
    {
      await base.OnInitializeAsync(cancellationToken);

      if (ExternalRepeatTestSettings.MeasurementUnit != Unit.Kilogram)
      {
        // ErrorState is set before State, so code that reacts to the State change already sees the
        // unit error.
        ErrorState = ErrorState.UnitNotSetToKilogram;
        State = RepeatabilityState.Error;
      }
    }
  }
}
