/*
 * Runs the generator electrode checklist test and attributes report entries for the interface test
 * to the EVA. Before the base class builds its test list, the activity asks the defined-module
 * manager for EVA names and serial numbers and keeps the first result. Later, when a customer
 * report entry is created for the interface test, that EVA data replaces the module data passed
 * in. GetInitializedTestList must therefore run before CreateCustomerReportEntry for the swap to
 * happen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.GeneratorElectrode
{
    public abstract class GeneratorElectrodeTestBaseActivity : ChecklistTestBaseActivity
    {
        private readonly IAquariusBaseModuleManager _moduleManager;
        /// <summary>
        /// Stays null when no EVA record is found; report entries then keep the module data they
        /// were given.
        /// </summary>
        private IModuleData _evaModuleData;

        public override string ActivityNameTextId => "Aquarius:GeneratorElectrodeTitle";

        protected override ModuleType ModuleType => ModuleType.GeneratorElectrode;
        protected override AquariusTest TestType => AquariusTest.GeneratorElectrodeFunctionalTest;

        /// <summary>
        /// The module manager must be the functional-test defined-module manager. It is stored for
        /// the EVA lookup as well as passed to the base, and no manual checklist is passed.
        /// </summary>
        public GeneratorElectrodeTestBaseActivity(ITestList testList, ICore core, IArmService armService, IDeviceCommunication deviceCommunication, 
            IFunctionalTestDefinedModuleManager moduleManager, IConnectedModuleManager connectedModuleManager, IMethodExecutor methodExecutor, IFunctionalTestToolsDataList functionalTestToolDataList, 
            IEventNotifier eventNotifier, IRecordService recordService)
            : base(testList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor, functionalTestToolDataList, eventNotifier, recordService, null)
        {
            _moduleManager = moduleManager;
        }

        protected override async Task<List<IChecklistTest>> GetInitializedTestList(CancellationToken cancellationToken)
        {
            // Retrieve the SerialNumber of the EVA
            var evaRecords = await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.Eva, cancellationToken);
            // With several EVA records only the first is used. With none, the field keeps whatever
            // value it already had.
            if (evaRecords.Any())
            {
                _evaModuleData = evaRecords.First();
            }
            return await base.GetInitializedTestList(cancellationToken);
        }

        protected override void CreateCustomerReportEntry(AquariusTest testType, string resultFileName, IModuleData moduleData, GenericRecord testSettings)
        {
            var entryModuleData = moduleData;
            // Only the interface test is redirected; every other test type keeps its own module
            // data.
            if (testType == AquariusTest.GeneratorElectrodeInterface && _evaModuleData != null)
            {
                entryModuleData = _evaModuleData;
            }
            base.CreateCustomerReportEntry(testType, resultFileName, entryModuleData, testSettings);
        }
    }
}
