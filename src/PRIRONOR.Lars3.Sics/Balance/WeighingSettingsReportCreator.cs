/*
 * Builds a settings report for the connected balance from its software version, display unit,
 * model, serial number and current weighing setting, arranged under fixed labels into groups
 * together with an editable environmental-conditions group. If the software version or unit cannot
 * be read, the report falls back to a null version or grams so it is still produced. A
 * ConnectorException from the unit, model, serial or condition reads becomes
 * ConnectionRequiredException. Subclasses can override the unit source, the whole report, and the
 * editable and certificate groups.
 */
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Report.SettingsReport;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Sics.Balance
{
    public class WeighingSettingsReportCreator : IReportCreator, IUniqueExtension
    {
        /// <summary>
        /// Both are stored as given without null checks; _core supplies the current user for the
        /// header.
        /// </summary>
        protected readonly ICore _core;
        protected readonly IBalance _balance;

        public WeighingSettingsReportCreator(IBalance balance, ICore core)
        {
            _balance = balance;
            _core = core;
        }

        /// <summary>
        /// Hook for the unit shown in the instrument settings; the default asks the balance for its
        /// display unit.
        /// </summary>
        public virtual async Task<Unit> GetInstrumentSettingsUnit(CancellationToken cancellationToken)
        {
            return await _balance.GetDisplayUnitAsync(cancellationToken);
        }

        /// <summary>
        /// Reads run in sequence: software version, unit, then model, serial number and condition;
        /// all complete before any group is built.
        /// </summary>
        public virtual async Task<SettingsReport> CreateAsync(CancellationToken cancellationToken, string title, string[] groupKeys)
        {
            string softwareVersion;
            try
            {
                var softwareVersionList = await _balance.GetSoftwareVersionListAsync(cancellationToken);
                // An empty version list makes First throw, which the catch below turns into a null
                // version.
                softwareVersion = softwareVersionList.First().Item2;
            }
            catch (Exception)
            {
                softwareVersion = null; // missing software version should not be relevant; better do not fail whole report
            }

            Unit unit;
            try
            {
                // ConnectorException must be caught before the general Exception clause, or C#
                // rejects that later clause as unreachable; it aborts the report, while any other
                // failure falls back to grams.
                unit = await GetInstrumentSettingsUnit(cancellationToken);
            }
            catch (ConnectorException)
            {
                // abort report creation on lost connectivity
                throw new ConnectionRequiredException();
            }
            catch (Exception)
            {
                unit = Unit.Gram; // missing instrument display unit should not be relevant; better do not fail whole report
            }

            string balanceType;
            string serialNumber;
            IBalanceCondition balCond;
            try
            {
                // Unlike the reads above, only connectivity failures are handled here; any other
                // exception from these three calls reaches the caller.
                balanceType = await _balance.GetModelNameAsync(cancellationToken);
                serialNumber = await _balance.GetSerialNumberAsync(cancellationToken);
                balCond = await _balance.GetBalanceCondition(cancellationToken);
            }
            catch (ConnectorException)
            {
                // abort report creation on lost connectivity
                throw new ConnectionRequiredException();
            }

            //// Balance configuration export header
            var reportHeaderGroup = new SettingsGroup()
            {
                Key = "BalanceConfigurationExportHeader",
                Label = "Waagen-Konfigurationsexport",
                Value = title,
                Items = new ObservableCollection<SettingsItem>()
            };

            reportHeaderGroup.Items.Add(new SettingsItem()
            {
                Key = "ExportDateTime",
                Label = DateTime.Now.ToString(CultureInfo.InvariantCulture)
            });
            reportHeaderGroup.Items.Add(new SettingsItem()
            {
                Key = "CurrentUser",
                Label = _core.Session.User.DisplayName
            });

            //// Balance info header
            var balanceInfoHeaderGroup = new SettingsGroup()
            {
                Key = "BalanceInfoHeader",
                Label = "WAAGE",
                Items = new ObservableCollection<SettingsItem>()
            };
            balanceInfoHeaderGroup.Items.Add(new SettingsItem()
            {
                Key = "BalanceType",
                Label = "Typ",
                Value = balanceType
            });
            // Balance ID and terminal serial number are not read from the balance and always show
            // ---.
            balanceInfoHeaderGroup.Items.Add(new SettingsItem()
            {
                Key = "BalanceId",
                Label = "Waagen-ID",
                Value = "---"
            });
            balanceInfoHeaderGroup.Items.Add(new SettingsItem()
            {
                Key = "TerminalSerialNumber",
                Label = "Term. SN",
                Value = "---"
            });
            // The serial number from GetSerialNumberAsync is reported as the bridge serial number.
            balanceInfoHeaderGroup.Items.Add(new SettingsItem()
            {
                Key = "BridgeSerialNumber",
                Label = "Brücken SN",
                Value = serialNumber
            });
            // May be null when the version read failed above.
            balanceInfoHeaderGroup.Items.Add(new SettingsItem()
            {
                Key = "BalanceSoftwareVersion",
                Label = "Softw.-V.",
                Value = softwareVersion
            });

            // Instrument settings
            var instrumentSettingsGroup = new SettingsGroup()
            {
                Key = "InstrumentSettings",
                Label = Text.InstrumentSettingsTitle,
                Items = new ObservableCollection<SettingsItem>(),
                IsVisible = true
            };
            // Uses the locale-invariant abbreviation, unlike the translated keys of the weighing
            // setting items below.
            instrumentSettingsGroup.Items.Add(new SettingsItem()
            {
                Key = "Unit",
                Label = Text.Unit,
                Value = unit.LocaleInvariantAbbreviation()
            });
            // All five setting values come from the balance condition's WeighingSetting, each enum
            // turned into a key and translated for display.
            instrumentSettingsGroup.Items.Add(new SettingsItem()
            {
                Key = "WeighingMode",
                Label = Text.WeighingMode,
                Value = balCond.WeighingSetting.WeighingMode.GetKey().Translate()
            });
            instrumentSettingsGroup.Items.Add(new SettingsItem()
            {
                Key = "Environment",
                Label = Text.Environment,
                Value = balCond.WeighingSetting.EnvironmentMode.GetKey().Translate()
            });
            instrumentSettingsGroup.Items.Add(new SettingsItem()
            {
                Key = "ValueRelease",
                Label = Text.ValueRelease,
                Value = balCond.WeighingSetting.ValueRelease.GetKey().Translate()
            });
            instrumentSettingsGroup.Items.Add(new SettingsItem()
            {
                Key = "AutoZero",
                Label = Text.AutoZero,
                Value = balCond.WeighingSetting.AutoZero.GetKey().Translate()
            });
            instrumentSettingsGroup.Items.Add(new SettingsItem()
            {
                Key = "Readability",
                Label = Text.Readability,
                Value = balCond.WeighingSetting.Readability.GetKey().Translate()
            });

            // editable settings
            var editableGroup = CreateEditableGroup();

            // The group order in the report differs from the build order: the editable group comes
            // before the instrument settings. The certificate reference group is not part of this
            // report.
            var report = new SettingsReport()
            {
                Groups = new List<SettingsGroup>
                {
                    reportHeaderGroup,
                    balanceInfoHeaderGroup,
                    editableGroup,
                    instrumentSettingsGroup
                }
            };

            return report;
        }

        protected virtual SettingsGroup CreateEditableGroup()
        {
            // Each item starts on its first option, the select-or-type prompt, followed by the
            // not-applicable value and fixed option strings.
            var envSettings = new ObservableCollection<SettingsItem>();

            // draft shield
            var availableOptions = new List<string> { Text.SelectOrType, SettingsItem.NaValue, "Balance:Yes", "Balance:No" };
            envSettings.Add(new SettingsItem
            {
                Key = "DraftShield",
                Label = Text.DraftShield,
                Value = availableOptions[0],
                ValueOptions = availableOptions,
                IsEditable = true
            });

            // pan
            availableOptions = new List<string> { Text.SelectOrType, SettingsItem.NaValue, "Balance:Solid", "Balance:Grid", "Balance:Smart", "Balance:LevelMatic", "Balance:Hanging" };
            // A new list is built for each item rather than clearing the old one, so every item
            // keeps its own options.
            envSettings.Add(new SettingsItem
            {
                Key = "WeighingPanType",
                Label = Text.WeighingPanType,
                Value = availableOptions[0],
                ValueOptions = availableOptions,
                IsEditable = true
            });

            // fume hood
            availableOptions = new List<string> { Text.SelectOrType, SettingsItem.NaValue, "Balance:Yes", "Balance:No" };
            envSettings.Add(new SettingsItem
            {
                Key = "FumeHood",
                Label = Text.FumeHood,
                Value = availableOptions[0],
                ValueOptions = availableOptions,
                IsEditable = true
            });

            // fume hood fan
            availableOptions = new List<string> { Text.SelectOrType, SettingsItem.NaValue, "Balance:FanOn", "Balance:FanOff" };
            envSettings.Add(new SettingsItem
            {
                Key = "FumeHoodFan",
                Label = Text.FumeHoodFan,
                Value = availableOptions[0],
                ValueOptions = availableOptions,
                IsEditable = true
            });

            // The group and its items are marked editable, so these values are filled in by the
            // user; nothing here reads them from the balance.
            var editableGroup = new SettingsGroup()
            {
                Key = "EnvironmentalConditions",
                Label = Text.EnvironmentalConditions,
                Items = envSettings,
                IsEditable = true,
            };

            return editableGroup;
        }

        /// <summary>
        /// Returns an empty, editable certificate reference group for callers to fill; CreateAsync
        /// does not use it.
        /// </summary>
        public virtual CertificateReferenceGroup CreateCertificateReferenceGroup()
        {
            var certificateReferenceGroup = new CertificateReferenceGroup()
            {
                Key = "CertificateReference",
                Label = Text.Certificatereference,
                Items = new ObservableCollection<CertificateReferenceItem>(),
                IsEditable = true,
            };

            return certificateReferenceGroup;
        }
    }
}
