using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.SerialNumber;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.SerialNumber
{
    /// <summary>
    /// Edits the serial number of the NineFocus instrument, the main device of its system; the
    /// number lives at NineFocusConstants.SerialNumberPropertyAddress.
    /// </summary>
    public class SerialNumberActivity : SerialNumberBaseActivity
    {
        public SerialNumberActivity(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService)
            : base(core, deviceCommunication, recordService, armService)
        {
        }

        protected override string PropertyAddress => NineFocusConstants.SerialNumberPropertyAddress;

        protected override bool IsMainDevice => true;
    }
}
