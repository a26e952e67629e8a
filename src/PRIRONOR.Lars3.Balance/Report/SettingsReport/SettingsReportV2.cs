using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using PRIRONOR.Lars3.DSM.Arm.V1;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// The exported form of a settings report (XML root "Report"): a title page with the
    /// procedure, the device, the certificate references, one section per settings group with
    /// its as-found (Column1) and as-left (Column2) values, the remarks and the signature. It is
    /// built from the settings report and kept in step with it until the export.
    /// </summary>
    [XmlRoot("Report")]
    public class SettingsReportV2
    {
        public const string TitlePageKey = "TitlePage";
        public const string DeviceInformationKey = "DeviceInformation";
        public const string CertificateReferenceKey = "CertificateReference";
        public const string InstrumentConfigurationKey = "InstrumentConfiguration";
        public const string RemarksKey = "Remarks";
        public const string SignatureKey = "Signature";

        [XmlAttribute("DocumentType")]
        public string DocumentType { get; set; }

        [XmlElement("Section")]
        public List<SectionParameterSettings> ParameterSettingsSections { get; set; } = new List<SectionParameterSettings>();

        /// <summary>
        /// Fills the report anew from the settings report and the data around it.
        /// </summary>
        public void CreateReportV2FromSettingsReport(SettingsReport report, string documentTypeName, CertificateReferenceGroup certificateReferences,
            SettingsGroup instrumentConfiguration, string signature, Device deviceInformation, string remarks)
        {
            DocumentType = documentTypeName;
            ParameterSettingsSections = new List<SectionParameterSettings>
            {
                new SectionParameterSettings
                {
                    Key = TitlePageKey,
                    Label = documentTypeName,
                    OneColumnTable = new OneColumnTable { Key = "", Label = "", Column1Label = "", Items = new ObservableCollection<OneColumnRow>() }
                },
                new SectionParameterSettings
                {
                    Key = DeviceInformationKey,
                    Label = Text.DeviceInformation,
                    OneColumnTable = new OneColumnTable
                    {
                        Key = DeviceInformationKey,
                        Label = Text.DeviceInformation,
                        Column1Label = "",
                        Items = new ObservableCollection<OneColumnRow>
                        {
                            new OneColumnRow { Key = "ModelName", Label = Text.Model, Column1 = deviceInformation?.ModelName },
                            new OneColumnRow { Key = "SerialNumber", Label = Text.SerialNumber, Column1 = deviceInformation?.SerialNumber },
                            new OneColumnRow { Key = "CustomerId", Label = Text.Customer, Column1 = deviceInformation?.CustomerId }
                        }
                    }
                }
            };

            CopyCertificateReference(certificateReferences);

            foreach (SettingsGroup group in report.Groups)
            {
                ParameterSettingsSections.Add(CreateSection(group));
            }

            if (instrumentConfiguration != null && report.Groups.All(g => g.Key != instrumentConfiguration.Key))
            {
                ParameterSettingsSections.Add(CreateSection(instrumentConfiguration));
            }

            AddRemarksSection(remarks);
            ParameterSettingsSections.Add(new SectionParameterSettings
            {
                Key = SignatureKey,
                Label = Text.Signature,
                OneColumnTable = new OneColumnTable
                {
                    Key = SignatureKey,
                    Label = Text.Signature,
                    Column1Label = "",
                    Items = new ObservableCollection<OneColumnRow> { new OneColumnRow { Key = "SignatureFile", Label = "", Column1 = signature } }
                }
            });
        }

        /// <summary>
        /// The certificate references as the screen edits them; null without such a section.
        /// </summary>
        public CertificateReferenceGroup CopyCertificateReferenceSection()
        {
            CertificateReferenceTable table = FindSection(CertificateReferenceKey)?.CertRefTable;
            if (table == null)
            {
                return null;
            }

            return new CertificateReferenceGroup
            {
                Key = CertificateReferenceKey,
                Label = table.Label,
                IsEditable = true,
                Items = new ObservableCollection<CertificateReferenceItem>(table.Items.Select(row => new CertificateReferenceItem
                {
                    Key = row.Key,
                    CertificateType = row.Column1,
                    CertificateId = row.Column2,
                    ProfileUsed = row.Column3
                }))
            };
        }

        /// <summary>
        /// The instrument configuration as a settings group; null without such a section.
        /// </summary>
        public SettingsGroup CopyInstrumentConfigurationSection()
        {
            SectionParameterSettings section = FindSection(InstrumentConfigurationKey);
            ParameterSettingsTable table = section?.ParamSettingsTables.FirstOrDefault();
            if (table == null)
            {
                return null;
            }

            return new SettingsGroup
            {
                Key = section.Key,
                Label = section.Label,
                IsVisible = true,
                Items = new ObservableCollection<SettingsItem>(table.Items.Select(row => new SettingsItem
                {
                    Key = row.Key,
                    Label = row.Label,
                    ValueAsFound = row.Column1,
                    Value = row.Column2
                }))
            };
        }

        /// <summary>
        /// Takes the as-found values of the group's section into the group; with
        /// <paramref name="onlyEmptyValues"/> only where the group has none.
        /// </summary>
        public void CopySettingsReportV1_ParameterSettingsGroups(SettingsGroup group, bool onlyEmptyValues)
        {
            ParameterSettingsTable table = group == null ? null : FindSection(group.Key)?.ParamSettingsTables.FirstOrDefault();
            if (table?.Items == null)
            {
                return;
            }

            foreach (SettingsItem item in group.Items)
            {
                ParameterSettingsTableRow row = table.Items.FirstOrDefault(r => r.Key == item.Key);
                if (row != null && (!onlyEmptyValues || string.IsNullOrEmpty(item.ValueAsFound)))
                {
                    item.ValueAsFound = row.Column1;
                }
            }
        }

        /// <summary>
        /// Starts the as-left values from the as-found ones in every section but the listed.
        /// </summary>
        public void CopyAsFoundToAsLeftExcept(string[] sectionKeys)
        {
            foreach (SectionParameterSettings section in ParameterSettingsSections.Where(s => !sectionKeys.Contains(s.Key)))
            {
                foreach (ParameterSettingsTable table in section.ParamSettingsTables.Where(t => t.Items != null))
                {
                    table.CopyAsFoundToAsLeft();
                }
            }
        }

        /// <summary>
        /// A deep copy of the same type.
        /// </summary>
        public SettingsReportV2 CopyV2()
        {
            var serializer = new XmlSerializer(GetType());
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, this);
                stream.Position = 0;
                return (SettingsReportV2)serializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// Takes over the content of another report (e.g. one read from a file).
        /// </summary>
        public void CopyV2FromSource(SettingsReportV2 source)
        {
            SettingsReportV2 copy = source.CopyV2();
            DocumentType = copy.DocumentType;
            ParameterSettingsSections = copy.ParameterSettingsSections;
        }

        /// <summary>
        /// Replaces the certificate references; the non-empty ones are kept.
        /// </summary>
        public void CopyCertificateReference(CertificateReferenceGroup certificateReferences)
        {
            SectionParameterSettings section = FindSection(CertificateReferenceKey);
            if (section == null)
            {
                section = new SectionParameterSettings { Key = CertificateReferenceKey, Label = Text.Certificatereference };
                int index = ParameterSettingsSections.FindIndex(s => s.Key == DeviceInformationKey);
                ParameterSettingsSections.Insert(index + 1, section);
            }

            section.CertRefTable = new CertificateReferenceTable
            {
                Key = CertificateReferenceKey,
                Label = Text.Certificatereference,
                Column1Label = Text.CertificateType,
                Column2Label = Text.CertificateId,
                Column3Label = Text.ProfileUsed
            };

            if (certificateReferences?.Items == null)
            {
                return;
            }

            foreach (CertificateReferenceItem item in certificateReferences.Items.Where(i => !i.IsEmpty))
            {
                section.CertRefTable.Items.Add(new CertificateReferenceTableRow
                {
                    Key = item.Key,
                    Column1 = item.CertificateType,
                    Column2 = item.CertificateId,
                    Column3 = item.ProfileUsed
                });
            }
        }

        /// <summary>
        /// Writes the values of the settings report into the sections of its groups (adding
        /// missing sections); with <paramref name="compareAsFoundWithAsLeft"/> an as-left value that
        /// differs from the as-found value is marked red.
        /// </summary>
        public void CopySettingsReportV1_ParameterSettings(SettingsReport report, bool compareAsFoundWithAsLeft)
        {
            foreach (SettingsGroup group in report.Groups)
            {
                SectionParameterSettings section = FindSection(group.Key);
                SectionParameterSettings fresh = CreateSection(group);
                if (section == null)
                {
                    int index = ParameterSettingsSections.FindIndex(s => s.Key == RemarksKey || s.Key == SignatureKey);
                    ParameterSettingsSections.Insert(index < 0 ? ParameterSettingsSections.Count : index, fresh);
                    section = fresh;
                }
                else
                {
                    section.ParamSettingsTables = fresh.ParamSettingsTables;
                }

                if (!compareAsFoundWithAsLeft)
                {
                    continue;
                }

                foreach (ParameterSettingsTableRow row in section.ParamSettingsTables.SelectMany(t => t.Items))
                {
                    if (row.Column1 != row.Column2)
                    {
                        row.Column2R = "255";
                        row.Column2G = "0";
                        row.Column2B = "0";
                    }
                }
            }
        }

        /// <summary>
        /// Sets the remarks section (before the signature) to the text.
        /// </summary>
        public void AddRemarksSection(string remarks)
        {
            SectionParameterSettings section = FindSection(RemarksKey);
            if (section == null)
            {
                section = new SectionParameterSettings { Key = RemarksKey, Label = Text.Remarks };
                int index = ParameterSettingsSections.FindIndex(s => s.Key == SignatureKey);
                ParameterSettingsSections.Insert(index < 0 ? ParameterSettingsSections.Count : index, section);
            }

            section.OneColumnNoGridTable = new OneColumnTable
            {
                Key = RemarksKey,
                Label = Text.Remarks,
                Column1Label = "",
                Items = new ObservableCollection<OneColumnRow> { new OneColumnRow { Key = RemarksKey, Label = "", Column1 = remarks ?? string.Empty } }
            };
        }

        public string GetRemarks()
        {
            return FindSection(RemarksKey)?.OneColumnNoGridTable?.Items?.FirstOrDefault()?.Column1 ?? string.Empty;
        }

        /// <summary>
        /// Writes the procedure the report followed (as found, as left or both) on the title page.
        /// </summary>
        public virtual void UpdateProcedureSection(ReportMode modeReport)
        {
            OneColumnTable table = FindSection(TitlePageKey)?.OneColumnTable;
            if (table == null)
            {
                return;
            }

            table.Items = table.Items ?? new ObservableCollection<OneColumnRow>();
            table.Items.Clear();
            switch (modeReport)
            {
                case ReportMode.AsFound:
                case ReportMode.AsFoundOnly:
                    table.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = Text.ProcedureTextAsFoundOnly });
                    break;
                case ReportMode.AsFoundAndAsLeft:
                    table.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = Text.ProcedureTextAsFoundAndAsLeft });
                    break;
                case ReportMode.AsLeft:
                case ReportMode.AsLeftOnly:
                    table.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = Text.ProcedureTextAsLeftOnly });
                    break;
            }
        }

        protected SectionParameterSettings FindSection(string key)
        {
            return ParameterSettingsSections.Find(s => s.Key == key);
        }

        private static SectionParameterSettings CreateSection(SettingsGroup group)
        {
            return new SectionParameterSettings
            {
                Key = group.Key,
                Label = group.Label,
                ParamSettingsTables = new List<ParameterSettingsTable>
                {
                    new ParameterSettingsTable
                    {
                        Key = group.Key,
                        Label = group.Label,
                        Column1Label = Text.AsFound,
                        Column2Label = Text.AsLeft,
                        Items = new ObservableCollection<ParameterSettingsTableRow>(group.Items.Select(item => new ParameterSettingsTableRow
                        {
                            Key = item.Key,
                            Label = item.Label,
                            Column1 = item.ValueAsFound,
                            Column2 = item.Value
                        }))
                    }
                }
            };
        }
    }
}
