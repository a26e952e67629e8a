/*
 * Performs the internal service sensitivity adjustment. Execute reads the balance's standard
 * calibration weight and keeps it in SensitivityAdjustmentWeight. It then sends MANSAV with that
 * weight in grams, and OnNewResponse translates each streamed status reply into State. Result
 * becomes Passed only when the command finishes without throwing, and failures propagate to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalServiceSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Adjustment.Sensitivity.InternalService
{
    public class InternalServiceSensitivityAdjustment
        : ServiceSensitivityAdjustmentBase
        , IIntServiceSensitivityAdjustment
        , ISharedExtension
    {
        private readonly ISicsClient _sicsClient;
        
        public InternalServiceSensitivityAdjustment(ISicsClient sicsClient, IBalance balance, IBalanceModeManager balanceModeManager)
            : base(balance, balanceModeManager)
        {
            // Fails at construction instead of at the first command.
            if (sicsClient == null)
                throw new ArgumentNullException(nameof(sicsClient));
            
            _sicsClient = sicsClient;
        }

        /// <summary>
        /// The weight the analyzer adjusts to: its standard calibration weight (XP0324), read when
        /// the adjustment runs.
        /// </summary>
        public Weight SensitivityAdjustmentWeight { get; private set; }

        public override async Task Execute(CancellationToken cancellationToken)
        {
            // Must come before the command, because the command's second argument is this weight's
            // gram value.
            SensitivityAdjustmentWeight = await Balance.GetStandardCalibrationWeightAsync(cancellationToken);
            // 60000 ms allows one minute for the whole sequence.
            await new ListReadCommand(_sicsClient, OnNewResponse,"MANSAV") { TimeoutMs = 60000 }
                .AddArgument("B")
                .AddArgument(SensitivityAdjustmentWeight.Gram) 
                .ExecuteAsync(cancellationToken);
            Result = ExecutorResult.Passed;
        }

        protected override void OnNewResponse(IReadOnlyList<string> data)
        {
            // Single-field replies are skipped and do not change State.
            if (data.Count == 1)
            {
                return;
            }
            if (data.Count != 3)
            {
                throw new ResponseParsingException();
            }

            // Only "B" lines are accepted, and any other first field throws
            // ArgumentOutOfRangeException. Field 1 picks the step: 0 maps to FindSensitivity, 1 to
            // NullpointMeasurement, 2 and 4 both to AdjustmentAll, and 3 to AdjustmentScale. Other
            // codes leave State as it was.
            switch (data[0])
            {
                case "B":

                switch (data[1])
                {
					case "0":
						State = SensitivityAdjustmentState.FindSensitivity;
						break;

					case "1":
						State = SensitivityAdjustmentState.NullpointMeasurement;
						break;

					case "2":
						State = SensitivityAdjustmentState.AdjustmentAll;
						break;

					case "3":
						State = SensitivityAdjustmentState.AdjustmentScale;
						break;

					case "4":
						State = SensitivityAdjustmentState.AdjustmentAll;
						break;
				}
                break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
