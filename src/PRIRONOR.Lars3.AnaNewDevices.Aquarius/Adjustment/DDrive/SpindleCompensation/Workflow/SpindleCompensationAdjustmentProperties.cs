using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.SpindleCompensation.Workflow
{
    /// <summary>
    /// The spindle compensation of a dDrive adjustment value (AquariusConstants.GetDDriveSpindleCompensationAdjustmentPropertyAddress of the dDrive's number); a new list on
    /// every read.
    /// </summary>
    public class SpindleCompensationAdjustmentProperties : ISpindleCompensationAdjustmentProperties
    {
        public List<IDevicePropertiesList> DeviceProperties
        {
            get
            {
                return new List<IDevicePropertiesList>
                {
                    new DevicePropertiesList(new List<SingleStringBaseDeviceProperty>
                    {
                        new SingleStringDeviceProperty(new CounterDoubleProperty("Aquarius:SpindleCompensation_um"), string.Empty, AquariusConstants.GetDDriveSpindleCompensationAdjustmentPropertyAddress)
                    })
                };
            }
        }
    }
}
