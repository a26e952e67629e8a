/*
 * Rebuilds the procedure text on the report's title page to fit the chosen report mode.
 * UpdateProcedureSection finds the TitlePage section and makes sure it has a one-column table. It
 * then empties the table and refills it with localized paragraphs separated by blank rows.
 */
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Report.SettingsReport;
using System.Xml.Serialization;


namespace PRIRONOR.Lars3.Balance.DaVinci.Report.SettingsReport
{
    /// <summary>
    /// Without this attribute, XmlSerializer would name the root element after the class,
    /// SettingsReportV2DaVinci; with it, the root element is Report.
    /// </summary>
    [XmlRoot("Report")]
    public class SettingsReportV2DaVinci : SettingsReportV2
    {
        public override void UpdateProcedureSection(ReportMode modeReport)
        {
            var procedureSection = ParameterSettingsSections.Find(s => s.Key == "TitlePage");
            // Find gives null when no section has the TitlePage key, and the report is then left
            // unchanged.
            if (procedureSection == null)
            {
                return;
            }

            if (procedureSection.OneColumnTable == null)
            {
                // A missing table is created with empty key and labels and an empty row
                // collection, so the rows below have somewhere to go.
                procedureSection.OneColumnTable = new OneColumnTable { Key = "", Label = "", Column1Label = "", Items = new System.Collections.ObjectModel.ObservableCollection<OneColumnRow>() };
            }

            // Clearing first means a second call, for example after a mode change, replaces the
            // text instead of appending another copy.
            procedureSection.OneColumnTable.Items.Clear();

            // Any mode other than these three, such as ResultsOnly, adds no rows, so the table
            // stays empty after the Clear.
            switch (modeReport)
            {
                case ReportMode.AsFoundOnly:
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = Text.ProcedureTextXPRXSRAsFoundOnly1 });
                    // Rows with an empty Column1 serve as blank lines between paragraphs. Every
                    // row shares the key ProcedureText, so only their position orders them.
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = "" });
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = Text.ProcedureTextXPRXSRAsFoundOnly2 });
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = "" });
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = Text.ProcedureTextXPRXSRAsFoundOnly3});
                    break;

                // This mode has four paragraphs and so seven rows; the other two modes have three
                // paragraphs and five rows.
                case ReportMode.AsFoundAndAsLeft:
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = Text.ProcedureTextXPRXSRAsFoundAndAsLeft1 });
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = "" });
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = Text.ProcedureTextXPRXSRAsFoundAndAsLeft2 });
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = "" });
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = Text.ProcedureTextXPRXSRAsFoundAndAsLeft3 });
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = "" });
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = Text.ProcedureTextXPRXSRAsFoundAndAsLeft4 });
                    break;

                case ReportMode.AsLeftOnly:
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = Text.ProcedureTextXPRXSRAsLeftOnly1 });
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = "" });
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = Text.ProcedureTextXPRXSRAsLeftOnly2 });
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = "" });
                    procedureSection.OneColumnTable.Items.Add(new OneColumnRow { Label = "", Key = "ProcedureText", Column1 = Text.ProcedureTextXPRXSRAsLeftOnly3});
                    break;
            }
        }

    }
}
