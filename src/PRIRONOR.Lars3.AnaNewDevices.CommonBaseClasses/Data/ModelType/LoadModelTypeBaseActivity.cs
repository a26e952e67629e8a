using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModelType
{
    /// <summary>
    /// Base of the steps that load the model type into a device. The derived class reads the model
    /// type of the device and offers the allowed models as an enum property
    /// (<see cref="SingleEnumProperty"/>); finishing writes the chosen model type to the device.
    /// </summary>
    public abstract class LoadModelTypeBaseActivity : ModifyDataActivity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoadModelTypeBaseActivity"/> class.
        /// </summary>
        /// <param name="core">The core.</param>
        /// <param name="deviceCommunication">The communication with the device.</param>
        /// <param name="recordService">The record service.</param>
        protected LoadModelTypeBaseActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
            : base(core, deviceCommunication, recordService)
        {
        }
    }
}
