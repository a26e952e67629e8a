/*
 * Sensitivity test activity for DropLet balances with an external weight. The conventional weight
 * from the settings is the test weight. Initialization fails with a unit error unless the settings
 * unit is Kilogram. The conventional weight is recorded under its own key.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.DropLet.Test.Sensitivity.External
{
  public class ExternalSensitivityDropletTestActivity : SensitivityTestBaseActivity
  {
    public override Weight TestWeight => Settings.ConventionalWeight;
    /// <summary>
    /// The test weight is recorded under the nominal weight key, and AddConventionalWeightForRecord
    /// adds the conventional weight separately.
    /// </summary>
    protected override string TestWeightKeyForRecord { get; } = "Balance:NominalWeight";

    public ExternalSensitivityDropletTestActivity( IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager, ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider, ICustomerReportFileHandler customerReportFileHandler )
      : base( recordService, balance, balanceModeManager, core, weightProvider, testSpecificationProvider, customerReportFileHandler)
    {
    }

    protected override async Task OnInitializeAsync( CancellationToken cancellationToken)
    {
      await base.OnInitializeAsync( cancellationToken);

      if ( Settings.MeasurementUnit != Unit.Kilogram)
      {
        // ErrorState is assigned before State, so observers of the State change see the unit
        // error.
        ErrorState = ErrorState.UnitNotSetToKilogram;
        State = SensitivityState.Error;
      }
    }

    protected override void AddConventionalWeightForRecord(FormattedResult formattedResult)
    {
        // The value goes through FormatWeight, so it is written like the other weights in the
        // record.
        formattedResult.AppendParameter(new Parameter()
        {
          Key = "Balance:ConventionalWeight",
          Value = FormatWeight(Settings.ConventionalWeight)
        });
    }
  }
}
