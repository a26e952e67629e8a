/*
 * Runs a balance parameter-settings report session. Activation checks the connection, DSM
 * registration and user rights, switches the balance on, reads the software version, and then
 * resumes a suspended report or starts a new one. The report exists in two forms, the V1 Report
 * and the V2 ReportV2. SaveReport suspends both to files and LoadSuspendedReport reads them back.
 * ExportReport builds a V2 export from a filtered copy of Report, uploads it and writes a record.
 * Mode, CurrentReportMode and State are shared across these methods, and SwitchReport moves
 * CurrentReportMode toward Mode.
 */
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    public class WeighingSettingsReportBaseActivity : SettingsReportActivity
    {
        /// <summary>
        /// The V2 form of the report. It is null until LoadSuspendedReport finds a V2 file or
        /// SaveReport or CreateExportReportV2 builds one, and it stays set afterwards.
        /// </summary>
        private SettingsReportV2 _reportV2;
        private CertificateReferenceGroup _certificateReferenceGroup;
        private string _remarks;
        protected override string NameKey { get; } = "Balance:ParameterSettingsReport";

        /// <summary>
        /// OutputFile and OutputFileV2 are the file names passed to FileHandler for suspending,
        /// removing and exporting. The V2 file is also the one uploaded by ExportReport.
        /// </summary>
        protected override string OutputFile { get; } = "ParameterSettingsReportV1.xml";

        protected string DocumentTypeNameV1 { get; } = "ParameterSettingsReport";

        /// <summary>
        /// Used to look up the service document type during export and passed into each new V2
        /// report.
        /// </summary>
        protected override string DocumentTypeName { get; } = "ParameterSettings";

        protected string OutputFileV2 { get; } = "ParameterSettingsReportV2.xml";

        /// <summary>
        /// Filled in OnActivateAsync before any report is built. Each tuple becomes one
        /// SettingsItem in CreateInstrumentConfigurationGroup, with Item1 as Key, Item2 as Label
        /// and Item3 as Value.
        /// </summary>
        protected Tuple<string, string, string>[] softwareVersionList;
        /// <summary>
        /// Replaces the base class's list with these five group keys.
        /// </summary>
        protected override IEnumerable<string> GroupKeysToExport { get; set; } = new List<string>() { "BalanceConfigurationExportHeader", "BalanceInfoHeader", "ToleranceProfile", "ToleranceProfileMinWeigh", "ToleranceProfileCalibration" };

        public override string Name
        {
            get { return Text.ParameterSettingsReportTitle; }
        }

        /// <summary>
        /// Both mode fields start at ModeNone, so SwitchReport has no effect until Mode is changed.
        /// BalanceState stays null with this constructor.
        /// </summary>
        public WeighingSettingsReportBaseActivity(ICore core, IArmService armService, IRecordService recordService, IReportCreator reportCreator, IBalance balance, IDsmService dsmService)
            : base(core, armService, recordService, reportCreator, balance, dsmService)
        {
            BalanceState = null;
            Mode = ReportMode.ModeNone;
            CurrentReportMode = ReportMode.ModeNone;
        }

        /// <summary>
        /// Same as the other constructor, except that it stores the given BalanceState.
        /// </summary>
        public WeighingSettingsReportBaseActivity(ICore core, IArmService armService, IRecordService recordService, IReportCreator reportCreator, IBalance balance, BalanceState balanceState, IDsmService dsmService)
            : base(core, armService, recordService, reportCreator, balance, dsmService)
        {
            BalanceState = balanceState;
            Mode = ReportMode.ModeNone;
            CurrentReportMode = ReportMode.ModeNone;
        }

        public BalanceState BalanceState { get; protected set; }

        protected override string UserRightsNode
        {
            // An XPath evaluated against the rights XML in OnActivateAsync and in ExportReport.
            get { return "DRM/ApplicationSettings/Application/View1/ServiceDocument111"; }
        }

        public SettingsReportV2 ReportV2
        {
            get { return _reportV2; }
            set
            {
                _reportV2 = value;
                RaisePropertyChanged("ReportV2");
            }
        }

        public CertificateReferenceGroup CertificateReferenceData
        {
            get { return _certificateReferenceGroup; }
            protected set
            {
                _certificateReferenceGroup = value;
                RaisePropertyChanged("CertificateReferenceData");
            }
        }

        /// <summary>
        /// The setter throws on null and on more than 300 characters, so 300 is accepted and 301
        /// throws ArgumentException. The empty string is accepted. The getter returns null until
        /// the first assignment.
        /// </summary>
        public string Remarks
        {
            get { return _remarks; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(Text.ArgumentExceptionInputNotValid);
                }
                if (value.Length > 300)
                {
                    throw new ArgumentException(string.Format(Text.ArgumentExceptionMaxCharacters, 300));
                }
                _remarks = value;
                RaisePropertyChanged("Remarks");
            }
        }

        /// <summary>
        /// When CurrentReportMode already equals Mode, nothing happens. For example, with Mode
        /// AsLeft and CurrentReportMode AsFound, the call sets CurrentReportMode to AsLeft and
        /// State to EditAsLeft. ModeResume updates only CurrentReportMode and leaves State
        /// unchanged. Any other Mode changes nothing, so a later call checks again.
        /// </summary>
        public override void SwitchReport()
        {
            if (CurrentReportMode == Mode)
            {
                return;
            }

            switch (Mode)
            {
                case ReportMode.AsFound:
                    CurrentReportMode = ReportMode.AsFound;
                    State = BalanceSettingsReportState.EditAsFound;
                    break;
                case ReportMode.AsFoundAndAsLeft:
                    CurrentReportMode = Mode;
                    State = BalanceSettingsReportState.EditFinalAsLeft;
                    break;
                case ReportMode.AsLeft:
                    CurrentReportMode = ReportMode.AsLeft;
                    State = BalanceSettingsReportState.EditAsLeft;
                    break;
                case ReportMode.ModeResume:
                    CurrentReportMode = Mode;
                    break;
            }
        }

        /// <summary>
        /// The checks run in a fixed order: connection, DSM, rights, switch-on, then the software
        /// version, and only then OnActivateReport. The DSM and rights checks end activation early
        /// by setting State instead of throwing.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Error R0102 - Activity started with no device connected
            if (Core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            // Check if device serial number is in DSM
            string deviceSerialNumber = await Balance.GetSerialNumberAsync(cancellationToken);
            DeviceSerialNumber = deviceSerialNumber;

            IDsmDevice[] dsmDevice = null;
            
            string errorMessage;

            // Any exception from the DSM lookup is kept only as its message and leads to
            // DeviceNotInDsm below.
            try
            {
                dsmDevice = await DsmService.GetDsmDevices(deviceSerialNumber);
                errorMessage = "";
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }

            // Only an empty array or a caught exception stops activation here. A null result
            // without an exception lets it continue.
            if ((dsmDevice != null && dsmDevice.Length == 0) || !string.IsNullOrEmpty(errorMessage))
            {
                State = BalanceSettingsReportState.DeviceNotInDsm;
                return;
            }

            // Error R0103 - User has no service rights
            string rights = await ArmService.GetRightsManagementDataAsync(Core.Session.User.TechnicianId, ServiceTools.ParameterSettingsReport);
            // LoadXml throws on a malformed rights string, and that exception leaves this method.
            XmlDocument rightsDoc = new XmlDocument();
            rightsDoc.LoadXml(rights);
            XmlNode rightsNode = rightsDoc.SelectSingleNode(UserRightsNode);

            // Only a missing node or inner text of exactly "False" sets UserHasNoRights. Any other
            // text, including "false", continues.
            if ((rightsNode == null) || (rightsNode.InnerText == "False"))
            {
                State = BalanceSettingsReportState.UserHasNoRights;
                return;
            }

            // Switch on balance
            try
            {
                await Balance.SwitchBalanceOnAsync(cancellationToken);
            }
            catch (Connector.ConnectorException)
            {
                // A connector failure is rethrown as ConnectionRequiredException when the core
                // still reports Connected or the balance is not DaVinci. Otherwise activation goes
                // on.
                if (Core.CoreState == CoreState.Connected || !IsBalanceDaVinci)
                {
                    throw new ConnectionRequiredException();
                }
            }
            catch (Exception)
            {
                // Should not stop further doing.
            }

            // This must run before OnActivateReport, because report creation builds the instrument
            // configuration group from this list.
            softwareVersionList = await GetSoftwareVersion(CancellationTokenSource.Token);

            try
            {
                // Failures in building the report are logged and then rethrown to the caller.
                await OnActivateReport();
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw;
            }
        }
        /// <summary>
        /// Chooses one of four starts, based on whether a suspended V1 report exists and whether
        /// file import is in use. Import with a suspended report waits for an As Left file, ending
        /// with Mode ModeResume. Import without one waits for an As Found file. Without import, a
        /// suspended report is resumed in EditFinalAsLeft, and with no suspended report a new As
        /// Found report is created in EditModeNew.
        /// </summary>
        protected override async Task OnActivateReport()
        {
            // Report must be assigned before the resume branch.
            // CreateReportWithInstrumentConfiguration(AsLeft) reads Report.Groups.
            Report = LoadSuspendedReport();

            if (UseFileImport)
            {
                if (Report != null)
                {
                    // File import mode: Resume when As Left data is available
                    Mode = ReportMode.AsFoundAndAsLeft;
                    State = BalanceSettingsReportState.AwaitingAsLeftFile;
                    // The certificate reference comes from the saved V2 report when there is one.
                    // Otherwise it starts as a fresh group with one empty item.
                    CertificateReferenceData = ReportV2?.CopyCertificateReferenceSection() ?? CreateCertificateReferenceGroup();
                    Mode = ReportMode.ModeResume;
                }
                else
                {
                    // File import mode: Awaiting As Found file
                    Mode = ReportMode.ModeNone;
                    State = BalanceSettingsReportState.AwaitingAsFoundFile;
                }
            }
            else
            {
                if (Report != null)
                {
                    // Resume an unfinished report (data from before are saved)
                    CertificateReferenceData = ReportV2?.CopyCertificateReferenceSection() ?? CreateCertificateReferenceGroup();
                    // The As Left report built now, which carries the current software version, is
                    // merged into the resumed Report. AsLeftReport then copies its values into the
                    // As Left mode.
                    Report.Merge(await CreateReportWithInstrumentConfiguration(ReportMode.AsLeft));
                    AsLeftReport();
                    State = BalanceSettingsReportState.EditFinalAsLeft;
                    Mode = ReportMode.AsFoundAndAsLeft;
                }
                else
                {
                    // Create a new report
                    Report = await CreateReportWithInstrumentConfiguration(ReportMode.AsFound);
                    CertificateReferenceData = CreateCertificateReferenceGroup();
                    State = BalanceSettingsReportState.EditModeNew;
                    Mode = ReportMode.ModeNew;
                }
            }
        }

        /// <summary>
        /// Raises change notifications again for the two groups when they are set. The instrument
        /// configuration group is sometimes assigned through its field, which raises no
        /// notification. The method finishes synchronously.
        /// </summary>
        protected override Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            if (CertificateReferenceData != null)
            {
                RaisePropertyChanged("CertificateReferenceData");
            }
            if (InstrumentConfigurationGroup != null)
            {
                RaisePropertyChanged("InstrumentConfigurationGroup");
            }
            return Task.FromResult(0);
        }
        /// <summary>
        /// For AsFound, it creates the report and builds the instrument configuration group fixed
        /// for As Found. For AsLeft, Report must already be set. It places the instrument
        /// configuration group into Report, then returns a new report that carries a fresh group
        /// fixed for As Left. Any other mode returns null.
        /// </summary>
        public async Task<SettingsReport> CreateReportWithInstrumentConfiguration(ReportMode mode)
        {
            switch (mode)
            {
                case ReportMode.AsFound:
                    var report = await CreateReport(ReportMode.AsFound);
                    InitializeInstrumentConfiguration(CancellationTokenSource.Token, ReportMode.AsFound, softwareVersionList);
                    return report;
                case ReportMode.AsLeft:
                    // This assigns the field directly, so no change notification is raised here.
                    _instrumentConfigurationGroup = ReportV2?.CopyInstrumentConfigurationSection() ?? CreateInstrumentConfigurationGroup(softwareVersionList);
                    SettingsGroup g = Report.Groups.Find(K => K.Key == _instrumentConfigurationGroup.Key);
                    if (g == null)
                    {
                        // The same group object is added to Report. Later changes made through
                        // InstrumentConfigurationGroup therefore also appear in Report.
                        Report.Groups.Add(_instrumentConfigurationGroup);
                    }
                    else
                    {
                        // When Report already has a group with this key, the new values are merged
                        // into that existing group instead of adding a second one.
                        SettingsReport.MergeGroup(g, InstrumentConfigurationGroup);
                    }
                    var asLeftReport = await CreateReport(mode);
                    SettingsGroup asLeftGroup = CreateInstrumentConfigurationGroup(softwareVersionList);
                    SettingsReport.FixGroupValuesForMode(asLeftGroup, ReportMode.AsLeft, false);
                    asLeftReport.Groups.Add(asLeftGroup);
                    return asLeftReport;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Creates an editable group that starts with exactly one empty item, keyed
        /// CertificateReferenceItem0.
        /// </summary>
        protected CertificateReferenceGroup CreateCertificateReferenceGroup()
        {
            return new CertificateReferenceGroup()
            {
                Key = "CertificateReference",
                Label = Text.Certificatereference,
                Items = new ObservableCollection<CertificateReferenceItem>
                {
                    new CertificateReferenceItem { Key = "CertificateReferenceItem0" }
                },
                IsEditable = true
            };
        }

        /// <summary>
        /// Report must be non-null. The two ReportV2 steps are skipped when no V2 report was loaded
        /// or built.
        /// </summary>
        protected override void AsLeftReport()
        {
            // Copy report data of mode AsLeft to base data, keep data for them not to be mixed.
            Report.CopyValuesToMode(ReportMode.AsLeft, new[]
            {
                "BalanceInfoHeader",
                "InstrumentSettings",
                "InstrumentConfiguration"
            });

            // Copy report data of AsLeft -> AsFound to base data if value is empty
            ReportV2?.CopySettingsReportV1_ParameterSettingsGroups(InstrumentConfigurationGroup, true);
            ReportV2?.CopyAsFoundToAsLeftExcept(new[]
            {
                "InstrumentConfiguration"
            });
        }

        /// <summary>
        /// Reads both suspended files for the current DSM device. ReportV2 is replaced even when no
        /// V2 file exists, which drops any earlier V2 report. Remarks becomes the empty string in
        /// that case.
        /// </summary>
        public override SettingsReport LoadSuspendedReport()
        {
            SettingsReport settingsReport = FileHandler.LoadSuspendedReport(Core.Context.DsmDevice, OutputFile);
            ReportV2 = FileHandler.LoadSuspendedReportV2(Core.Context.DsmDevice, OutputFileV2);
            Remarks = ReportV2 != null ? ReportV2.GetRemarks() : string.Empty;
            return settingsReport;
        }

        /// <summary>
        /// Because this is async void, callers cannot await it, and exceptions raised after the
        /// first await go to the synchronization context instead of the caller. The V1 file is
        /// written before any await. The V2 report is rebuilt from the V1 copy on every save, and
        /// State and Mode change only after both files are written.
        /// </summary>
        public override async void SaveReport()
        {
            SettingsReport saveReportV1 = Report.Copy();
            FileHandler.SuspendReport(Core.Context.DsmDevice, OutputFile, saveReportV1);

            // Save V2 report
            SettingsReport saveReport = saveReportV1;
            Device deviceInfo = await ArmService.GetDeviceByIdAsync(Core.Context.DsmDevice.Id);
            var signatureFile = await GetSignatureFile();

            ReportV2 = CreateReportV2FromSettingsReport(saveReport, deviceInfo, signatureFile);
            var saveReportV2 = ReportV2.CopyV2();

            FileHandler.SuspendReport(Core.Context.DsmDevice, OutputFileV2, saveReportV2);

            State = BalanceSettingsReportState.ReportSaved;
            Mode = ReportMode.SaveDone;
        }

        /// <summary>
        /// Rights are checked again at export time. Each export step runs in order: filter a copy
        /// of Report, remove the old temporary V1 file, build and write the V2 export, look up the
        /// document type, upload, record. If the document type is missing, State becomes
        /// ExportFailed without an exception and no record is written. A failed upload throws, and
        /// the catch below sets ExportFailed and rethrows.
        /// </summary>
        public override async Task ExportReport(bool compareAsFoundWithAsLeft = false)
        {
            // Error R0103 - User has no service rights
            string rights = await ArmService.GetRightsManagementDataAsync(Core.Session.User.TechnicianId, ServiceTools.ParameterSettingsReport);
            XmlDocument rightsDoc = new XmlDocument();
            rightsDoc.LoadXml(rights);
            XmlNode rightsNode = rightsDoc.SelectSingleNode(UserRightsNode);

            if ((rightsNode == null) || (rightsNode.InnerText == "False"))
            {
                State = BalanceSettingsReportState.UserHasNoRights;
            }
            else
            {
                try
                {
                    State = BalanceSettingsReportState.ExportingReport;

                    // Export files (XML V1 & V2)
                    var exportReport = Report.Copy();
                    // Filtering works on a copy, so Report itself stays unfiltered for later saves
                    // and edits.
                    ExportFilter.Filter(exportReport, UseAsFoundAsLeftFeature);

                    // Delete existing old tmp file
                    FileHandler.RemoveTempFile(Core.Context.DsmDevice, OutputFile);

                    SettingsReportV2 exportReportV2 = await CreateExportReportV2(exportReport, compareAsFoundWithAsLeft);
                    FileHandler.ExportReport(Core.Context.DsmDevice, exportReportV2, OutputFileV2);

                    ServiceDocumentType serviceDocumentType = await ArmService.GetServiceDocumentTypeAsync(DocumentTypeName);

                    if (serviceDocumentType == null)
                    {
                        State = BalanceSettingsReportState.ExportFailed;
                    }
                    else
                    {
                        string deviceSerialNumber = Core.Context.DsmDevice.SerialNumber;
                        string deviceDsmCustomerId = Core.Context.DsmDevice.DsmCustomer.Id;
                        string deviceModelName = Core.Context.DsmDevice.ModelName;
                        // The uploaded path is OutputPath combined with OutputFileV2, the same
                        // name just passed to FileHandler.ExportReport.
                        bool upload = await ArmService.AddServiceFileAsync(deviceSerialNumber, deviceDsmCustomerId, serviceDocumentType, Path.Combine(FileHandler.OutputPath, OutputFileV2), ServiceTools.WeighingSettingsReport, deviceModelName);

                        // The record is written before the upload result is checked, so a failed
                        // upload is still recorded, with Load set to "No".
                        CreateRecord(exportReportV2, upload);
                        if (!upload)
                        {
                            throw new Exception("Adding service file failed.");
                        }
                        State = BalanceSettingsReportState.ReadyToFinish;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error("Report creation failed", e);
                    State = BalanceSettingsReportState.ExportFailed;
                    throw;
                }
            }
        }

        /// <summary>
        /// When ReportV2 is null, it builds a new one from the filtered export report and the
        /// current certificate data and remarks. When it exists, it updates ReportV2 in place from
        /// the export report. Either way ReportV2 stays set afterwards, and the value returned is a
        /// copy of it.
        /// </summary>
        protected virtual async Task<SettingsReportV2> CreateExportReportV2(SettingsReport exportReport, bool compareAsFoundWithAsLeft)
        {
            // Used to resume an unfinished report because we don't save data in V2 files for unfinished report
            if (ReportV2 == null)
            {
                SettingsReport saveReport = exportReport;
                Device deviceInfo = await ArmService.GetDeviceByIdAsync(Core.Context.DsmDevice.Id);
                var signatureFile = await GetSignatureFile();
                ReportV2 = CreateReportV2FromSettingsReport(saveReport, deviceInfo, signatureFile);
            }
            else
            {
                ReportV2.CopyCertificateReference(_certificateReferenceGroup);
                ReportV2.CopySettingsReportV1_ParameterSettings(exportReport, compareAsFoundWithAsLeft);
                ReportV2.AddRemarksSection(Remarks);
                ReportV2.UpdateProcedureSection(Mode);
            }

            var expReportV2 = ReportV2.CopyV2();

            // A hook for subclasses, which may trim or replace the export copy through the ref
            // parameter. The base implementation does nothing.
            RemoveItemsFromExportReportV2(ref expReportV2);

            return expReportV2;
        }

        protected virtual void RemoveItemsFromExportReportV2(ref SettingsReportV2 expReportV2)
        {
        }

        /// <summary>
        /// Creates a new V2 report filled from the given V1 report together with the current
        /// certificate reference, instrument configuration group and Remarks.
        /// </summary>
        protected virtual SettingsReportV2 CreateReportV2FromSettingsReport(SettingsReport saveReport, Device deviceInformation, string signature)
        {
            var reportV2 = new SettingsReportV2();
            reportV2.CreateReportV2FromSettingsReport(saveReport, DocumentTypeName, CertificateReferenceData, InstrumentConfigurationGroup, signature, deviceInformation, Remarks);
            return reportV2;
        }

        /// <summary>
        /// In EditAsFound the result is the same as the base check. In the two As Left edit states,
        /// any non-empty certificate reference item or non-empty Remarks also counts as unsaved.
        /// For example, typing one remark character makes the result true.
        /// </summary>
        public override bool HasUnsavedData
        {
            get
            {
                switch (State)
                {
                    case BalanceSettingsReportState.EditAsFound:
                        if (base.HasUnsavedData)
                        {
                            return true;
                        }
                        return false;
                    case BalanceSettingsReportState.EditAsLeft:
                    case BalanceSettingsReportState.EditFinalAsLeft:
                        if (base.HasUnsavedData || _certificateReferenceGroup.Items.Any(item => !item.IsEmpty) || !string.IsNullOrEmpty(Remarks))
                        {
                            return true;
                        }
                        return false;
                    default:
                        return base.HasUnsavedData;
                }
            }
        }

        /// <summary>
        /// Compared with Mode by SwitchReport to decide whether a switch is needed.
        /// </summary>
        protected ReportMode CurrentReportMode { get; set; }

        private SettingsGroup _instrumentConfigurationGroup;

        /// <summary>
        /// The setter raises a change notification. Some code assigns _instrumentConfigurationGroup
        /// directly, which bypasses it.
        /// </summary>
        public SettingsGroup InstrumentConfigurationGroup
        {
            get { return _instrumentConfigurationGroup; }
            protected set
            {
                _instrumentConfigurationGroup = value;
                RaisePropertyChanged("InstrumentConfigurationGroup");
            }
        }

        /// <summary>
        /// Adds one item per tuple in the given order. A null list throws from the foreach. With
        /// the base GetSoftwareVersion, the group holds a single item keyed SoftwareVersion.
        /// </summary>
        protected virtual SettingsGroup CreateInstrumentConfigurationGroup(Tuple<string, string, string>[] softVersionList)
        {
            var instrumentConfigurationGroup = new SettingsGroup { Key = "InstrumentConfiguration", Label = Text.InstrumentConfigurationReportTitle, Items = new ObservableCollection<SettingsItem>(), IsVisible = true };

            foreach (var item in softVersionList)
            {
                instrumentConfigurationGroup.Items.Add(new SettingsItem
                {
                    Key = item.Item1,
                    Label = item.Item2,
                    Value = item.Item3
                });
            }

            return instrumentConfigurationGroup;
        }

        /// <summary>
        /// Only the first entry of the balance's list is used, as the value from its Item2. A null
        /// or empty list gives an empty string.
        /// </summary>
        protected virtual async Task<Tuple<string, string, string>[]> GetSoftwareVersion(CancellationToken cancellationToken)
        {
            var swVersion = await Balance.GetSoftwareVersionListAsync(CancellationTokenSource.Token);

            return new[]
            {
                // Software Version
                new Tuple<string, string, string>("SoftwareVersion", Text.SoftwareVersion, (swVersion?.Any() == true ? swVersion[0].Item2 : "")),
            };
        }

        /// <summary>
        /// AsFound rebuilds the group from the list through the field, so no notification is
        /// raised. AsLeft starts from the saved V2 section when there is one and merges the
        /// software version into it. Other modes change nothing.
        /// </summary>
        protected virtual void InitializeInstrumentConfiguration(CancellationToken cancellationToken, ReportMode mode, Tuple<string, string, string>[] softVersionList)
        {
            switch (mode)
            {
                case ReportMode.AsFound:
                    _instrumentConfigurationGroup = CreateInstrumentConfigurationGroup(softVersionList);
                    SettingsReport.FixGroupValuesForMode(InstrumentConfigurationGroup, ReportMode.AsFound, false);
                    break;
                case ReportMode.AsLeft:
                    InstrumentConfigurationGroup = ReportV2?.CopyInstrumentConfigurationSection() ?? CreateInstrumentConfigurationGroup(softVersionList);
                    if (softVersionList != null)
                    {
                        //Create a settingsgroup only containing Softwareversion (only SW version will be asLeft)
                        var newInstrumentConfigurationGroup = CreateInstrumentConfigurationGroup(softVersionList);
                        SettingsReport.FixGroupValuesForMode(newInstrumentConfigurationGroup, ReportMode.AsLeft, true);
                        //Merge the swversion group into the instrument configurationgroup without overwriting user edited data
                        SettingsReport.MergeGroup(InstrumentConfigurationGroup, newInstrumentConfigurationGroup);
                    }
                    ReportV2?.CopySettingsReportV1_ParameterSettingsGroups(InstrumentConfigurationGroup, true);
                    break;
            }
        }

        /// <summary>
        /// Starts a record named after the runtime type and adds a title and the file name. It then
        /// adds one block per parameter-settings section and finally the load result. Any exception
        /// is logged and not rethrown, so a recording failure never changes the export outcome.
        /// </summary>
        protected void CreateRecord(SettingsReportV2 report, bool loadingSuccess)
        {
            try
            {
                RecordService.StartRecord(GetType().FullName);

                #region title

                var recordTitle = new Title { Key = NameKey };
                FormattedResult recordResult = new FormattedResult();
                recordResult.AppendTitle(recordTitle);

                string filename = !string.IsNullOrEmpty(AsFoundFileName) ? Path.GetFileName(AsFoundFileName) : !string.IsNullOrEmpty(AsLeftFileName) ? Path.GetFileName(AsLeftFileName) : string.Empty;

                if (filename != string.Empty)
                {
                    // This runs only with a non-empty file name, so the value is that file name.
                    // The As Found file name wins when both are set.
                    recordResult.AppendParameter(new Parameter() { Key = "Balance:FileName", Value = !string.IsNullOrEmpty(AsFoundFileName) ? Path.GetFileName(AsFoundFileName) : !string.IsNullOrEmpty(AsLeftFileName) ? Path.GetFileName(AsLeftFileName) : Text.NA });
                }
                
                foreach (SectionParameterSettings parameterSection in report.ParameterSettingsSections)
                {
                    CreateRecord_ParameterSettingsSections(parameterSection, ref recordResult);
                }

                recordResult.AppendTitle(new Title() { Key = "Balance:Load" });
                // The upload result is written as the translatable keys "Balance:Yes" or
                // "Balance:No".
                recordResult.AppendParameter(new TranslatableParameter() { Key = "Balance:Successful", Value = loadingSuccess ? "Balance:Yes" : "Balance:No" });

                #endregion title

                RecordService.AppendPart(recordResult);
                RecordService.FinishRecord(null);
            }
            catch(Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Section keys not listed here add nothing to the record.
        /// </summary>
        protected virtual void CreateRecord_ParameterSettingsSections(SectionParameterSettings paramSettingsSection, ref FormattedResult formattedResult)
        {
            switch (paramSettingsSection.Key)
            {
                case "CertificateReference":
                    CreateRecord_CertificateReference(paramSettingsSection.CertRefTable, ref formattedResult);
                    break;
                case "InstrumentSettings":
                case "EnvironmentalConditions":
                case "InstrumentConfiguration":
                    CreateRecord_SettingsSection(paramSettingsSection, ref formattedResult);
                    break;
                case "Remarks":
                    CreateRecord_Remarks(paramSettingsSection, ref formattedResult);
                    break;
            }
        }
        /// <summary>
        /// A null table, null Items or no rows adds nothing. Otherwise it adds a title, a
        /// three-column header from the table's labels and one row per item.
        /// </summary>
        private void CreateRecord_CertificateReference(CertificateReferenceTable certRefTable, ref FormattedResult formattedResult)
        {
            if (certRefTable?.Items == null || certRefTable.Items.Count <= 0)
            {
                return;
            }

            formattedResult.AppendTitle(new Title() { Key = certRefTable.Label });

            formattedResult.AppendTableHeader(new TableHeaderWeighingSettingsReport()
            {
                Keys = new[]
                {
                   certRefTable.Column1Label,
                   certRefTable.Column2Label,
                   certRefTable.Column3Label
                }
            });

            if (certRefTable.Items == null)
            {
                return;
            }
            foreach (CertificateReferenceTableRow row in certRefTable.Items)
            {
                formattedResult.AppendTableRow(new TableRowWeighingSettingsReport()
                {
                    Values = new[]
                    {
                        row.Column1,
                        row.Column2,
                        row.Column3
                    }
                });
            }
        }
        /// <summary>
        /// Only the first table of the section is recorded. When that table or its Items is null,
        /// the lifted &lt;= comparison is false, so the title is still added but no table follows.
        /// </summary>
        private void CreateRecord_SettingsSection(SectionParameterSettings parameterSection, ref FormattedResult formattedResult)
        {
            if (parameterSection.ParamSettingsTables[0]?.Items?.Count <= 0)
            {
                return;
            }
            
            formattedResult.AppendTitle(new Title() { Key = parameterSection.Label });

            if (parameterSection.ParamSettingsTables[0] != null && parameterSection.ParamSettingsTables[0].Items?.Count > 0)
            {
                ParameterSettingsTable parameterSettingsTable = parameterSection.ParamSettingsTables[0];

                // The first header cell is blank because each row puts its Label in the first
                // column.
                formattedResult.AppendTableHeader(new TableHeaderWeighingSettingsReport()
                {
                    Keys = new[]
                        {
                        "",
                        parameterSettingsTable.Column1Label,
                        parameterSettingsTable.Column2Label
                    }
                });

                foreach (ParameterSettingsTableRow row in parameterSettingsTable.Items)
                {
                    formattedResult.AppendTableRow(new TableRowWeighingSettingsReport()
                    {
                        Values = new[]
                        {
                            row.Label,
                            row.Column1,
                            row.Column2
                        }
                    });
                }
            }
        }
        /// <summary>
        /// Only the first row's Column1 is recorded, under the section key. A missing table, no
        /// rows or an empty first value adds nothing.
        /// </summary>
        private void CreateRecord_Remarks(SectionParameterSettings parameterSection, ref FormattedResult formattedResult)
        {
            if (parameterSection?.OneColumnNoGridTable?.Items == null)
            {
                return;
            }
            if (parameterSection.OneColumnNoGridTable.Items.Count <= 0)
            {
                return;
            }
            if (string.IsNullOrEmpty(parameterSection.OneColumnNoGridTable.Items[0].Column1))
            {
                return;
            }

            formattedResult.AppendTitle(new Title() { Key = parameterSection.Label });

            formattedResult.AppendParameter(new TranslatableParameter() { Key = parameterSection.Key, Value = parameterSection.OneColumnNoGridTable.Items[0].Column1 });
        }
    }
}
