/*
 * Binds the shared serial number activity to the D-Drive by passing its serial number list and
 * services to the base and returning the D-Drive module type. Unlike the burette version, it does
 * not override the activity title text id.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleSerialNumber;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DDrive.SerialNumber
{
    public class SerialNumberActivity : ModuleSerialNumberBaseActivity
    {
        protected override ModuleType ModuleType => ModuleType.DDrive;

        public SerialNumberActivity(IDDriveSerialNumber propertyList, IConnectedModuleManager moduleManager,
            ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService,
            IArmService armService) : base(propertyList, moduleManager, core,
            deviceCommunication,
            recordService, armService)
        {
        }
    }
}
