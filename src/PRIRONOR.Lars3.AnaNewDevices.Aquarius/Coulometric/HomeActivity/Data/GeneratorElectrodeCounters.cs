/*
 * Has the same shape as the coulometer board counters, but for the generator electrode: one
 * property group with its total charge and active time counters, each tied to its own electrode
 * address constant.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.HomeActivity.Data
{
    public class GeneratorElectrodeCounters : IGeneratorElectrodeCounters
    {
        public string NameTextId => "Aquarius:CountersGeneratorElectrode";
        public List<IDevicePropertiesList> DeviceProperties
        {
            // The getter allocates a new list and new property objects on every read, so values
            // loaded into one returned instance do not appear through the next read.
            get
            {
                return new List<IDevicePropertiesList>
                {
                    new DevicePropertiesList(new List<SingleStringBaseDeviceProperty>
                    {
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:ElectrodeTotalChargeInMC"), "", AquariusConstants.GetGeneratorElectrodeTotalChargePropertyAddress),
                        new SingleStringDeviceProperty(new CounterIntProperty("Aquarius:ElectrodeActiveTimeInSeconds"), "", AquariusConstants.GetGeneratorElectrodeTotalActiveTimePropertyAddress),
                    })
                };
            }
        }
    }
}
