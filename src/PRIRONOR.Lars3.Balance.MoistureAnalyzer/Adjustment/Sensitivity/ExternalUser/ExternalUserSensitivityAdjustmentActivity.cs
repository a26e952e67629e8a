/*
 * Specializes the shared external sensitivity adjustment activity for the analyzer. On activation
 * it asks the adjustment for the instrument's adjustment weight and stores it in the activity's
 * settings as the new reference weight. Connection failures become ConnectionRequiredException,
 * and every other failure is rethrown with the instrument-busy instruction text as its message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Adjustment.Sensitivity.ExternalUser
{
    public class ExternalUserSensitivityAdjustmentActivity : global::PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity.ExternalUserSensitivityAdjustmentActivity
	{
        public ExternalUserSensitivityAdjustmentActivity(IBalance balance, IExtUserSensitivityAdjustment adjustment, IBalanceModeManager balanceModeManager
            , ITestSpecificationProvider testSpecificationProvider, IRecordService recordService, ICore core)
            : base(balance, adjustment, balanceModeManager, testSpecificationProvider, recordService, core) { }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                var externalSensitivitySettings = Settings;
                // The cast expects Adjustment to implement IExtUserSensitivityAdjustment. With
                // ExternalUserSensitivityAdjustment, a failed read arrives here as a null weight
                // rather than an exception, and that null is passed to SetNewReferenceWeight.
                var newReferenceWeight = await ((IExtUserSensitivityAdjustment)Adjustment).GetAdjustmentWeightAsync(cancellationToken);
                externalSensitivitySettings.SetNewReferenceWeight(newReferenceWeight);                
            }
            catch (ConnectorException)
            {
                // ConnectorException is matched before the general catch so that connection loss
                // gets its own exception type.
                throw new ConnectionRequiredException();
            }
            catch (Exception e)
            {
                throw new Exception(Text.InstrumentBusyInstruction, e);
            }
        }
    }
}
