/*
 * Gives the HE dryer unit its own five-step temperature test checklist by overriding the step list
 * of the shared dryer-unit temperature test activity. The constructor only passes its services on
 * to that base.
 */
using System.Windows.Controls;
using System.Windows;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.DryerUnit.TemperatureTest
{
    public class TemperatureTestActivity : PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.TemperatureTest.TemperatureTestActivity
    {
        /// <summary>
        /// Labels A) to E) fix the order shown to the user. Steps A to D match the HE adjustment
        /// checklist; step E starts the test instead of the adjustment.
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
                    new ChecklistItem("E)", "StartTemperatureTest", "MoistureAnalyzer:StartTemperatureTest")
                };
            }
        }

        /// <summary>
        /// Holds no state of its own; both services go to the base unchanged.
        /// </summary>
        public TemperatureTestActivity(IRecordService recordService, ICore core)
            : base(recordService, core)
        {
        }


    }
}
