using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.PistonForce.Workflow
{
    /// <summary>
    /// The piston force of a dDrive adjustment value (AquariusConstants.GetDDrivePistonForceAdjustmentPropertyAddress of the dDrive's number); a new list on
    /// every read.
    /// </summary>
    public class PistonForceAdjustmentProperties : IPistonForceAdjustmentProperties
    {
        public List<IDevicePropertiesList> DeviceProperties
        {
            get
            {
                return new List<IDevicePropertiesList>
                {
                    new DevicePropertiesList(new List<SingleStringBaseDeviceProperty>
                    {
                        new SingleStringDeviceProperty(new CounterDoubleProperty("Aquarius:PistonForce"), string.Empty, AquariusConstants.GetDDrivePistonForceAdjustmentPropertyAddress)
                    })
                };
            }
        }
    }
}
