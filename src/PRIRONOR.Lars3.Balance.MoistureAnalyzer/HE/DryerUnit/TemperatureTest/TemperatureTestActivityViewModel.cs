/*
 * View model for the HE temperature test, with all behaviour inherited from the shared dryer-unit
 * view model.
 */
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.TemperatureTest;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Configuration;
using PRIRONOR.Lars3.Style.Controls;
using TemperatureTestActivity = PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.DryerUnit.TemperatureTest.TemperatureTestActivity;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.DryerUnit.TemperatureTest
{
    public class TemperatureTestActivityViewModel : PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.TemperatureTest.TemperatureTestActivityViewModel
    {
        /// <summary>
        /// Through the alias at the top, the activity parameter is the HE TemperatureTestActivity,
        /// so only the HE activity can be injected here.
        /// </summary>
        public TemperatureTestActivityViewModel(TemperatureTestActivity activity, IMediaManager mediaManager) : base(activity, mediaManager)
        {

        }
    }
}
