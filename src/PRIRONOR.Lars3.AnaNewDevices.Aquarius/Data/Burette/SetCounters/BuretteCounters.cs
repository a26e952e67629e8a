/*
 * Describes the burette counters the counter activity works with: four integer counters, for valve
 * moves, valve blocks, piston strokes and piston blocks. Each counter is paired with the constant
 * that gives its device property address. The list reaches SetCountersActivity through the
 * IBuretteCounters interface.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SetCounters
{
    public class BuretteCounters : IBuretteCounters
    {
        public List<IDevicePropertiesList> DeviceProperties
        {
            // Each read builds new property objects, so values edited on one returned list are not
            // seen through a later read; a caller that needs a stable set must keep the list it
            // got.
            get
            {
                // All four counters sit in one DevicePropertiesList, so the outer list always has
                // exactly one entry.
                return new List<IDevicePropertiesList>()
                {
                    new DevicePropertiesList(
                        new List<SingleStringBaseDeviceProperty>(
                            new[]
                            {
                                new SingleStringDeviceProperty(
                                    new CounterIntProperty("Aquarius:BuretteValveMoveCount"), "",
                                    AquariusConstants.GetBuretteValveMoveCounterPropertyAddress),
                                new SingleStringDeviceProperty(
                                    new CounterIntProperty("Aquarius:BuretteValveBlockedCount"), "",
                                    AquariusConstants.GetBuretteValveBlockedCounterPropertyAddress),
                                new SingleStringDeviceProperty(
                                    new CounterIntProperty("Aquarius:BurettePistonStrokeCount"),
                                    "",
                                    AquariusConstants.GetBurettePistonStrokeCounterPropertyAddress),
                                new SingleStringDeviceProperty(
                                    new CounterIntProperty("Aquarius:BurettePistonBlockedCount"),
                                    "",
                                    AquariusConstants.GetBurettePistonBlockedCounterPropertyAddress)
                            })
                    )
                };
            }
        }
    }

}
