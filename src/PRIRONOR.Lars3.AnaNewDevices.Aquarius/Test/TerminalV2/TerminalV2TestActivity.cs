/*
 * Terminal test activity that takes the terminal's identity from the module manager rather than
 * from the device. During GetInitializedTestList it asks for the names and serial numbers of
 * Terminal modules and keeps the first one found. CreateCustomerReportEntry then puts that stored
 * entry in place of the module data it receives. When no terminal is listed, the caller's data
 * stays in use.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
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
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.TerminalV2
{
    public class TerminalV2TestActivity : TerminalV2TestBaseActivity
    {
        private readonly IAquariusBaseModuleManager _moduleManager;
        /// <summary>
        /// Left unchanged when the lookup finds no terminal: null before any successful lookup,
        /// otherwise the terminal from an earlier call.
        /// </summary>
        private IModuleData _moduleData;

        public TerminalV2TestActivity(ITerminalV2TestList testList, ICore core, IArmService armService, IDeviceCommunication deviceCommunication, IConnectedModuleManager moduleManager, IMethodExecutor methodExecutor, IEventNotifier eventNotifier, IRecordService recordService)
            : base(testList, core, armService, deviceCommunication, moduleManager, methodExecutor, eventNotifier, recordService)
        {
            _moduleManager = moduleManager;
        }
        
        protected override async Task<List<IChecklistTest>> GetInitializedTestList(CancellationToken cancellationToken)
        {
            var terminalDatas = await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.Terminal, cancellationToken);

            // With several terminals, only the first in the returned order is reported; the others
            // are ignored.
            if (terminalDatas.Any())
            {
                _moduleData = terminalDatas.First();
            }

            return await base.GetInitializedTestList(cancellationToken);
        }

        protected override void CreateCustomerReportEntry(AquariusTest testType, string resultFileName, IModuleData moduleData, GenericRecord testSettings)
        {
            var module = moduleData;

            // The stored terminal wins over the argument, so the report names the looked-up module
            // even if the caller passes another.
            if (_moduleData != null)
            {
                module = _moduleData;
            }
            base.CreateCustomerReportEntry(testType, resultFileName, module, testSettings);
        }
    }
}
