using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Defined;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules
{
    /// <summary>
    /// The first step of the Aquarius workflows: the technician selects the modules (of the system
    /// overview: connected modules and the modules DSM lists in the titrator's system) the workflow
    /// runs on. On proceeding, the selection is stored as the defined modules of the titrator (the
    /// defined-module managers of the following steps read it), written to the service record and,
    /// as one table per module in the section <see cref="DefinedModulesSectionId"/>, to the
    /// customer report.
    /// </summary>
    public abstract class DefineModulesBaseActivity : BaseActivity, IReportActivity
    {
        /// <summary>
        /// The id of the customer report section holding the defined modules: one table per module,
        /// its id the module type, its title the model name and its column labels the serial number
        /// and software version.
        /// </summary>
        public const string DefinedModulesSectionId = "DefinedModules";

        private readonly ISystemBaseOverview _systemOverview;
        private readonly ICore _core;
        private readonly IRecordService _recordService;
        private readonly List<ICustomerReportItem> _customerReportItems = new List<ICustomerReportItem>();
        private ICustomerReportFileHandler _customerReportFileHandler;

        protected DefineModulesBaseActivity(ISystemBaseOverview systemOverview, ICore core, IRecordService recordService)
        {
            if (systemOverview == null) throw new ArgumentNullException(nameof(systemOverview));
            if (core == null) throw new ArgumentNullException(nameof(core));
            if (recordService == null) throw new ArgumentNullException(nameof(recordService));

            _systemOverview = systemOverview;
            _core = core;
            _recordService = recordService;
        }

        public override string Name => Properties.AquariusText.DefineModulesTitle;

        /// <summary>
        /// The modules offered, by type; null until initialized.
        /// </summary>
        public IAquariusDevices AquariusDevices => _systemOverview.AquariusDevices;

        /// <summary>
        /// A selected module is not part of the titrator's system in DSM.
        /// </summary>
        public bool ModuleNotInSystem => AquariusDevices != null && AquariusDevices.ModuleNotInSystem;

        /// <summary>
        /// A selected module has no DSM entry.
        /// </summary>
        public bool ModuleNotInDsm => AquariusDevices != null && AquariusDevices.ModuleNotInDsm;

        protected ICore Core => _core;

        /// <summary>
        /// The selected modules of the lists shown, with their type, in the order of the lists.
        /// </summary>
        protected IEnumerable<Tuple<ModuleType, IAquariusModule>> SelectedModules
        {
            get
            {
                if (AquariusDevices == null)
                {
                    return Enumerable.Empty<Tuple<ModuleType, IAquariusModule>>();
                }
                return AquariusDevices.Modules.Where(list => list.IsVisible)
                    .SelectMany(list => list.Items.Where(item => item.IsSelected).Select(item => Tuple.Create(list.ModuleType, item)))
                    .ToList();
            }
        }

        public void SetCustomerReportFileHandler(ICustomerReportFileHandler customerReportFileHandler)
        {
            _customerReportFileHandler = customerReportFileHandler;
        }

        /// <summary>
        /// Needs the connection; builds the system overview.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            await _systemOverview.Initialize(cancellationToken);
            if (AquariusDevices != null)
            {
                AquariusDevices.PropertyChanged += (sender, e) => RaisePropertyChanged(nameof(AquariusDevices));
            }
            RaisePropertyChanged(nameof(AquariusDevices));
            await base.OnInitializeAsync(cancellationToken);
        }

        /// <summary>
        /// Stores the selection as the defined modules, writes record and report entry and completes.
        /// </summary>
        public virtual void Proceed()
        {
            var selected = SelectedModules.ToList();
            var numbers = new Dictionary<ModuleType, int>();
            var definedModules = new List<IModuleData>();
            foreach (var module in selected)
            {
                int number;
                numbers[module.Item1] = number = (numbers.TryGetValue(module.Item1, out var n) ? n : 0) + 1;
                definedModules.Add(new ModuleData(module.Item2.ModelName, module.Item2.SerialNumber, module.Item1, number,
                    module.Item2.IsInDsm, module.Item2.SoftwareVersion ?? string.Empty));
            }
            DefinedModulesStore.Save(_core.Context?.DsmDevice?.SerialNumber ?? string.Empty, definedModules);

            _customerReportItems.Clear();
            var formattedResult = new FormattedResult();
            formattedResult.AppendTitle(new PRIRONOR.Lars3.Record.Title { Key = "Aquarius:DefineModulesTitle" });
            formattedResult.AppendTableHeader(new TableHeaderFixedEqualWidth { Keys = new[] { "Aquarius:Model", "Aquarius:SerialNumber", "Aquarius:SwVersion" } });
            AppendSelectedModules(formattedResult);
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(formattedResult);
            _recordService.FinishRecord();

            if (_customerReportFileHandler != null)
            {
                var section = new Section(DefinedModulesSectionId, "");
                foreach (var item in GetCustomerReportItems())
                {
                    var child = item;
                    section.addChild(ref child);
                }
                _customerReportFileHandler.AddDataToFile(section);
            }

            Result = ExecutorResult.Passed;
            RaiseCompleted();
        }

        /// <summary>
        /// One row per selected module in the service record, and one table per selected module for
        /// the customer report.
        /// </summary>
        protected virtual void AppendSelectedModules(FormattedResult formattedResult)
        {
            foreach (var module in SelectedModules)
            {
                formattedResult.AppendTableRow(new TableRowFixedEqualWidth { Values = new[] { module.Item2.ModelName, module.Item2.SerialNumber, module.Item2.SoftwareVersion ?? string.Empty } });
                _customerReportItems.Add(TableBuilder.createTable(module.Item1.ToString(), module.Item2.ModelName, module.Item2.SerialNumber, module.Item2.SoftwareVersion ?? string.Empty));
            }
        }

        /// <summary>
        /// The report items of the selection (see <see cref="AppendSelectedModules"/>).
        /// </summary>
        protected virtual List<ICustomerReportItem> GetCustomerReportItems()
        {
            return new List<ICustomerReportItem>(_customerReportItems);
        }
    }
}
