using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// Base of the settings report activities: the report read from the balance by the report
    /// creator, its mode (as found, as left or both) and step (<see cref="State"/>), suspending it
    /// between visits and exporting it through the file handler and the export filter. The
    /// derived reports decide the steps.
    /// </summary>
    public abstract class SettingsReportActivity : BaseActivity
    {
        protected static readonly ILogger Logger = new Logger();

        protected string _asFoundFileName;
        protected string _asLeftFileName;

        private BalanceSettingsReportState _state = BalanceSettingsReportState.Initializing;
        private ReportMode _mode;
        private SettingsReport _report;

        protected SettingsReportActivity(ICore core, IArmService armService, IRecordService recordService, IReportCreator reportCreator, IBalance balance, IDsmService dsmService)
        {
            if (core == null) throw new ArgumentNullException(nameof(core));
            if (armService == null) throw new ArgumentNullException(nameof(armService));
            if (recordService == null) throw new ArgumentNullException(nameof(recordService));
            if (reportCreator == null) throw new ArgumentNullException(nameof(reportCreator));

            Core = core;
            ArmService = armService;
            RecordService = recordService;
            ReportCreator = reportCreator;
            Balance = balance;
            DsmService = dsmService;
        }

        #region Services

        protected ICore Core { get; }

        protected IArmService ArmService { get; }

        protected IRecordService RecordService { get; }

        protected IReportCreator ReportCreator { get; }

        protected IBalance Balance { get; }

        protected IDsmService DsmService { get; }

        public SettingsReportFileHandler FileHandler { get; } = new SettingsReportFileHandler();

        public SettingsReportExportFilter ExportFilter { get; } = new SettingsReportExportFilter();

        #endregion Services

        #region Report description

        /// <summary>
        /// Translation key of the report's title.
        /// </summary>
        protected abstract string NameKey { get; }

        /// <summary>
        /// File name under which the report is suspended and exported.
        /// </summary>
        protected abstract string OutputFile { get; }

        /// <summary>
        /// Service document type under which the export is uploaded.
        /// </summary>
        protected abstract string DocumentTypeName { get; }

        /// <summary>
        /// Node of the rights document that grants the report.
        /// </summary>
        protected abstract string UserRightsNode { get; }

        /// <summary>
        /// The groups the report creator reads.
        /// </summary>
        protected virtual IEnumerable<string> GroupKeysToExport { get; set; }

        /// <summary>
        /// The report keeps as-found and as-left values side by side.
        /// </summary>
        protected bool UseAsFoundAsLeftFeature { get; set; } = true;

        /// <summary>
        /// The values come from exported files instead of the balance.
        /// </summary>
        protected bool UseFileImport { get; set; }

        public bool IsBalanceDaVinci { get; protected set; }

        #endregion Report description

        #region State

        public BalanceSettingsReportState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        public ReportMode Mode
        {
            get { return _mode; }
            set
            {
                if (_mode != value)
                {
                    _mode = value;
                    RaisePropertyChanged(nameof(Mode));
                }
            }
        }

        public SettingsReport Report
        {
            get { return _report; }
            set
            {
                _report = value;
                RaisePropertyChanged(nameof(Report));
            }
        }

        public string DeviceSerialNumber { get; protected set; }

        public virtual string AsFoundFileName
        {
            get { return _asFoundFileName; }
            set
            {
                _asFoundFileName = value;
                RaisePropertyChanged(nameof(AsFoundFileName));
            }
        }

        public virtual string AsLeftFileName
        {
            get { return _asLeftFileName; }
            set
            {
                _asLeftFileName = value;
                RaisePropertyChanged(nameof(AsLeftFileName));
            }
        }

        /// <summary>
        /// A report read but not yet saved or exported.
        /// </summary>
        public override bool HasUnsavedData
        {
            get
            {
                return Report != null &&
                       State != BalanceSettingsReportState.ReportSaved &&
                       State != BalanceSettingsReportState.ReadyToFinish &&
                       State != BalanceSettingsReportState.Finished;
            }
        }

        #endregion State

        #region Steps

        /// <summary>
        /// Takes the chosen <see cref="Mode"/> into effect.
        /// </summary>
        public virtual void SwitchReport()
        {
        }

        /// <summary>
        /// Reads or resumes the report when the activity opens.
        /// </summary>
        protected virtual async Task OnActivateReport()
        {
            Report = LoadSuspendedReport() ?? await CreateReport(ReportMode.AsFound);
        }

        /// <summary>
        /// Prepares the as-left values of a resumed report.
        /// </summary>
        protected virtual void AsLeftReport()
        {
        }

        public virtual SettingsReport LoadSuspendedReport()
        {
            return FileHandler.LoadSuspendedReport(Core.Context.DsmDevice, OutputFile);
        }

        /// <summary>
        /// Suspends the report so it can be resumed later.
        /// </summary>
        public virtual void SaveReport()
        {
            FileHandler.SuspendReport(Core.Context.DsmDevice, OutputFile, Report.Copy());
            State = BalanceSettingsReportState.ReportSaved;
            Mode = ReportMode.SaveDone;
        }

        /// <summary>
        /// Exports the report (filtered) and finishes it.
        /// </summary>
        public virtual Task ExportReport(bool compareAsFoundWithAsLeft = false)
        {
            var exportReport = Report.Copy();
            ExportFilter.Filter(exportReport, UseAsFoundAsLeftFeature);
            var reportV2 = new SettingsReportV2();
            reportV2.CreateReportV2FromSettingsReport(exportReport, DocumentTypeName, null, null, null, null, null);
            FileHandler.ExportReport(Core.Context.DsmDevice, reportV2, OutputFile);
            State = BalanceSettingsReportState.ReadyToFinish;
            return Task.FromResult(0);
        }

        /// <summary>
        /// Reads the report of the mode from the balance, or from the file chosen for the mode
        /// where the report creator reads files.
        /// </summary>
        protected Task<SettingsReport> CreateReport(ReportMode mode)
        {
            var fileReportCreator = ReportCreator as FileReportCreator;
            if (fileReportCreator != null)
            {
                fileReportCreator.FileName = mode == ReportMode.AsLeft || mode == ReportMode.AsLeftOnly ? _asLeftFileName : _asFoundFileName;
            }

            return CreateReport_Actual(mode);
        }

        protected virtual async Task<SettingsReport> CreateReport_Actual(ReportMode mode)
        {
            SettingsReport report = await ReportCreator.CreateAsync(CancellationTokenSource.Token, LocalizationManager.Translate(NameKey), GroupKeysToExport?.ToArray());
            if (UseAsFoundAsLeftFeature)
            {
                report.FixValuesForMode(mode, true);
            }

            return report;
        }

        /// <summary>
        /// The signature file of the technician signed in, from the rights document.
        /// </summary>
        protected async Task<string> GetSignatureFile()
        {
            UserInformation userInformation = await ArmService.GetUserInformationAsync();
            if (userInformation == null)
            {
                throw new DsmNoUserException();
            }

            string xml = await ArmService.GetRightsManagementDataAsync(userInformation.TechnicianID, ServiceTools.ParameterSettingsReport);
            var rightsManagementXml = new XmlDocument();
            rightsManagementXml.LoadXml(xml);
            XmlNode signatureNode = rightsManagementXml.SelectSingleNode("DRM/UserDetails/SignatureFile");
            if (signatureNode == null)
            {
                throw new DsmServiceProviderException();
            }

            return signatureNode.InnerText;
        }

        public void Finish()
        {
            State = BalanceSettingsReportState.Finished;
            RaiseCompleted();
        }

        #endregion Steps
    }
}
