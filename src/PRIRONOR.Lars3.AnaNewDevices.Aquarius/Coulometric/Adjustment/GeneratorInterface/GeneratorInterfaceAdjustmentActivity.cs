/*
 * Declares the generator interface adjustment as a checklist activity. The class only supplies
 * three identifiers: a title text key, the module type and the test type. Everything else,
 * including running the checklist, is inherited from ChecklistTestBaseActivity. The constructor
 * hands every dependency to the base unchanged.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;
using Prism.Events;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Adjustment.GeneratorInterface
{
    public class GeneratorInterfaceAdjustmentActivity : ChecklistTestBaseActivity
    {
        /// <summary>
        /// A text key rather than display text; it is returned as a literal and handed to the base
        /// class as is.
        /// </summary>
        public override string ActivityNameTextId { get { return "Aquarius:GeneratorInterfaceTitle"; } }
        protected override ModuleType ModuleType { get { return ModuleType.GeneratorInterface; } }
        protected override AquariusTest TestType { get { return AquariusTest.GeneratorInterfaceAdjustment; } }

        /// <summary>
        /// The same moduleManager instance is passed for two consecutive base parameters, so both
        /// roles share one object.
        /// </summary>
        public GeneratorInterfaceAdjustmentActivity(IGeneratorInterfaceAdjustmentList testList, ICore core, IArmService armService, IDeviceCommunication deviceCommunication, IConnectedModuleManager moduleManager, IMethodExecutor methodExecutor, IFunctionalTestToolsDataList functionalTestToolDataList, IEventNotifier eventNotifier, IRecordService recordService)
            : base(testList, core, armService, deviceCommunication, moduleManager, moduleManager, methodExecutor, functionalTestToolDataList, eventNotifier, recordService)
        {
        }
    }
}
