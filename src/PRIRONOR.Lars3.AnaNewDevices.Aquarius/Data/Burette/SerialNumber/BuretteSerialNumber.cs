/*
 * Supplies the burette serial number for editing as one property list holding one string property,
 * which pairs the length-checked BuretteSerialNumberProperty with the burette serial number
 * address constant.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SerialNumber
{
    public class BuretteSerialNumber : IBuretteSerialNumber
    {
        /// <summary>
        /// Each read yields exactly one list containing one property, so indexing the first list
        /// and its first property always finds an entry.
        /// </summary>
        public List<IDevicePropertiesList> DeviceProperties
        {
            get
            {
                // The burette serial number property accepts 1 to 10 characters. A new list is
                // built on every read.
                return new List<IDevicePropertiesList>()
                {
                    new DevicePropertiesList(
                        new List<SingleStringBaseDeviceProperty>()
                        {
                            new SingleStringDeviceProperty(new BuretteSerialNumberProperty("Aquarius:SerialNumberGlass"),
                                "", AquariusConstants.GetBuretteSerialNumberPropertyAddress)
                        })
                };
            }
        }
    }
}
