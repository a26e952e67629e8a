/*
 * Describes the D-Sensor counter values as device properties for the shared counter handling. Each
 * counter pairs a typed value, named by its text key, with the device address that the Aquarius
 * constants supply for it, and these pairs are grouped into property lists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DSensor.SetCounters
{
    /// <summary>
    /// Object containing information about D-Sensor counters values
    /// </summary>
    public class DSensCounters : IDSensCounters
    {
        /// <inheritdoc/>
        public List<IDevicePropertiesList> DeviceProperties
        {
            // Because the lists are rebuilt, changes a caller makes to a returned list never show
            // up in later reads. A further counter would go into the inner list as another
            // SingleStringDeviceProperty.
            get
            {
                // Built fresh on every read. There is a single active-time counter, at sensor
                // index 1.
                return new List<IDevicePropertiesList>
                {
                    new DevicePropertiesList(
                        new List<SingleStringBaseDeviceProperty>
                        {
                            new SingleStringDeviceProperty(
                                new CounterDoubleProperty("Aquarius:DSensActiveTime"),
                                AquariusConstants.GetDSensorActiveTimePropertyAddress(1)),
                        })
                };
            }
        }
    }
}
