/*
 * Describes the coulometer board's counters: a name text id and one group holding two integer
 * counters, total charge and total active time, each paired with a device property address from
 * AquariusConstants.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.HomeActivity.Data
{
    public class CoulometerBoardCounters : ICoulometerBoardCounters
    {
        public string NameTextId => "Aquarius:CountersCoulometricBoard";
        public List<IDevicePropertiesList> DeviceProperties
        {
            // Each get builds a fresh list, so callers never share a cached instance; an empty
            // string is passed as every property's second argument.
            get
            {
                return new List<IDevicePropertiesList>
                {
                    new DevicePropertiesList(new List<SingleStringBaseDeviceProperty>
                    {
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:CoulometerBoardTotalChargeInMC"), "", AquariusConstants.GetCoulometerBoardTotalChargePropertyAddress),
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:TotalActiveTimeInSeconds"), "", AquariusConstants.GetCoulometerBoardTotalActiveTimePropertyAddress),
                    })
                };
            }
        }
    }
}
