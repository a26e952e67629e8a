/*
 * Narrows the shared module checklist activity to Aquarius modules. The constructor requires an
 * IAquariusBaseModuleManager as the module manager and hands every dependency unchanged to
 * ModuleChecklistBaseActivity. No behaviour is added here, so the checklist flow and the handling
 * of answers all come from the base class.
 */
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Checklist.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist
{
  public abstract class AquariusModuleChecklistBaseActivity : ModuleChecklistBaseActivity
  {
    /// <summary>
    /// Derived Aquarius checklist activities must go through this constructor. No argument is
    /// checked or stored here, so any null handling rests with the base constructor.
    /// </summary>
    public AquariusModuleChecklistBaseActivity(IMultipleBaseChecklist checklistItems,
                                                 ICore core,
                                                 IDeviceCommunication deviceCommunication,
                                                 IAquariusBaseModuleManager moduleManager,
                                                 IRecordService recordService,
                                                 IArmService armService)
        : base(checklistItems, core, deviceCommunication, moduleManager, recordService, armService)
    {
    }
  }
}
