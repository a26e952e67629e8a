/*
 * Gathers the generator electrode, DPump and coulometer board counter sources into one list and
 * exposes it to StatusAndStatisticsBase through the Counters override. The module manager and
 * device communication go straight to the base.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DPump.SetCounters;
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.HomeActivity.Data
{
    public class StatusAndStatistics : StatusAndStatisticsBase, IStatusAndStatistics
    {
        /// <summary>
        /// The field initializer runs before the base constructor in C#, so Counters is never null,
        /// but the list stays empty until the constructor body adds the three entries.
        /// </summary>
        private readonly List<IStatusAndStatisticsCounters> _counters = new List<IStatusAndStatisticsCounters>();
        protected override List<IStatusAndStatisticsCounters> Counters => _counters;

        public StatusAndStatistics(IGeneratorElectrodeCounters generatorElectrodePropertyList,
            IDPumpCounters dPumpPropertyList, ICoulometerBoardCounters coulometerBoardPropertyList, IConnectedModuleManager moduleManager,
            IDeviceCommunication deviceCommunication) : base(moduleManager, deviceCommunication)
        {
            // Entries keep insertion order: electrode, then DPump, then board.
            _counters.Add(generatorElectrodePropertyList);
            _counters.Add(dPumpPropertyList);
            _counters.Add(coulometerBoardPropertyList);
        }
    }
}
