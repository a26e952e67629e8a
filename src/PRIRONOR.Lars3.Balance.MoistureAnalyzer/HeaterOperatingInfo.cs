/*
 * Holds heater operating time and start date parsed by BalanceStatistics.
 */
using System;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer
{
    public class HeaterOperatingInfo
    {
        public Duration OperatingTime { get; set; }

        public DateTime OperatingSince { get; set; }
    }

}
