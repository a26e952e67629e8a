/*
 * Adds an inclination sensor adjustment state to the shared adjustment info.
 */
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer
{
    public class AdjustmentInfo : Sics.Balance.AdjustmentInfo
    {
        public AdjustmentState InclinationSensor { get; set; }
    }
}
