/*
 * Aquarius status and statistics, built on StatusAndStatisticsBase with the module manager and
 * device communication. The constructor puts the injected DDrive, burette and DPump counter groups
 * into one list, which the base class reads through Counters.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DPump.SetCounters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DDrive.SetCounters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SetCounters;
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;


namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.HomeActivity.Data
{
    public class StatusAndStatistics : StatusAndStatisticsBase, IStatusAndStatistics
    {
        #region Fields

        private List<IStatusAndStatisticsCounters> _counters = new List<IStatusAndStatisticsCounters>();
        
        #endregion

        #region Constructor

        public StatusAndStatistics(IDDriveCounters dDrivePropertyList, IBuretteCounters burettePropertyList, IDPumpCounters dPumpPropertyList,
                                            IConnectedModuleManager moduleManager, IDeviceCommunication deviceCommunication)
            : base(moduleManager, deviceCommunication)
        {
            // The groups are added in the order DDrive, burette, DPump. The arguments are not
            // null-checked, so a null group would go into the list.
            _counters.Add(dDrivePropertyList);
            _counters.Add(burettePropertyList);
            _counters.Add(dPumpPropertyList);
        }

        #endregion

        #region Properties

        protected override List<IStatusAndStatisticsCounters> Counters
        {
            get
            {
                // This returns the same list instance each time, not a copy, so anything the base
                // class does to it changes this class's list.
                return _counters;
            }
        }

        #endregion
    }
}
