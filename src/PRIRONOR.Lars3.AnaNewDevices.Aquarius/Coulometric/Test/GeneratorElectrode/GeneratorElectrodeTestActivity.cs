using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.GeneratorElectrode;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Test.GeneratorElectrode
{
    /// <summary>
    /// The generator electrode test (interface and functional test, see GeneratorElectrodeTestList)
    /// as a step of the maintenance and functional-test workflows of a coulometric titrator.
    /// </summary>
    public class GeneratorElectrodeTestActivity : GeneratorElectrodeTestBaseActivity
    {
        public GeneratorElectrodeTestActivity(IGeneratorElectrodeTestList testList, ICore core,
            IArmService armService, IDeviceCommunication deviceCommunication, IFunctionalTestDefinedModuleManager moduleManager,
            IConnectedModuleManager connectedModuleManager, IMethodExecutor methodExecutor, IFunctionalTestToolsDataList functionalTestToolDataList,
            IEventNotifier eventNotifier, IRecordService recordService)
            : base(testList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor, functionalTestToolDataList,
                eventNotifier, recordService)
        {
        }
    }
}
