/*
 * Gives the HE dryer unit its own five-step temperature adjustment checklist by overriding the
 * step list of the shared dryer-unit adjustment activity. The constructor passes its services
 * straight to that base.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.TemperatureAdjustment;
using PRIRONOR.Lars3.Record;
using TemperatureTestActivity = PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.DryerUnit.TemperatureTest.TemperatureTestActivity;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.DryerUnit.TemperatureAdjustment
{
    public class TemperatureAdjustmentActivity : PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.TemperatureAdjustment.TemperatureAdjustmentActivity
    {
        /// <summary>
        /// The steps are labelled A) to E) in display order. Each item pairs a label, a step name
        /// and a key in the "MoistureAnalyzer:" form that LocalizationManager.Translate takes. Only
        /// step E differs from the HE temperature test list.
        /// </summary>
        protected override ChecklistItem[] CreateSteps
        {
            get
            {
                return new[]
                {
                    new ChecklistItem("A)", "RemoveSamplePanHolder", "MoistureAnalyzer:RemoveSamplePanHolder"),
                    new ChecklistItem("B)", "InstallTemperatureKit", "MoistureAnalyzer:InstallTemperatureKit"),
                    new ChecklistItem("C)", "OpenTemperatureMenuOnInstrument", "MoistureAnalyzer:OpenTemperatureMenuOnInstrument"),
                    new ChecklistItem("D)", "FollowInstructionOnInstrument", "MoistureAnalyzer:FollowInstructionOnInstrument"),
                    new ChecklistItem("E)", "StartTemperatureAdjustment", "MoistureAnalyzer:StartTemperatureAdjustment")
                };
            }
        }

        /// <summary>
        /// Adds no state of its own; recordService and core go to the base unchanged.
        /// </summary>
        public TemperatureAdjustmentActivity(IRecordService recordService, ICore core)
            : base(recordService, core)
        {
        }
    }
}
