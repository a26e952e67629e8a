/*
 * Lists the single property the volume activity edits: a burette volume enum property that starts
 * at None, wrapped with the address constant for the burette volume. SetVolumeActivity receives it
 * through ISetVolumeProperties, and its initialization renames the entry when exactly one is
 * found.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SetVolume
{
    public class SetVolumeProperties : ISetVolumeProperties
    {
        public List<IDevicePropertiesList> DeviceProperties
        {
            // Every read builds new objects, so no state is shared between reads.
            get
            {
                return new List<IDevicePropertiesList>()
                {
                    new DevicePropertiesList(
                        new List<SingleStringBaseDeviceProperty>(
                            new[]
                            {
                                new SingleEnumDeviceProperty(
                                    new BuretteVolumeDeviceProperty("Aquarius:BuretteVolume",
                                        BuretteVolume.None), "",
                                    AquariusConstants.GetBuretteVolumePropertyAddress)
                            })
                    )
                };
            }
        }
    }
}
