/*
 * Terminal test activity for a single connected terminal. Before the base builds the test list it
 * reads the terminal's serial number straight from the device and keeps it as module data with an
 * empty name. When a customer report entry is made, that stored data replaces whatever module data
 * the caller passes. The read therefore has to happen in GetInitializedTestList before any report
 * entry, or the caller's data is used.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.TerminalV2;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.TerminalV2.SingleModule
{
    public class TerminalV2TestActivity : TerminalV2TestBaseActivity
    {
        private readonly IDeviceCommunication _deviceCommunication;
        /// <summary>
        /// Null until GetInitializedTestList has run; replaced on each later call.
        /// </summary>
        private IModuleData _moduleData;

        public TerminalV2TestActivity(ITerminalV2TestList testList, ICore core, IArmService armService, IDeviceCommunication deviceCommunication, IConnectedModuleManager moduleManager, IMethodExecutor methodExecutor, IEventNotifier eventNotifier, IRecordService recordService)
            : base(testList, core, armService, deviceCommunication, moduleManager, methodExecutor, eventNotifier, recordService)
        {
            _deviceCommunication = deviceCommunication;
        }

        protected override async Task<List<IChecklistTest>> GetInitializedTestList(CancellationToken cancellationToken)
        {
            // Awaited before the base call, so _moduleData is set by the time any test from the
            // list can report; a cancelled or failing read ends initialisation here without
            // calling the base.
            var serialNumber = await _deviceCommunication.GetProperty(cancellationToken, AquariusConstants.TerminalSnrPropertyAddress);

            _moduleData = new ModuleData("", (string)serialNumber, ModuleType.Terminal);
            
            return await base.GetInitializedTestList(cancellationToken);
        }
        
        protected override void CreateCustomerReportEntry(AquariusTest testType, string resultFileName, IModuleData moduleData, GenericRecord testSettings)
        {
            var module = moduleData;
            
            if (_moduleData != null)
            {
                module = _moduleData;
            }

            base.CreateCustomerReportEntry(testType, resultFileName, module, testSettings);
        }
    }
}
