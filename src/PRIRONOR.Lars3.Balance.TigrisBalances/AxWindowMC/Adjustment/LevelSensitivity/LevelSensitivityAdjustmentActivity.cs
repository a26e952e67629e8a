/*
 * Initializes the AxWindowMC level-sensitivity adjustment. It requires a connected core, loads the
 * AxWindowMC level-sensitivity specification and derives the reference weight from it. It then
 * reads the balance's display unit and starts the status record before setting the state to
 * Undefined. An unsupported display unit only sets ErrorState; initialization still continues to
 * the end.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.LevelSensitivity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;
using UnitMethods = PRIRONOR.Lars3.Balance.Weighing.UnitMethods;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxWindowMC.Adjustment.LevelSensitivity
{
    public class LevelSensitivityAdjustmentActivity : 
        global::PRIRONOR.Lars3.Balance.Adjustment.LevelSensitivity.LevelSensitivityAdjustmentActivity
    {
        public LevelSensitivityAdjustmentActivity(
            IBalance balance, 
            ITestSpecificationProvider testSpecificationProvider, 
            ICore core,
            IRecordService recordService,
            IWeightProvider weightProvider) 
            : base(balance, testSpecificationProvider, core, recordService, weightProvider)
        {
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            // The explicit cast throws InvalidCastException if the returned specification does not
            // implement ISensitivitySpecification.
            ISensitivitySpecification specification =
                (ISensitivitySpecification) await _testSpecificationProvider
                    .GetTestSpecification(cancellationToken, SpecificationTest.LevelSensitivityAxWindowMC);

            // The adjustment uses half of the specified reference weight. For example, a specified
            // 200 g becomes a ReferenceWeight of 100 g.
            ReferenceWeight = specification.ReferenceWeight / 2;
            
            DisplayUnit = await Balance.GetDisplayUnitAsync(cancellationToken);

            if (!UnitMethods.IsSupported(DisplayUnit))
            {
                ErrorState = ErrorState.ErrorInvalidUnitSetting;
            }

            // The start record is written after the unit check, so it is written even when
            // ErrorState was set to ErrorInvalidUnitSetting.
            await StatusStartRecord(cancellationToken);
            State = LevelSensitivityAdjustmentState.Undefined;
        }
    }


}
