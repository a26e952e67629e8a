/*
 * Abstract activity base for loading a module serial number. It adds nothing to
 * ModifyModuleDataBaseActivity except the fixed resource key "Aquarius:LoadSerialNumberTitle"
 * returned as ActivityNameTextId, and it forwards all six constructor dependencies unchanged to
 * the base constructor.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyModuleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModuleSerialNumber
{
    public abstract class ModuleSerialNumberBaseActivity : ModifyModuleDataBaseActivity
    {
        public override string ActivityNameTextId => "Aquarius:LoadSerialNumberTitle";

        public ModuleSerialNumberBaseActivity(IDeviceProperties propertyList, IConnectedModuleManager moduleManager, ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService)
            : base(propertyList, moduleManager, core, deviceCommunication, recordService, armService)
        {
        }
    }
}
