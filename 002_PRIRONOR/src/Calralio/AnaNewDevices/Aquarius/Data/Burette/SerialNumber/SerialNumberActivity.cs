using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleSerialNumber;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Calralio.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Calralio.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Calralio.AnaNewDevices.CommonBaseClasses.Lang;
using PRIRONOR.Calralio.DSM.Arm.V1;
using PRIRONOR.Calralio.Record;

namespace PRIRONOR.Calralio.AnaNewDevices.Aquarius.Data.Burette.SerialNumber
{
    public class SerialNumberActivity : ModuleSerialNumberBaseActivity
    {
        /// <summary>
        /// Title key for this activity, naming the glass serial number.
        /// </summary>
        public override string ActivityNameTextId => "Aquarius:LoadSerialNumberGlassTitle";

        /// <summary>
        /// The burette serial number is read from the main module, as in the other burette
        /// activities.
        /// </summary>
        protected override ModuleType ModuleType => ModuleType.MainModule;

        public SerialNumberActivity(IBuretteSerialNumber propertyList, IConnectedModuleManager moduleManager,
            ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService,
            IArmService armService) : base(propertyList, moduleManager, core,
            deviceCommunication,
            recordService, armService)
        {
        }
    }
}
