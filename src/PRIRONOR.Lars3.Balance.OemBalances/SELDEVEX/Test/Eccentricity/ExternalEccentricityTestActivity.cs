/*
 * Runs the eccentricity test with an external weight for this balance family, loading its
 * specification from the SELDEVEX provider. WaitForResetDefaults and
 * WaitForResetDefaultsNotRequired are flags the view model polls. ResetSettingsToDefault sets the
 * "not required" flag before restoring defaults and clears the wait flag afterwards. This lets the
 * view model refresh its values once the defaults are in place.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity;
using PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Test.Eccentricity;
using PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;
using System;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test;

namespace PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Test.Eccentricity
{
    public class ExternalEccentricityTestActivity : EccentricityBaseTestActivity
    {
        public bool WaitForResetDefaults { get; set; }
        public bool WaitForResetDefaultsNotRequired { get; set; }

        public override IEccentricityBaseSettings Settings => BaseSettings ?? (BaseSettings = new EccentricityTestSettings());

        public ExternalEccentricityTestActivity(IRecordService recordService, IBalance balance, ICore core, IBalanceModeManager balanceModeManager, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider)
          : base(recordService, balance, core, balanceModeManager, weightProvider, testSpecificationProvider)
        {
        }

        protected override async Task OnInitializeSpecificationAsync(CancellationToken cancellationToken)
        => EccentricityBaseSettings.Specification = await ((ITestSpecificationProvider)TestSpecificationProvider).GetEccentricityTestSpecification(cancellationToken);

        /// <summary>
        /// The "not required" flag set by ResetSettingsToDefault is cleared straight away here. The
        /// result is then reset to zero with the default number of tests.
        /// </summary>
        protected override void OnInitializeReset(CancellationToken cancellationToken)
        {
            ResetSettingsToDefault();
            WaitForResetDefaultsNotRequired = false;
            try {
                ((EccentricityTestResult)EccentricityResult).Reset(Weight.Zero, Settings.NumberOfTestsRequested);
            }
            catch (Exception e) {
                // The exception is written to the console and rethrown with its original stack
                // trace.
                Console.WriteLine(e);
                throw;
            }
        }

        public override void ResetSettingsToDefault()
        {
            WaitForResetDefaultsNotRequired = true;
            EccentricityBaseSettings.ResetToDefaults();
            WaitForResetDefaults = false;
        }
        /// <summary>
        /// The test result is reset, cancelled and cleared of errors and pending issues.
        /// </summary>
        protected override void ResetTestResultToDefault()
        {
            PendingIssueProvider.ClearIssues();
            EccentricityTestResult.Reset(Weight.Zero, Settings.NumberOfTestsRequested);
            Result = ExecutorResult.Canceled;
            ErrorState = ErrorState.None;
        }
    }
}
