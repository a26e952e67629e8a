/*
 * Drives the DaVinci weighing-settings report, whose as-found and as-left values are read from XML
 * files the user picks. Activation sets the device serial number and checks that DSM knows the
 * device and that the technician holds the right; otherwise State becomes DsmDeviceNotFound or
 * NoRights. OnActivatedAsync then either resumes a suspended report or waits in Initializing.
 * Setting AsFoundFileName while Initializing builds the as-found report, and setting
 * AsLeftFileName while AsFoundReportLoadSuspended merges in as-left values. CreateReport_Actual
 * checks each file's bridge serial number against DeviceSerialNumber before building anything.
 */
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Report.SettingsReport;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;


namespace PRIRONOR.Lars3.Balance.DaVinci.Report.SettingsReport
{
    public class WeighingSettingsReportActivity : WeighingSettingsReportBaseActivity
    {
        private ErrorState _errorState;

        public ErrorState ErrorState
        {
            get { return _errorState; }
            set
            {
                // Notification is raised only on a real change, so assigning the same state twice
                // stays silent.
                if (value != _errorState)
                {
                    _errorState = value;
                    RaisePropertyChanged("ErrorState"); 
                }
            }
        }

        public WeighingSettingsReportActivity(ICore core, IArmService armService, PRIRONOR.Lars3.Record.IRecordService recordService, FileReportCreator reportCreator, IBalance balance, IDsmService dsmService)
            : base(core, armService, recordService, reportCreator, balance, dsmService)
        {
            IsBalanceDaVinci = true;
            
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            string deviceSerialNumber;
            // Unless the balance is connected the serial number comes from the context device;
            // otherwise it is read from the balance.
            if (Core.CoreState != CoreState.Connected)
            {
                deviceSerialNumber = Core.Context.DsmDevice.SerialNumber;
            }
            else
            {
                deviceSerialNumber = await Balance.GetSerialNumberAsync(cancellationToken);
            }

            // CreateReport_Actual later compares this value with the bridge serial number read
            // from each chosen file.
            DeviceSerialNumber = deviceSerialNumber;

            // check if there is a device in DSM matching this serial number
            Lars3.DSM.IDsmDevice[] dsmDevices = null;
            string dsmErrorMessage;

            try
            {
                // A DSM failure is kept as its message rather than thrown, and dsmDevices stays
                // null in that case.
                dsmDevices = await DsmService.GetDsmDevices(deviceSerialNumber);
                dsmErrorMessage = "";
            }
            catch (Exception ex)
            {
                dsmErrorMessage = ex.Message;
            }

            // in case of problem:
            // (dsmDevices is empty) or (an error arised when fetching data from DSM)
            if ((dsmDevices != null && dsmDevices.Length == 0) || !string.IsNullOrEmpty(dsmErrorMessage))
            {
                // Deactivate the rightmenu and show a panel with the close button 
                State = BalanceSettingsReportState.DsmDeviceNotFound;
                // Returning here skips the rights check, and OnActivatedAsync sees this state and
                // loads nothing. If GetDsmDevices returns null without throwing, neither condition
                // holds and activation goes on.
                return;
            }

            // Rights come as XML for the current technician and the DaVinci service tool. LoadXml
            // throws on malformed text, and that exception leaves OnActivateAsync.
            string xmlRightString = await ArmService.GetRightsManagementDataAsync(Core.Session.User.TechnicianId, ServiceTools.DaVinci);
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlRightString);
            var nodeRightString = xmlDoc.SelectSingleNode(UserRightsNode);
            // The test is case-sensitive: a missing node or the exact text "False" means no
            // rights, while any other text, "false" included, lets activation continue.
            if ((nodeRightString == null) || (nodeRightString.InnerText == "False"))
            {
                State = BalanceSettingsReportState.NoRights;
            }
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Both failure states set during OnActivateAsync stop here, so no report is loaded.
            if ((State == BalanceSettingsReportState.DsmDeviceNotFound) 
                || (State == BalanceSettingsReportState.NoRights))
            {
                return;
            }

            try
            {
                await OnActivateReport();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // The bare throw rethrows the logged exception with its stack trace intact.
                throw;
            }
        }

        protected override Task OnActivateReport()
        {
            // When a suspended report exists, State becomes AsFoundReportLoadSuspended, so the
            // next file set through AsLeftFileName is merged in as as-left values. Certificate
            // reference data comes from the suspended V2 report if there is one, and is otherwise
            // created fresh.
            Report = LoadSuspendedReport();
            if (Report != null)
            {
                Mode = ReportMode.ResultsOnly;
                State = BalanceSettingsReportState.AsFoundReportLoadSuspended;

                CertificateReferenceData = ReportV2?.CopyCertificateReferenceSection() ?? CreateCertificateReferenceGroup();
                // The ResultsOnly branch of InitializeInstrumentConfiguration prefers ReportV2's
                // section. It falls back to softwareVersionList only when that list is not null.
                InitializeInstrumentConfiguration(CancellationTokenSource.Token, Mode, softwareVersionList);
            }
            else
            {
                // With no suspended report, the activity waits in Initializing until an as-found
                // file is chosen.
                Mode = ReportMode.ResultsOnly;
                State = BalanceSettingsReportState.Initializing;
            }

            // Nothing here awaits, so an already completed task is returned.
            return Task.FromResult(0);
        }

        public override string AsFoundFileName
        {
            get { return base.AsFoundFileName;}
            set
            {
                _asFoundFileName = value;

                //Changing to ResultsWithAsFoundValue
                if (State == BalanceSettingsReportState.Initializing)
                {
                    try
                    {
                        // A property setter cannot await, so .Result blocks and any failure
                        // arrives wrapped in AggregateException. CreateReport_Actual fills
                        // softwareVersionList, and the InitializeInstrumentConfiguration call
                        // below reads it, so this order matters.
                        Report = CreateReport(ReportMode.AsFoundOnly).Result;
                        Mode = ReportMode.ResultsWithAsFoundValues;
                        CertificateReferenceData = CreateCertificateReferenceGroup();
                        InitializeInstrumentConfiguration(CancellationTokenSource.Token, ReportMode.AsFoundOnly, softwareVersionList);
                        // State reaches AsFoundReportOk only if every step above succeeds. After a
                        // failure it stays Initializing, so another file can be tried.
                        State = BalanceSettingsReportState.AsFoundReportOk;
                    }
                    catch (AggregateException ex)
                    {
                        if (ex.InnerException != null)
                        {
                            // The inner exception, for example the localized ArgumentException
                            // from CreateReport_Actual, is rethrown with its original stack, which
                            // also skips the notification below. An AggregateException without an
                            // inner exception is swallowed.
                            ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                        }
                    }
                }

                RaisePropertyChanged("AsFoundFileName");
            }
        }

        public override string AsLeftFileName
        {
            get { return _asLeftFileName; }
            set
            {
                _asLeftFileName = value;

                // Merging happens only from the suspended state; after a fresh as-found file
                // (AsFoundReportOk), setting this name just stores it.
                if (State == BalanceSettingsReportState.AsFoundReportLoadSuspended)
                {
                    try
                    {
                        // The order is: merge the file's as-left values into the suspended report,
                        // rebuild the as-left instrument configuration from the software version
                        // just read from that file, then run the AsFound-to-AsLeft copies in
                        // AsLeftReport.
                        Report.Merge(CreateReport(ReportMode.AsLeftOnly).Result);
                        InitializeInstrumentConfiguration(CancellationTokenSource.Token, ReportMode.AsLeftOnly, softwareVersionList);
                        this.AsLeftReport();
                        State = BalanceSettingsReportState.AsLeftReportOk;
                    }
                    catch (AggregateException ex)
                    {
                        if (ex.InnerException != null)
                        {
                            ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                        }
                    }
                }

                RaisePropertyChanged("AsLeftFileName");
            }
        }

        protected override async Task<Lars3.Balance.Report.SettingsReport.SettingsReport> CreateReport_Actual(ReportMode mode)
        {
            // The cast throws InvalidCastException if ReportCreator is any other type.
            var fileReportCreator = (FileReportCreator)ReportCreator;

            string fileBridgeSerialNumber;
            // Any failure here (missing file, invalid XML, missing header group or item) becomes
            // one ArgumentException with a user-facing message, and the original exception is
            // dropped.
            try
            {
                fileBridgeSerialNumber = fileReportCreator.GetBridgeSerialNumber();
                softwareVersionList = await GetSoftwareVersion(CancellationTokenSource.Token);
            }
            catch (Exception)
            {
                // The selected file is not valid
                throw new ArgumentException(Text.TheSelectedFileIsNotValid);
            }

            // A mismatch left by an earlier file is cleared first, so a matching file removes the
            // error.
            if (ErrorState == ErrorState.MismatchSerialNumber)
            {
                ErrorState = ErrorState.NoError;
            }

            // The comparison is ordinal, so "B123" against "b123" counts as a mismatch and keeps
            // ErrorState at MismatchSerialNumber.
            if (fileBridgeSerialNumber != DeviceSerialNumber)
            {
                ErrorState = ErrorState.MismatchSerialNumber;
                throw new ArgumentException(Text.TheSelectedFileDoesNotMatchDevice);
            }

            Lars3.Balance.Report.SettingsReport.SettingsReport report;
            try
            {
                // A null GroupKeysToExport passes null rather than an empty array.
                report = await ReportCreator
                    .CreateAsync(CancellationTokenSource.Token, LocalizationManager.Translate(NameKey), GroupKeysToExport?.ToArray());
            }
            catch (Exception)
            {
                throw new ArgumentException(Text.TheSelectedFileIsNotValid);
            }

            // The mode is AsFoundOnly or AsLeftOnly, depending on which file-name setter started
            // the build.
            if (UseAsFoundAsLeftFeature)
            {
                report.FixValuesForMode(mode, true);
            }
            return report;
        }

        /// <summary>
        /// The version comes from the file's BalanceInfoHeader, not from the device. One tuple is
        /// returned (key, label, value), and a null value becomes an empty string.
        /// </summary>
        protected override Task<Tuple<string, string, string>[]> GetSoftwareVersion(CancellationToken cancellationToken)
        {
            var fileReportCreator = (FileReportCreator)ReportCreator;
            return Task.FromResult(new Tuple<string, string, string>[]
                {
                    new Tuple<string, string, string>("SoftwareVersion", Text.SoftwareVersion, fileReportCreator.GetSoftwareVersion() ?? ""),
                }
            );
        }

        /// <summary>
        /// The V1 groups listed are copied to as-left first. The instrument configuration is then
        /// written into the V2 report. Finally the V2 as-found values are copied to as-left, except
        /// the three tolerance-profile tables and the instrument configuration, which keep their
        /// own values. A null ReportV2 skips the last two steps.
        /// </summary>
        protected override void AsLeftReport()
        {
            // Copy AsFound to AsLeft
            // The instrument configuration section must be from the file
            // Copy BalanceInfoHeader, SystemSettings
            Report.CopyValuesToMode(ReportMode.AsLeftOnly, new[]
                {
                    "BalanceInfoHeader",
                    "SystemSettings",
                    "InstrumentConfiguration",
                }
            );

            ReportV2?.CopySettingsReportV1_ParameterSettingsGroups(InstrumentConfigurationGroup, true);

            ReportV2?.CopyAsFoundToAsLeftExcept(new [] { "ToleranceProfile", "ToleranceProfileMinWeigh", "ToleranceProfileCalibration", "InstrumentConfiguration" });
        }

        public override Lars3.Balance.Report.SettingsReport.SettingsReport LoadSuspendedReport()
        {
            // The V1 and V2 suspended reports are loaded separately for the context device, so
            // either one may be missing.
            var report = FileHandler.LoadSuspendedReport(Core.Context.DsmDevice, OutputFile);
            var reportV2 = FileHandler.LoadSuspendedReportV2(Core.Context.DsmDevice, OutputFileV2);
            if (reportV2 != null)
            {
                // Copying into a new SettingsReportV2DaVinci means the DaVinci
                // UpdateProcedureSection override applies to the resumed report.
                ReportV2 = new SettingsReportV2DaVinci(); 
                ReportV2.CopyV2FromSource(reportV2);
            }

            // Remarks become empty when there is no V2 report.
            Remarks = ReportV2 != null ? ReportV2.GetRemarks() : string.Empty;

            // A null V1 report makes OnActivateReport fall back to Initializing, even if a V2
            // report was found.
            return report;
        }

        protected override void RemoveItemsFromExportReportV2(ref SettingsReportV2 expReportV2)
        {

            // This removes the ToleranceProfileMinWeighType row from each ToleranceProfileMinWeigh
            // table in the ToleranceProfile section of the exported copy.
            foreach (var section in expReportV2.ParameterSettingsSections)
            {
                // For SB3, the remove tolerance mode is not show on the report.
                if (section.Key == "ToleranceProfile")
                {
                    foreach (var table in section.ParamSettingsTables)
                    {
                        if (table.Key == "ToleranceProfileMinWeigh")
                        {
                            foreach (var row in table.Items)
                            {
                                if (row.Key == "ToleranceProfileMinWeighType")
                                {
                                    table.Items.Remove(row);
                                    // Breaking right after Remove stops the loop before it
                                    // enumerates a collection it has just changed. It also means
                                    // only the first matching row in each table is removed.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override SettingsReportV2 CreateReportV2FromSettingsReport(
            Lars3.Balance.Report.SettingsReport.SettingsReport saveReport, Device deviceInformation, string signature)
        {
            // The DaVinci subtype is used so the exported report carries the DaVinci procedure
            // text override. It is filled from the V1 report plus the certificate reference,
            // instrument configuration, signature, device information and remarks held by this
            // activity.
            var reportV2 = new SettingsReportV2DaVinci();
            reportV2.CreateReportV2FromSettingsReport(saveReport, this.DocumentTypeName, CertificateReferenceData,
                InstrumentConfigurationGroup, signature, deviceInformation, Remarks);

            return reportV2;
        }

        protected override void InitializeInstrumentConfiguration(CancellationToken cancellationToken, ReportMode mode, Tuple<string, string, string>[] softVersionList)
        {
            // ResultsOnly reuses or builds the group. AsFoundOnly always builds a new group fixed
            // to as-found values. AsLeftOnly merges as-left values into the existing group and
            // pushes the result into V2. Any other mode changes nothing.
            switch (mode)
            {
                // This branch reads the softwareVersionList field, not the softVersionList
                // argument; OnActivateReport passes that field, so both hold the same list there.
                // When ReportV2 and the list are both null, the group is left as it was.
                case ReportMode.ResultsOnly:
                {
                    if (ReportV2 != null)
                    {
                        InstrumentConfigurationGroup = ReportV2.CopyInstrumentConfigurationSection();
                    }
                    else if (softwareVersionList != null)
                    {
                        InstrumentConfigurationGroup = CreateInstrumentConfigurationGroup(softwareVersionList);
                    }
                    break;
                }
                case ReportMode.AsFoundOnly:
                {
                    InstrumentConfigurationGroup = CreateInstrumentConfigurationGroup(softVersionList);
                    Lars3.Balance.Report.SettingsReport.SettingsReport.FixGroupValuesForMode(InstrumentConfigurationGroup, ReportMode.AsFoundOnly, false);
                    break;
                }
                case ReportMode.AsLeftOnly:
                {
                    if (softVersionList != null)
                    {
                        var instrumentGroup2 = CreateInstrumentConfigurationGroup(softVersionList);
                        Lars3.Balance.Report.SettingsReport.SettingsReport.FixGroupValuesForMode(instrumentGroup2, ReportMode.AsLeftOnly, true);
                        Lars3.Balance.Report.SettingsReport.SettingsReport.MergeGroup(InstrumentConfigurationGroup, instrumentGroup2);
                        // InstrumentConfigurationGroup is not reassigned here, so its change
                        // notification has to be raised by hand.
                        RaisePropertyChanged("InstrumentConfigurationGroup");
                    }

                    // This runs even when softVersionList is null, copying the group as it stands
                    // into V2.
                    ReportV2?.CopySettingsReportV1_ParameterSettingsGroups(InstrumentConfigurationGroup, true);

                    break;
                }
            }
        }

        #region Report Record

        /// <summary>
        /// Creates parameter settings section for reportRecord
        /// </summary>
        protected override void CreateRecord_ParameterSettingsSections(SectionParameterSettings paramSettingsSection, ref FormattedResult formattedResult)
        {
            // ToleranceProfile sections get their own two-column layout; every other section uses
            // the base formatting.
            if (paramSettingsSection.Key == "ToleranceProfile")
            {
                CreateRecord_ToleranceProfileSection(paramSettingsSection, ref formattedResult);
            }
            else
            {
                base.CreateRecord_ParameterSettingsSections(paramSettingsSection, ref formattedResult);
            }
        }

        private void CreateRecord_ToleranceProfileSection(SectionParameterSettings parameterSection, ref FormattedResult formattedResult)
        {
            // An empty section writes nothing, not even its title.
            if (parameterSection.ParamSettingsTables.Count <= 0)
            {
                return;
            }

            formattedResult.AppendTitle(new Title { Key = parameterSection.Label});

            //Indent table content by 2 spaces
            var indent = "  ";

            foreach (var table in parameterSection.ParamSettingsTables)
            {
                // Each table prints a header row of its label and both column labels, then one row
                // per item with a two-space indent; for example, label "Class" prints as "
                // Class".
                formattedResult.AppendTableRow(new TableRowWeighingSettingsReport { Values = new[] { table.Label, table.Column1Label, table.Column2Label}});
                foreach (var row in table.Items)
                {
                    formattedResult.AppendTableRow(new TableRowWeighingSettingsReport { Values = new[] { indent + row.Label, row.Column1, row.Column2}});
                }
                // An empty parameter is appended after each table as a spacer before the next one.
                formattedResult.AppendParameter(new TranslatableParameter{Key = "", Value = ""});
            }
        }

        #endregion
    }
}
