/*
 * Binds the shared module serial number activity to the burette by passing the burette serial
 * number property list and its services to the base class. Its only own members return the burette
 * module type and the text id of the activity title.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleSerialNumber;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SerialNumber
{
    public class SerialNumberActivity : ModuleSerialNumberBaseActivity
    {
        public override string ActivityNameTextId => "Aquarius:LoadSerialNumberGlassTitle";

        protected override ModuleType ModuleType => ModuleType.Burette;

        public SerialNumberActivity(IBuretteSerialNumber propertyList, IConnectedModuleManager moduleManager,
            ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService,
            IArmService armService) : base(propertyList, moduleManager, core,
            deviceCommunication,
            recordService, armService)
        {
        }
    }
}
