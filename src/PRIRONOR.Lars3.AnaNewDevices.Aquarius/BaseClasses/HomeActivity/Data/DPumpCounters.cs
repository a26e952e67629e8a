/*
 * Defines the D-Pump counter set for the Aquarius status and statistics view. It exposes a fixed
 * text ID as the set's name and a single property list with six entries. Each entry pairs a
 * CounterIntProperty text ID with the AquariusConstants command that reads its value. Callers get
 * the name and the list through the IDPumpCounters interface.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DPump.SetCounters;
using System.Collections.Generic;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data
{
    /// <summary>
    /// D-Pump counter definitions. The list is built again on every get, so callers receive new
    /// property objects each time.
    /// </summary>
    public class DPumpCounters : IDPumpCounters
    {
        #region Implementation of IStatusAndStatisticsCounters
        /// <summary>
        /// The name is a constant key and, unlike DeviceProperties, returns the same string on
        /// every call.
        /// </summary>
        public string NameTextId => "Aquarius:CountersDPump";

        /// <summary>
        /// One property list with six counters, each read through its own command constant.
        /// </summary>
        public List<IDevicePropertiesList> DeviceProperties
        {
            get
            {
                // The entries go in pairs of pump then drain: event counts first, then times in
                // seconds, then maximum times in seconds. A new counter goes into the inner list,
                // which makes it part of the same single property list.
                return new List<IDevicePropertiesList>
                {
                    new DevicePropertiesList(new List<SingleStringBaseDeviceProperty>
                    {
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:DPumpPump"),"", AquariusConstants.GetDPumpPumpCounter, 1),
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:DPumpDrain"),"", AquariusConstants.GetDPumpDrainCounter, 1),
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:DPumpPumpTimeInSeconds"),"", AquariusConstants.GetDPumpPumpTime, 1),
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:DPumpDrainTimeInSeconds"),"", AquariusConstants.GetDPumpDrainTime, 1),
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:DPumpPumpMaxTimeInSeconds"),"", AquariusConstants.GetDPumpPumpMaxTime, 1),
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:DPumpDrainMaxTimeInSecons"),"", AquariusConstants.GetDPumpDrainMaxTime, 1),
                    }, 1, null)
                };
            }
        }
        #endregion
    }
}
