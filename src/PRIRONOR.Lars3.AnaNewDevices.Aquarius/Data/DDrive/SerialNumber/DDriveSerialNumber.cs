/*
 * Lists the single property for the D-Drive serial number: a generic SerialNumberProperty, not the
 * burette's length-limited one, wrapped with the D-Drive serial number address constant. Each read
 * of DeviceProperties builds a new list, and the D-Drive SerialNumberActivity receives it through
 * IDDriveSerialNumber.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DDrive.SerialNumber
{
    public class DDriveSerialNumber : IDDriveSerialNumber
    {
        public List<IDevicePropertiesList> DeviceProperties
        {
            get
            {
                return new List<IDevicePropertiesList>()
                {
                    new DevicePropertiesList(
                        new List<SingleStringBaseDeviceProperty>()
                        {
                            new SingleStringDeviceProperty(new SerialNumberProperty("Aquarius:SerialNumber"),
                                "", AquariusConstants.GetDDriveSerialNumberPropertyAddress)
                        })
                };
            }
        }
    }
}
