/*
 * Single-module variant of the generator electrode test activity that adds no behaviour. It
 * requires the single-module test list interface and forwards it to
 * GeneratorElectrodeTestBaseActivity. The core, arm service, device communication, both module
 * managers, method executor, tool data, event notifier and record service go to the base as well.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.GeneratorElectrode;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Test.GeneratorElectrode.SingleModule
{
    public class GeneratorElectrodeTestSingleModuleActivity : GeneratorElectrodeTestBaseActivity
    {
        /// <summary>
        /// The first parameter's type is the only thing that sets this class apart from its base;
        /// the remaining arguments pass through in the order they are received.
        /// </summary>
        public GeneratorElectrodeTestSingleModuleActivity(IGeneratorElectrodeTestSingleModuleList testList, ICore core,
            IArmService armService, IDeviceCommunication deviceCommunication, IFunctionalTestDefinedModuleManager moduleManager,
            IConnectedModuleManager connectedModuleManager,
            IMethodExecutor methodExecutor, IFunctionalTestToolsDataList functionalTestToolDataList,
            IEventNotifier eventNotifier, IRecordService recordService)
            : base(testList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor, functionalTestToolDataList,
                eventNotifier, recordService)
        {
        }
    }
}
