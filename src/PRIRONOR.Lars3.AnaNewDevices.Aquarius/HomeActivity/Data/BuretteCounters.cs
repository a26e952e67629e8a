/*
 * Supplies the burette counter group for the home screen's status and statistics: a text id for
 * its title and one property list of four counters. Each counter pairs a CounterIntProperty with
 * an empty string, a burette counter address from AquariusConstants and the value 1. The outer
 * list is also built with 1.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SetCounters;
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data;


namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.HomeActivity.Data
{
    public class BuretteCounters : IBuretteCounters
    {
        #region IStatusAndStatisticsProperty Members

        public string NameTextId
        {
            get
            {
                // This is a fixed resource key and does not depend on the state of the device.
                return "Aquarius:CountersBurette";
            }
        }

        /// <summary>
        /// Every get builds a new list and new property objects, so no two reads share instances,
        /// and a change made to one result does not show up in the next.
        /// </summary>
        public List<IDevicePropertiesList> DeviceProperties
        {
            get
            {
                return new List<IDevicePropertiesList>
                {
                    new DevicePropertiesList(new List<SingleStringBaseDeviceProperty>
                    {
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:ValveMove"), string.Empty, AquariusConstants.GetBuretteValveMoveCounterPropertyAddress, 1),
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:ValveBlocked"), string.Empty, AquariusConstants.GetBuretteValveBlockedCounterPropertyAddress, 1),
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:PistonStroke"), string.Empty, AquariusConstants.GetBurettePistonStrokeCounterPropertyAddress, 1),
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:PistonBlocked"), string.Empty, AquariusConstants.GetBurettePistonBlockedCounterPropertyAddress, 1),
                    }, 1)
                };
            }
        }

        #endregion
    }
}
