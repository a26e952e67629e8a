/*
 * Builds a settings report for a balance as an ordered list of groups. The groups are a header
 * with the title, the export time and the current user, then a balance info group read from the
 * device, then an editable group, then one group for each of three weighing profiles. Device reads
 * are awaited one after another. A connector failure while reading balance info is turned into a
 * ConnectionRequiredException, while most per-profile field failures are caught and stored as null
 * values. Each profile's type text is derived from its calibration date and smallest net weight,
 * together with a hardware identification check.
 */
using PRIRONOR.Lars3.Balance.MarcoPolo.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Report.SettingsReport;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Sics.Balance;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno.Report
{
    /// <summary>
    /// Specializes the Sics balance report creator and uses the inherited _balance and _core
    /// members for device and session access.
    /// </summary>
    public class WeighingSettingsReportCreator : Sics.Balance.WeighingSettingsReportCreator
    {
        public WeighingSettingsReportCreator(IBalance balance, PRIRONOR.Lars3.ICore core) 
            : base (balance, core)
        { }

        /// <summary>
        /// Group order is fixed: header, balance info, editable, then the profile groups; the
        /// cancellation token reaches only the device reads.
        /// </summary>
        public override async Task<SettingsReport> CreateAsync(CancellationToken cancellationToken, string title, string[] groupKeys)
        {
            SettingsReport report = new SettingsReport { Groups = new List<SettingsGroup>() };

            // Build groups
            report.Groups.Add(CreateHeaderGroup(title));
            report.Groups.Add(await CreateBalanceInfoGroup(cancellationToken));
            report.Groups.Add(CreateEditableGroup());
            // The profile step appends its groups straight onto the report instead of returning
            // one, so it must run last to keep the profile groups after the editable group.
            await CreateWeighingProfilesGroup(cancellationToken, report);

            return report;
        }

        private SettingsGroup CreateHeaderGroup(string title)
        {
            SettingsGroup headerGroup = new SettingsGroup
            {
                Key = "BalanceConfigurationExportHeader",
                Label = "Waagen-Konfigurationsexport",
                Value = title,
                Items = new ObservableCollection<SettingsItem>()
            };

            // The timestamp is formatted with the invariant culture so it does not vary with the
            // UI locale, and unlike the other items it is stored in Label, not Value.
            headerGroup.Items.Add(new SettingsItem { Key = "ExportDateTime", Label = DateTime.Now.ToString(CultureInfo.InvariantCulture) });
            headerGroup.Items.Add(new SettingsItem { Key = "CurrentUser", Label = _core.Session.User.DisplayName });

            return headerGroup;
        }

        private async Task<SettingsGroup> CreateBalanceInfoGroup(CancellationToken cancellationToken)
        {
            string balanceType;
            string serialNumber;
            string balanceSWVersion;
            // Only ConnectorException is converted; any other exception from these reads
            // propagates unchanged.
            try
            {
                balanceType = await _balance.GetModelNameAsync(cancellationToken);
                serialNumber = await _balance.GetSerialNumberAsync(cancellationToken);
                // Uses Item2 of the first software version entry; an empty list makes First throw
                // InvalidOperationException, which is not converted.
                balanceSWVersion = (await _balance.GetSoftwareVersionListAsync(cancellationToken)).First().Item2;
            }
            catch (Connector.ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            // Balance ID and terminal serial are fixed "---" placeholders; the device serial
            // number fills the bridge serial item.
            return new SettingsGroup
            {
                Key = "BalanceInfoHeader",
                Label = "WAAGE",
                Items = new ObservableCollection<SettingsItem>
                {
                    new SettingsItem { Key = "BalanceType", Label = "Typ", Value = balanceType },
                    new SettingsItem { Key = "BalanceId", Label = "Waagen-ID", Value = "---" },
                    new SettingsItem { Key = "TerminalSerialNumber", Label = "Term. SN", Value = "---" },
                    new SettingsItem { Key = "BridgeSerialNumber", Label = "Brücken SN", Value = serialNumber },
                    new SettingsItem { Key = "BalanceSoftwareVersion", Label = "Softw.-V.", Value = balanceSWVersion }
                }
            };
        }

        private async Task CreateWeighingProfilesGroup(CancellationToken cancellationToken, SettingsReport report)
        {
            // Retrieve profile parameters from balance
            var weighingProfiles = await _balance.GetWeighingProfiles(cancellationToken, true);
            var calAndMwData = await _balance.GetCalibrationAndMinWeighSettings(cancellationToken);

            // True for every hardware identification except that one literal; this flag decides
            // how GetProfileTypeText reads the calibration data.
            var optionTwoEnabled = await _balance.GetHardwareIdentification(cancellationToken) != "77000118";

            // Build group for each weighing profile setting
            for (int i = 0; i < 3; i++)
            {
                // create group
                SettingsGroup group = new SettingsGroup
                {
                    Key = $"WeighingProfile{i + 1}",
                    Label = weighingProfiles.Item1[i],
                    Items = new ObservableCollection<SettingsItem>(),
                    IsVisible = true
                };

                // add parameter items to group
                group.Items.Add(new SettingsItem { Key = "Status", Label = Text.Status, Value = weighingProfiles.Item2[i] ? Text.Active : Text.Inactive });
                // These lookups index the arrays without a guard, so an array shorter than three
                // makes the whole method throw. Readability reads Item7 and zero drift reads
                // Item6, which is not the order in which the items are added.
                group.Items.Add(new SettingsItem { Key = "WeighingMode", Label = Text.WeighingMode, Value = LocalizationManager.Translate(weighingProfiles.Item3[i].GetKey())});
                group.Items.Add(new SettingsItem { Key = "Environment", Label = Text.Environment, Value = LocalizationManager.Translate(weighingProfiles.Item4[i].GetKey()) });
                group.Items.Add(new SettingsItem { Key = "ValueRelease", Label = Text.ValueRelease, Value = LocalizationManager.Translate(weighingProfiles.Item5[i].GetKey()) });
                group.Items.Add(new SettingsItem { Key = "Readability", Label = Text.Readability, Value = LocalizationManager.Translate(weighingProfiles.Item7[i].GetKey()) });
                group.Items.Add(new SettingsItem { Key = "ZeroDriftCompensation", Label = Text.ZeroDriftCompensation, Value = LocalizationManager.Translate(weighingProfiles.Item6[i] ? Text.Active : Text.Inactive) });

                // We must know the profile type to interpret the meaning of the cal and mw dates/values in the resulting settings item (read: XML)
                string profileTypeText;
                // Any failure here, such as an index out of range, leaves the profile type null
                // instead of aborting the report.
                try { profileTypeText = GetProfileTypeText(calAndMwData.Item3[i], calAndMwData.Item5[i], optionTwoEnabled); }
                catch (Exception) { profileTypeText = null; }
                group.Items.Add(new SettingsItem { Key = "Profiletype", Label = MarcoPoloText.ProfileType, Value = profileTypeText});

                // Cal data items
                string calibrationId;
                try { calibrationId = calAndMwData.Item2[i]; }
                catch (Exception) { calibrationId = null; }
                group.Items.Add(new SettingsItem { Key = "CertificateID", Label = Text.CertificateId, Value = calibrationId });

                string calibrationDate;
                // A date whose year is 1970 is treated as unset and shown as NA; for example,
                // 1970-06-01 also shows NA.
                try { calibrationDate = calAndMwData.Item3[i].Year != 1970 ?  calAndMwData.Item3[i].ToShortDateString() : Text.NA; }
                catch (Exception) { calibrationDate = null; }
                group.Items.Add(new SettingsItem { Key = "Actualcalibrationdate", Label = Text.CalibrationDate, Value = calibrationDate });

                string nextCalibrationDate;
                try { nextCalibrationDate = calAndMwData.Item4[i].Year != 1970 ?  calAndMwData.Item4[i].ToShortDateString() : Text.NA; }
                catch (Exception) { nextCalibrationDate = null; }
                group.Items.Add(new SettingsItem { Key = "Nextcalibrationdate", Label = MarcoPoloText.NextCalibrationDate, Value = nextCalibrationDate });

                // minweigh/smallest net weight item
                string smallestNetWeightValue;
                Unit unit;
                try
                {
                    // Item5 is a nullable decimal, so a missing value turns into an empty string,
                    // not null.
                    smallestNetWeightValue = calAndMwData.Item5[i].ToString();
                    unit = calAndMwData.Item6[i];
                }
                catch (Exception)
                {
                    smallestNetWeightValue = null;
                    // Gram is the fallback so that the label below still carries a unit
                    // abbreviation when the lookup fails.
                    unit = Unit.Gram;
                }
                string minweighItemlabel = Text.SmallestNetWeight + " (" + unit.LocaleInvariantAbbreviation() + ")";
                group.Items.Add(new SettingsItem { Key = "Smallestnetweight", Label = minweighItemlabel, Value = smallestNetWeightValue});

                report.Groups.Add(group);
            }
        }

        /// <summary>
        /// Example traces: for a 2021 date, a weight of 0.5 and the option enabled, the result is
        /// WithCalAndMw; with the option disabled it is OnlyMw. A null weight never equals 0, so it
        /// counts as set: with a 1970 date it gives OnlyMw.
        /// </summary>
        private string GetProfileTypeText(DateTime calibrationDate, decimal? smallestNetWeightValue, bool OptionTwoIsEnabled)
        {
            string profileText;

            if (calibrationDate.Year == 1970) // No calibration data is due to a cal/mw profile
            {
                // With no calibration date, only the smallest net weight decides: 0 gives
                // NoCalNoMw, and any other value gives OnlyMw.
                profileText = smallestNetWeightValue == 0 ? MarcoPoloText.NoCalNoMw : MarcoPoloText.OnlyMw;
            }
            else // There is valid data, so the balance is cal or cal/mw
            {
                if (smallestNetWeightValue != 0)
                {
                    // When the option is disabled, the calibration date is ignored, so the result
                    // matches the 1970 case above.
                    profileText = OptionTwoIsEnabled ? MarcoPoloText.WithCalAndMw : MarcoPoloText.OnlyMw;
                }
                else // no mw set
                {
                    profileText = OptionTwoIsEnabled ? MarcoPoloText.OnlyCal : MarcoPoloText.NoCalNoMw;
                }
            }
            return profileText;
        }
    }
}
