/*
 * Holds the door cycle total and start date parsed by BalanceStatistics.
 */
using System;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer
{
    public class DoorCyclesInfo
    {
        public int Total { get; set; }
        public DateTime OperatingSince { get; set; }
    }
}
