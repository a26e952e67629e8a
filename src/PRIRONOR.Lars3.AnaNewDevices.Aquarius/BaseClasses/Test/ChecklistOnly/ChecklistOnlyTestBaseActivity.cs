using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Checklist.MultipleChecklist;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.ChecklistOnly
{
    /// <summary>
    /// A test of the titrator that consists only of items the technician answers by hand (no test
    /// method runs on the device). The connected titrator is the module the checklist belongs to.
    /// </summary>
    public abstract class ChecklistOnlyTestBaseActivity : MultipleChecklistBaseActivity
    {
        private ICustomerReportFileHandler _customerReportFileHandler;

        /// <summary>
        /// Gets the core.
        /// </summary>
        protected ICore Core { get; }

        /// <summary>
        /// Gets the communication with the titrator.
        /// </summary>
        protected IDeviceCommunication DeviceCommunication { get; }

        /// <summary>
        /// Gets the titrator the checklist belongs to; set on initialization.
        /// </summary>
        protected IModuleData ModuleData { get; private set; }

        /// <summary>
        /// Gets the test the checklist stands for in the customer report.
        /// </summary>
        protected abstract AquariusTest TestType { get; }

        /// <summary>
        /// Gets the id of the checklist section.
        /// </summary>
        protected abstract string SectionId { get; }

        /// <summary>
        /// Gets the title of the checklist section.
        /// </summary>
        protected abstract string SectionTitle { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChecklistOnlyTestBaseActivity"/> class.
        /// </summary>
        protected ChecklistOnlyTestBaseActivity(IMultipleBaseChecklist checklistItems, ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService)
            : base(checklistItems, recordService)
        {
            if (core == null) throw new ArgumentNullException(nameof(core));
            if (deviceCommunication == null) throw new ArgumentNullException(nameof(deviceCommunication));
            Core = core;
            DeviceCommunication = deviceCommunication;
        }

        /// <summary>
        /// Requires the titrator to be connected and takes it as the module of the checklist.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (Core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            var info = await DeviceCommunication.GetInstrumentInfoAsync(cancellationToken);
            var dsmDevice = Core.Context.DsmDevice;
            // The terminal's software version is that of the module carrying the device's serial
            // number; without such a module the first module reported stands for the terminal.
            var terminalInfo = info?.ModuleInfos?.FirstOrDefault(m => m.SerialNumber == dsmDevice.SerialNumber)
                               ?? info?.ModuleInfos?.FirstOrDefault();
            ModuleData = new ModuleData(dsmDevice.ModelName, dsmDevice.SerialNumber, ModuleType.Terminal, 1, true, terminalInfo?.SoftwareVersion ?? string.Empty);
            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Keeps the customer report handler the report entry is written to.
        /// </summary>
        public override void SetCustomerReportFileHandler(ICustomerReportFileHandler customerReportFileHandler)
        {
            _customerReportFileHandler = customerReportFileHandler;
            base.SetCustomerReportFileHandler(customerReportFileHandler);
        }

        /// <summary>
        /// Writes one section for the titrator with the answers of every checklist section.
        /// </summary>
        protected override void AddReportBinEntry(ICustomerReportFileHandler customerReportFileHandler)
        {
            var handler = customerReportFileHandler ?? _customerReportFileHandler;
            if (handler == null || ModuleData == null)
            {
                return;
            }
            var section = new Section(TestType + " " + ModuleData.SerialNumber, "", Result.ToString());
            ICustomerReportItem name = new Text("ModuleName", ModuleData.Name);
            ICustomerReportItem serialNo = new Text("SerialNumber", ModuleData.SerialNumber);
            ICustomerReportItem softwareVersion = new Text("SoftwareVersion", ModuleData.SoftwareVersion);
            section.addChild(ref name);
            section.addChild(ref serialNo);
            section.addChild(ref softwareVersion);
            foreach (var checklist in ChecklistList.OfType<ISingleModuleChecklist>())
            {
                foreach (var table in AquariusTableHelper.GetTablesForReport(TestType, checklist))
                {
                    ICustomerReportItem item = table;
                    section.addChild(ref item);
                }
            }
            handler.AddDataToFile(section);
        }
    }
}
