/*
 * Builds calibration report workbooks for four NineFocus module families from per-test XML result
 * documents, writes each one to a timestamped .xlsx file and returns its FileInfo. Each public
 * Create...Excel method reads its values through the injected XmlHelper, lays out one
 * "Calibration" worksheet from top to bottom, and saves before the package is disposed. A single
 * int row cursor is passed by ref into private layout helpers, which write at the cursor and
 * advance it. How far each caller skips after a helper therefore depends on where that helper
 * leaves the cursor. The two pH/Redox reports also read the SelectedDvm document, which must be
 * assigned before they are called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using OfficeOpenXml;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses
{
    /// <summary>
    /// Holds no state beyond the XmlHelper and SelectedDvm. Each call creates its own package and
    /// worksheet, so one instance can produce several reports one after another.
    /// </summary>
    public class ExcelHelper
    {
        /// <summary>
        /// Source of every value read from the XML documents. The constructor sets it once, and all
        /// four report builders use it.
        /// </summary>
        private XmlHelper _xmlHelper;
        /// <summary>
        /// Multimeter description that ReadDvmValues reads, only in CreateAmmPhRedoxIonExcel and
        /// CreateSbDesRedoxExcel. Callers assign it before those calls; the conductivity reports
        /// never touch it.
        /// </summary>
        public XDocument SelectedDvm;

        /// <summary>
        /// Stores the XmlHelper reference as given, without checking it, for use by every report
        /// method.
        /// </summary>
        public ExcelHelper(XmlHelper xmlHelper)
        {
            _xmlHelper = xmlHelper;
        }

        /// <summary>
        /// Builds the AMM conductivity report. xDocuments must hold AmmCondConductivityCalibration,
        /// AmmCondInternalNtc30kCalibration and AmmCondExternalNtc30kCalibration, or the Dictionary
        /// indexer throws KeyNotFoundException at the first missing lookup. The sections run in
        /// this order: title, device header, temperature-resistor kit, conductivity kit, As
        /// Found/Left marker, then the measured conductivity, internal NTC and external NTC tables.
        /// </summary>
        public FileInfo CreateAmmCondExcel(Dictionary<NineFocusTest, XDocument> xDocuments, string swVersion, NineFocusConstants.AsFoundAsLeftMode asFoundAsLeftMode)
        {
            // Serial number and module type both come from the conductivity document. The module
            // type goes into the file name and the serial number into the device header.
            string snr = _xmlHelper.ReadXmlParamInSection(xDocuments[NineFocusTest.AmmCondConductivityCalibration], "LarsModule", "snr");
            string moduleType = _xmlHelper.ReadXmlParam(xDocuments[NineFocusTest.AmmCondConductivityCalibration], "module_typ");
            //Create folder if it doesn't exist
            FileInfo excelFile = new FileInfo(CommonBaseConstants.NinefocusCalibrationExcelStoragePath + "\\Calibrate_" + moduleType +"_" + DateTime.Now.ToString("yyyy-MM-dd_HHmmss") + ".xlsx");
            // The file name is Calibrate_, the module type and the local time to the second, so
            // two reports for the same module type in the same second resolve to the same path.
            // DirectoryName is null only for a root path, in which case nothing is created.
            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(excelFile.DirectoryName) && excelFile.DirectoryName != null)
            {
                Directory.CreateDirectory(excelFile.DirectoryName);
            }

            // Create excel file and add the worksheets
            using (var excelPackage = new ExcelPackage(excelFile))
            {
                // The report has a single worksheet, and every write below goes to it using the
                // 1-based row and column indexes that EPPlus uses.
                ExcelWorksheet excelWorksheet = excelPackage.Workbook.Worksheets.Add("Calibration");

                // Cursor shared with the helpers by ref. Traced through: the title is on row 1 and
                // row becomes 3; the device header fills rows 3 to 5 and leaves row at 5; +2 puts
                // Test Equipment at 7; +2 puts the kit title at 9 and its entries at 10 to 12; +2
                // puts the certified-value header at 14, with data from 15.
                int row = 1; // start row

                // Create Header
                excelWorksheet.Cells[row, 1].Value = "Calibration NineFocus AMM cond";
                // Merges columns A to F of the title row so the large title can span them. The
                // bold and size settings go only on the anchor cell in column 1.
                excelWorksheet.Cells[row, 1, row, 6].Merge = true;
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                excelWorksheet.Cells[row, 1].Style.Font.Size = 16;
                // Adding two leaves one blank row, because the cursor still points at the row just
                // written.
                row = row + 2;

                // CreateDeviceHeader leaves row on its last written line (Firmware Version), which
                // is why +2 follows rather than +1.
                CreateDeviceHeader(excelWorksheet, ref row, snr, swVersion);
                row = row + 2;

                excelWorksheet.Cells[row, 1].Value = "Test Equipment";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                excelWorksheet.Cells[row, 1].Style.Font.Size = 16;
                row = row + 2;

                // The temperature-resistor kit data comes from the internal NTC document.
                // Designations and certified values are read from its ToolBoxValues record as two
                // lists that CreateValuesEntries pairs by index.
                List<string> resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmCondInternalNtc30kCalibration], "ToolBoxValues", "resistor_designation");
                List<string> certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmCondInternalNtc30kCalibration], "ToolBoxValues", "certified_value");
                // ReadToolBoxValues must yield at least five strings, in the order the layout
                // helper places them: manufacturer, certificate number, model, certificate date
                // and serial number.
                List<string> toolBoxEntries = _xmlHelper.ReadToolBoxValues(xDocuments[NineFocusTest.AmmCondInternalNtc30kCalibration]);

                excelWorksheet.Cells[row, 1].Value = "Meter Calibration Kit (Temperature Resistors)";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                row++;

                // Like the device header, this helper leaves row on its last line (Serial Number),
                // hence the +2 that follows.
                CreateToolBoxValueEntries(excelWorksheet, ref row, toolBoxEntries);
                row = row + 2;

                // Unlike the other helpers, CreateValuesEntries leaves row one past its last data
                // row, so the single row++ after it gives exactly one blank line.
                CreateValuesEntries(excelWorksheet, ref row, resistorDesignation, certifiedValue, "Designation", "Certified value [Ω]");

                row++;

                // The same variables are reused for the conductivity kit, now read from the
                // conductivity document instead of the NTC one.
                resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmCondConductivityCalibration], "ToolBoxValues", "resistor_designation");
                certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmCondConductivityCalibration], "ToolBoxValues", "certified_value");
                toolBoxEntries = _xmlHelper.ReadToolBoxValues(xDocuments[NineFocusTest.AmmCondConductivityCalibration]);

                excelWorksheet.Cells[row, 1].Value = "Seven Conductivity/ISFET Kit";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                row++;

                CreateToolBoxValueEntries(excelWorksheet, ref row, toolBoxEntries);
                row = row + 2;

                CreateValuesEntries(excelWorksheet, ref row, resistorDesignation, certifiedValue, "Designation", "Certified value [Ω]");

                row = row + 2;

                excelWorksheet.Cells[row, 1].Value = "As Found/Left";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;

                // Only AsLeft prints "As Left"; every other mode value prints "As Found".
                if (asFoundAsLeftMode == NineFocusConstants.AsFoundAsLeftMode.AsLeft)
                {
                    excelWorksheet.Cells[row, 2].Value = "As Left";
                }
                else
                {
                    excelWorksheet.Cells[row, 2].Value = "As Found";
                }
                row = row + 2;

                excelWorksheet.Cells[row, 1].Value = "Conductivity resistance input";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;

                row++;
                // In this table the label column holds nominal_value from
                // LarsCalibrationResParameters and the value column holds measured_value from
                // LarsCalibrationResTestPoint. The two records are paired purely by position, so
                // entry i of one sits beside entry i of the other.
                resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmCondConductivityCalibration], "LarsCalibrationResParameters", "nominal_value");
                certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmCondConductivityCalibration], "LarsCalibrationResTestPoint", "measured_value");

                CreateValuesEntries(excelWorksheet, ref row, resistorDesignation, certifiedValue, "Nominal value [Ω]", "Measured value [Ω]");

                row++;

                excelWorksheet.Cells[row, 1].Value = "Temperature NTC 30 kOhm sensor input - internal";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;

                row++;

                // The internal and external NTC tables read the same record names; only the source
                // document differs.
                resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmCondInternalNtc30kCalibration], "LarsCalibrationTempParameters", "nominal_value");
                certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmCondInternalNtc30kCalibration], "LarsCalibrationTempTestPoint", "measured_value");

                CreateValuesEntries(excelWorksheet, ref row, resistorDesignation, certifiedValue, "Designation [°C]", "Measured value [°C]");

                row++;

                excelWorksheet.Cells[row, 1].Value = "Temperature NTC 30 kOhm sensor input - external";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;

                row++;

                resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmCondExternalNtc30kCalibration], "LarsCalibrationTempParameters", "nominal_value");
                certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmCondExternalNtc30kCalibration], "LarsCalibrationTempTestPoint", "measured_value");

                CreateValuesEntries(excelWorksheet, ref row, resistorDesignation, certifiedValue, "Designation [°C]", "Measured value [°C]");

                // Dimension spans every written cell from A1 to the last used row and column, so
                // all columns are sized to their content. It is non-null here because the title
                // was written.
                excelWorksheet.Cells[excelWorksheet.Dimension.Address].AutoFitColumns();

                // Save excel file
                excelPackage.Save();
                // Save has already written the file. Returning inside the using block disposes the
                // package only after the FileInfo has been taken as the return value.
                return excelFile;
            }
        }

        /// <summary>
        /// Same layout as CreateAmmCondExcel, but with a single NTC table instead of internal and
        /// external ones. xDocuments must contain SbDesCondConductivityCalibration and
        /// SbDesCondNtc30kCalibration.
        /// </summary>
        public FileInfo CreateSbDesCondExcel(Dictionary<NineFocusTest, XDocument> xDocuments, string swVersion, NineFocusConstants.AsFoundAsLeftMode asFoundAsLeftMode)
        {
            string snr = _xmlHelper.ReadXmlParamInSection(xDocuments[NineFocusTest.SbDesCondConductivityCalibration], "LarsModule", "snr");
            string moduleType = _xmlHelper.ReadXmlParam(xDocuments[NineFocusTest.SbDesCondConductivityCalibration], "module_typ");
            //Create folder if it doesn't exist
            FileInfo excelFile = new FileInfo(CommonBaseConstants.NinefocusCalibrationExcelStoragePath + "\\Calibrate_" + moduleType + "_" + DateTime.Now.ToString("yyyy-MM-dd_HHmmss") + ".xlsx");
            if (!Directory.Exists(excelFile.DirectoryName) && excelFile.DirectoryName != null)
            {
                Directory.CreateDirectory(excelFile.DirectoryName);
            }

            // Create excel file and add the worksheets
            using (var excelPackage = new ExcelPackage(excelFile))
            {
                ExcelWorksheet excelWorksheet = excelPackage.Workbook.Worksheets.Add("Calibration");

                int row = 1; // start row

                // Create Header
                excelWorksheet.Cells[row, 1].Value = "Calibration NineFocus Signal Bridge DES cond";
                excelWorksheet.Cells[row, 1, row, 6].Merge = true;
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                excelWorksheet.Cells[row, 1].Style.Font.Size = 16;
                row = row + 2;

                CreateDeviceHeader(excelWorksheet, ref row, snr, swVersion);
                row = row + 2;

                excelWorksheet.Cells[row, 1].Value = "Test Equipment";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                excelWorksheet.Cells[row, 1].Style.Font.Size = 16;
                row = row + 2;

                // As in the AMM variant, the temperature kit comes from the NTC document and the
                // conductivity kit, read next, from the conductivity document.
                List<string> resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.SbDesCondNtc30kCalibration], "ToolBoxValues", "resistor_designation");
                List<string> certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.SbDesCondNtc30kCalibration], "ToolBoxValues", "certified_value");
                List<string> toolBoxEntries = _xmlHelper.ReadToolBoxValues(xDocuments[NineFocusTest.SbDesCondNtc30kCalibration]);

                excelWorksheet.Cells[row, 1].Value = "Meter Calibration Kit (Temperature Resistors)";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                row++;

                CreateToolBoxValueEntries(excelWorksheet, ref row, toolBoxEntries);
                row = row + 2;

                CreateValuesEntries(excelWorksheet, ref row, resistorDesignation, certifiedValue, "Designation", "Certified value [Ω]");

                row++;

                resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.SbDesCondConductivityCalibration], "ToolBoxValues", "resistor_designation");
                certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.SbDesCondConductivityCalibration], "ToolBoxValues", "certified_value");
                toolBoxEntries = _xmlHelper.ReadToolBoxValues(xDocuments[NineFocusTest.SbDesCondConductivityCalibration]);

                excelWorksheet.Cells[row, 1].Value = "Seven Conductivity/ISFET Kit";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                row++;

                CreateToolBoxValueEntries(excelWorksheet, ref row, toolBoxEntries);
                row = row + 2;

                CreateValuesEntries(excelWorksheet, ref row, resistorDesignation, certifiedValue, "Designation", "Certified value [Ω]");

                row = row + 2;

                excelWorksheet.Cells[row, 1].Value = "As Found/Left";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;

                if (asFoundAsLeftMode == NineFocusConstants.AsFoundAsLeftMode.AsLeft)
                {
                    excelWorksheet.Cells[row, 2].Value = "As Left";
                }
                else
                {
                    excelWorksheet.Cells[row, 2].Value = "As Found";
                }
                row = row + 2;

                excelWorksheet.Cells[row, 1].Value = "Conductivity resistance input";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;

                row++;
                resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.SbDesCondConductivityCalibration], "LarsCalibrationResParameters", "nominal_value");
                certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.SbDesCondConductivityCalibration], "LarsCalibrationResTestPoint", "measured_value");

                CreateValuesEntries(excelWorksheet, ref row, resistorDesignation, certifiedValue, "Nominal value [Ω]", "Measured value [Ω]");

                row++;

                excelWorksheet.Cells[row, 1].Value = "Temperature NTC 30 kOhm sensor input";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;

                row++;

                resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.SbDesCondNtc30kCalibration], "LarsCalibrationTempParameters", "nominal_value");
                certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.SbDesCondNtc30kCalibration], "LarsCalibrationTempTestPoint", "measured_value");

                CreateValuesEntries(excelWorksheet, ref row, resistorDesignation, certifiedValue, "Designation [°C]", "Measured value [°C]");

                excelWorksheet.Cells[excelWorksheet.Dimension.Address].AutoFitColumns();

                // Save excel file
                excelPackage.Save();
                return excelFile;
            }
        }

        /// <summary>
        /// pH/Redox/Ion report. It needs AmmPhRedoxIonPhMvCalibration,
        /// AmmPhRedoxIonNtc30kCalibration and AmmPhRedoxIonPt1000Calibration in xDocuments, and
        /// SelectedDvm assigned for the multimeter block. It adds a three-column mV table, a single
        /// high-impedance row, and both NTC and Pt1000 temperature tables.
        /// </summary>
        public FileInfo CreateAmmPhRedoxIonExcel(Dictionary<NineFocusTest, XDocument> xDocuments, string swVersion, NineFocusConstants.AsFoundAsLeftMode asFoundAsLeftMode)
        {
            string snr = _xmlHelper.ReadXmlParamInSection(xDocuments[NineFocusTest.AmmPhRedoxIonPhMvCalibration], "LarsModule", "snr");
            string moduleType = _xmlHelper.ReadXmlParam(xDocuments[NineFocusTest.AmmPhRedoxIonPhMvCalibration], "module_typ");
            //Create folder if it doesn't exist
            FileInfo excelFile = new FileInfo(CommonBaseConstants.NinefocusCalibrationExcelStoragePath + "\\Calibrate_" + moduleType + "_" + DateTime.Now.ToString("yyyy-MM-dd_HHmmss") + ".xlsx");
            if (!Directory.Exists(excelFile.DirectoryName) && excelFile.DirectoryName != null)
            {
                Directory.CreateDirectory(excelFile.DirectoryName);
            }

            // Create excel file and add the worksheets
            using (var excelPackage = new ExcelPackage(excelFile))
            {
                ExcelWorksheet excelWorksheet = excelPackage.Workbook.Worksheets.Add("Calibration");

                int row = 1; // start row

                // Create Header
                excelWorksheet.Cells[row, 1].Value = "Calibration NineFocus AMM pH / Redox / Ion";
                excelWorksheet.Cells[row, 1, row, 6].Merge = true;
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                excelWorksheet.Cells[row, 1].Style.Font.Size = 16;
                row = row + 2;

                CreateDeviceHeader(excelWorksheet, ref row, snr, swVersion);
                row = row + 2;

                excelWorksheet.Cells[row, 1].Value = "Test Equipment";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                excelWorksheet.Cells[row, 1].Style.Font.Size = 16;
                row = row + 2;

                excelWorksheet.Cells[row, 1].Value = "Digital Multimeter";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                row++;

                // The multimeter block is read from SelectedDvm, not from xDocuments.
                // ReadDvmValues must return at least five strings for CreateDvm.
                var dvmValues = _xmlHelper.ReadDvmValues(SelectedDvm);

                CreateDvm(excelWorksheet, ref row, dvmValues);
                row = row + 2;

                List<string> resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmPhRedoxIonNtc30kCalibration], "ToolBoxValues", "resistor_designation");
                List<string> certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmPhRedoxIonNtc30kCalibration], "ToolBoxValues", "certified_value");
                List<string> toolBoxEntries = _xmlHelper.ReadToolBoxValues(xDocuments[NineFocusTest.AmmPhRedoxIonNtc30kCalibration]);

                excelWorksheet.Cells[row, 1].Value = "Meter Calibration Kit (Temperature Resistors)";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                row++;

                CreateToolBoxValueEntries(excelWorksheet, ref row, toolBoxEntries);
                row = row + 2;

                // No row++ follows this call, so the Pt1000 resistors written next continue
                // directly under the NTC resistors in the same two-column table.
                CreateValuesEntries(excelWorksheet, ref row, resistorDesignation, certifiedValue, "Designation", "Certified value [Ω]");

                resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmPhRedoxIonPt1000Calibration], "ToolBoxValues", "resistor_designation");
                certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmPhRedoxIonPt1000Calibration], "ToolBoxValues", "certified_value");

                // Empty headers make CreateValuesEntries skip its header row. For example, if the
                // NTC data ended on row 20, row is 21 and the first Pt1000 resistor lands on row
                // 21.
                CreateValuesEntries(excelWorksheet, ref row, resistorDesignation, certifiedValue, "", "");

                // This single row++ puts one blank row between the combined resistor table and the
                // As Found/Left line.
                row++;

                excelWorksheet.Cells[row, 1].Value = "As Found/Left";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;

                if (asFoundAsLeftMode == NineFocusConstants.AsFoundAsLeftMode.AsLeft)
                {
                    excelWorksheet.Cells[row, 2].Value = "As Left";
                }
                else
                {
                    excelWorksheet.Cells[row, 2].Value = "As Found";
                }
                row = row + 2;

                excelWorksheet.Cells[row, 1].Value = "pH/mV sensor input";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;

                row++;

                // Three lists come from the mV records: nominal_value as labels, measured_value
                // under the Certified value header and dmm_value under the Measured value header,
                // matching the headers passed to the writer below.
                resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmPhRedoxIonPhMvCalibration], "LarsCalibrationmVParameters", "nominal_value");
                certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmPhRedoxIonPhMvCalibration], "LarsCalibrationmVTestPoint", "measured_value");
                var dmmValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmPhRedoxIonPhMvCalibration], "LarsCalibrationmVTestPoint", "dmm_value");

                // The final entry of each list is dropped before sorting. Each list needs at least
                // one entry, since RemoveAt(-1) on an empty list throws
                // ArgumentOutOfRangeException.
                resistorDesignation.RemoveAt(resistorDesignation.Count - 1);
                certifiedValue.RemoveAt(certifiedValue.Count - 1);
                dmmValue.RemoveAt(dmmValue.Count - 1);

                // AnchorStringComparer is given nine mV anchor values, from -1900 to 1900, and is
                // then used to order each string list.
                var comparer = new AnchorStringComparer(new List<double> { -1900, -1000, -500, -180, 0, 180, 500, 1000, 1900 });
                // Each list is sorted on its own with the same comparer. The rows are then paired
                // by their positions after sorting, not by their original record order.
                resistorDesignation.Sort(comparer);
                certifiedValue.Sort(comparer);
                dmmValue.Sort(comparer);

                // The labels list decides the row count; the two value lists must be at least as
                // long.
                CreateValuesEntriesThreeParameters(excelWorksheet, ref row, resistorDesignation, certifiedValue, dmmValue, "Nominal value [mV]", "Certified value [mV]", "Measured value [mV]");

                row++;

                excelWorksheet.Cells[row, 1].Value = "High Impedance";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                row++;

                // The high-impedance block writes its own header and exactly one data row. Both
                // values come from dedicated XmlHelper getters on the pH/mV document.
                excelWorksheet.Cells[row, 1].Value = "Nominal value [mV]";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                excelWorksheet.Cells[row, 2].Value = "Measured value [mV]";
                excelWorksheet.Cells[row, 2].Style.Font.Bold = true;
                row++;

                excelWorksheet.Cells[row, 1].Value = _xmlHelper.GetHighImpedanceNominalValue(xDocuments[NineFocusTest.AmmPhRedoxIonPhMvCalibration]);
                excelWorksheet.Cells[row, 2].Value = _xmlHelper.GetHighImpedanceMeasuredValue(xDocuments[NineFocusTest.AmmPhRedoxIonPhMvCalibration]);

                // Adding two leaves one blank line, because row still points at the high-impedance
                // data row.
                row = row + 2;

                excelWorksheet.Cells[row, 1].Value = "Temperature NTC 30 kOhm sensor input";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;

                row++;

                resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmPhRedoxIonNtc30kCalibration], "LarsCalibrationTempParameters", "nominal_value");
                certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmPhRedoxIonNtc30kCalibration], "LarsCalibrationTempTestPoint", "measured_value");

                CreateValuesEntries(excelWorksheet, ref row, resistorDesignation, certifiedValue, "Designation [°C]", "Measured value [°C]");

                row++;

                excelWorksheet.Cells[row, 1].Value = "Temperature Pt1000 sensor input";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;

                row++;

                resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmPhRedoxIonPt1000Calibration], "LarsCalibrationTempParameters", "nominal_value");
                certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.AmmPhRedoxIonPt1000Calibration], "LarsCalibrationTempTestPoint", "measured_value");

                CreateValuesEntries(excelWorksheet, ref row, resistorDesignation, certifiedValue, "Designation [°C]", "Measured value [°C]");

                excelWorksheet.Cells[excelWorksheet.Dimension.Address].AutoFitColumns();

                // Save excel file
                excelPackage.Save();
                return excelFile;
            }
        }

        /// <summary>
        /// Same structure as CreateAmmPhRedoxIonExcel, but without the Pt1000 kit rows and the
        /// Pt1000 table. It needs SbDesPhRedoxPhMvCalibration and SbDesPhRedoxNtc30kCalibration in
        /// xDocuments, plus SelectedDvm.
        /// </summary>
        public FileInfo CreateSbDesRedoxExcel(Dictionary<NineFocusTest, XDocument> xDocuments, string swVersion, NineFocusConstants.AsFoundAsLeftMode asFoundAsLeftMode)
        {
            string snr = _xmlHelper.ReadXmlParamInSection(xDocuments[NineFocusTest.SbDesPhRedoxPhMvCalibration], "LarsModule", "snr");
            string moduleType = _xmlHelper.ReadXmlParam(xDocuments[NineFocusTest.SbDesPhRedoxPhMvCalibration], "module_typ");
            //Create folder if it doesn't exist
            FileInfo excelFile = new FileInfo(CommonBaseConstants.NinefocusCalibrationExcelStoragePath + "\\Calibrate_" + moduleType + "_" + DateTime.Now.ToString("yyyy-MM-dd_HHmmss") + ".xlsx");
            if (!Directory.Exists(excelFile.DirectoryName) && excelFile.DirectoryName != null)
            {
                Directory.CreateDirectory(excelFile.DirectoryName);
            }

            // Create excel file and add the worksheets
            using (var excelPackage = new ExcelPackage(excelFile))
            {
                ExcelWorksheet excelWorksheet = excelPackage.Workbook.Worksheets.Add("Calibration");

                int row = 1; // start row

                // Create Header
                excelWorksheet.Cells[row, 1].Value = "Calibration NineFocus Signal Bridge DES pH / Redox";
                excelWorksheet.Cells[row, 1, row, 6].Merge = true;
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                excelWorksheet.Cells[row, 1].Style.Font.Size = 16;
                row = row + 2;

                CreateDeviceHeader(excelWorksheet, ref row, snr, swVersion);
                row = row + 2;

                excelWorksheet.Cells[row, 1].Value = "Test Equipment";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                excelWorksheet.Cells[row, 1].Style.Font.Size = 16;
                row = row + 2;

                excelWorksheet.Cells[row, 1].Value = "Digital Multimeter";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                row++;

                // As in the AMM pH report, SelectedDvm must already be assigned when this line
                // runs.
                var dvmValues = _xmlHelper.ReadDvmValues(SelectedDvm);

                CreateDvm(excelWorksheet, ref row, dvmValues);
                row = row + 2;

                List<string> resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.SbDesPhRedoxNtc30kCalibration], "ToolBoxValues", "resistor_designation");
                List<string> certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.SbDesPhRedoxNtc30kCalibration], "ToolBoxValues", "certified_value");
                List<string> toolBoxEntries = _xmlHelper.ReadToolBoxValues(xDocuments[NineFocusTest.SbDesPhRedoxNtc30kCalibration]);

                excelWorksheet.Cells[row, 1].Value = "Meter Calibration Kit (Temperature Resistors)";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                row++;

                CreateToolBoxValueEntries(excelWorksheet, ref row, toolBoxEntries);
                row = row + 2;

                CreateValuesEntries(excelWorksheet, ref row, resistorDesignation, certifiedValue, "Designation", "Certified value [Ω]");

                // A single row++ is enough here, because CreateValuesEntries already left row
                // below its last entry.
                row++;

                excelWorksheet.Cells[row, 1].Value = "As Found/Left";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;

                if (asFoundAsLeftMode == NineFocusConstants.AsFoundAsLeftMode.AsLeft)
                {
                    excelWorksheet.Cells[row, 2].Value = "As Left";
                }
                else
                {
                    excelWorksheet.Cells[row, 2].Value = "As Found";
                }
                row = row + 2;

                excelWorksheet.Cells[row, 1].Value = "pH/mV sensor input";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;

                row++;

                resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.SbDesPhRedoxPhMvCalibration], "LarsCalibrationmVParameters", "nominal_value");
                certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.SbDesPhRedoxPhMvCalibration], "LarsCalibrationmVTestPoint", "measured_value");
                var dmmValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.SbDesPhRedoxPhMvCalibration], "LarsCalibrationmVTestPoint", "dmm_value");

                // Same trimming and anchor ordering as the AMM pH report, applied to the Signal
                // Bridge mV records.
                resistorDesignation.RemoveAt(resistorDesignation.Count - 1);
                certifiedValue.RemoveAt(certifiedValue.Count - 1);
                dmmValue.RemoveAt(dmmValue.Count - 1);

                var comparer = new AnchorStringComparer(new List<double> { -1900, -1000, -500, -180, 0, 180, 500, 1000, 1900 });
                resistorDesignation.Sort(comparer);
                certifiedValue.Sort(comparer);
                dmmValue.Sort(comparer);

                CreateValuesEntriesThreeParameters(excelWorksheet, ref row, resistorDesignation, certifiedValue, dmmValue, "Nominal value [mV]", "Certified value [mV]", "Measured value [mV]");

                row++;

                excelWorksheet.Cells[row, 1].Value = "High Impedance";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                row++;

                excelWorksheet.Cells[row, 1].Value = "Nominal value [mV]";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;
                excelWorksheet.Cells[row, 2].Value = "Measured value [mV]";
                excelWorksheet.Cells[row, 2].Style.Font.Bold = true;
                row++;

                excelWorksheet.Cells[row, 1].Value = _xmlHelper.GetHighImpedanceNominalValue(xDocuments[NineFocusTest.SbDesPhRedoxPhMvCalibration]);
                excelWorksheet.Cells[row, 2].Value = _xmlHelper.GetHighImpedanceMeasuredValue(xDocuments[NineFocusTest.SbDesPhRedoxPhMvCalibration]);

                row = row + 2;

                excelWorksheet.Cells[row, 1].Value = "Temperature NTC 30 kOhm sensor input";
                excelWorksheet.Cells[row, 1].Style.Font.Bold = true;

                row++;

                resistorDesignation = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.SbDesPhRedoxNtc30kCalibration], "LarsCalibrationTempParameters", "nominal_value");
                certifiedValue = _xmlHelper.GetAllValuesFromRecord(xDocuments[NineFocusTest.SbDesPhRedoxNtc30kCalibration], "LarsCalibrationTempTestPoint", "measured_value");

                CreateValuesEntries(excelWorksheet, ref row, resistorDesignation, certifiedValue, "Designation [°C]", "Measured value [°C]");

                excelWorksheet.Cells[excelWorksheet.Dimension.Address].AutoFitColumns();

                // Save excel file
                excelPackage.Save();
                return excelFile;
            }
        }


        /// <summary>
        /// Create NineFocus Device Header
        ///
        ///   1    |    2    |   3    |    4   | 5 | 6
        /// --------------------------------------------
        /// Measuring device      |        |        |   |
        /// Serial Number  | snr   |        |        |   | 
        /// Firmware Version | 1.0.0 |      |        |   | 
        /// 
        /// </summary>
        /// <param name="ws">Worksheet</param>
        /// <param name="row">Current Row</param>
        /// <param name="serialNumber">serialNumber</param>
        /// <param name="swVersion">SW version</param>
        private void CreateDeviceHeader(ExcelWorksheet ws, ref int row, string serialNumber, string swVersion)
        {
            // Writes three rows starting at row and leaves row on the Firmware Version line, so
            // the caller adds its own spacing. Entering with row 3, it writes rows 3, 4 and 5 and
            // returns with row set to 5.
            ws.Cells[row, 1].Value = "Measuring device";
            ws.Cells[row, 1].Style.Font.Bold = true;
            ws.Cells[row, 1].Style.Font.Size = 16;
            row = row + 1;

            ws.Cells[row, 1].Value = "Serial Number";
            ws.Cells[row, 2].Value = serialNumber;
            row = row + 1;

            ws.Cells[row, 1].Value = "Firmware Version";
            ws.Cells[row, 2].Value = swVersion;
        }


        /// <summary>
        /// Create Meter calibration kit entries
        ///
        ///   1    |    2    |   3    |    4   | 5 | 6
        /// --------------------------------------------
        /// Manufacturer     | manufacturer   | Certificate Number | certificate |        |   | 
        /// Model | model | Date of Certificate | date |      |        | 
        /// Serial number | serial |        |        |   |      | 
        /// 
        /// </summary>
        /// <param name="ws">Worksheet</param>
        /// <param name="row">current row</param>
        /// <param name="toolBoxValues">List of toolBox values</param>
        private void CreateToolBoxValueEntries(ExcelWorksheet ws, ref int row, List<string> toolBoxValues)
        {
            // Reads positions 0 to 4. Fewer than five entries makes ElementAt throw
            // ArgumentOutOfRangeException, and any extra entries are ignored. Row is left on the
            // Serial Number line.
            ws.Cells[row, 1].Value = "Manufacturer";
            ws.Cells[row, 2].Value = toolBoxValues.ElementAt(0);
            ws.Cells[row, 3].Value = "Certificate Number";
            ws.Cells[row, 4].Value = toolBoxValues.ElementAt(1);
            row = row + 1;

            ws.Cells[row, 1].Value = "Model";
            ws.Cells[row, 2].Value = toolBoxValues.ElementAt(2);
            ws.Cells[row, 3].Value = "Date of Certificate";
            ws.Cells[row, 4].Value = toolBoxValues.ElementAt(3);
            row = row + 1;

            ws.Cells[row, 1].Value = "Serial Number";
            ws.Cells[row, 2].Value = toolBoxValues.ElementAt(4);
        }

        /// <summary>
        /// Three-column version of CreateValuesEntries. The header row is written only when
        /// labelHeader and valueHeader are both non-empty; valueHeader2 is not checked. Each label
        /// yields one row holding values[i] and values2[i], so both lists must be at least as long
        /// as labels. On return, row is one past the last data row; with no labels and no header
        /// row, it is unchanged.
        /// </summary>
        private void CreateValuesEntriesThreeParameters(ExcelWorksheet ws, ref int row, List<string> labels,
            List<string> values, List<string> values2, string labelHeader, string valueHeader, string valueHeader2)
        {
            if ((labelHeader != "") && (valueHeader != ""))
            {
                ws.Cells[row, 1].Value = labelHeader;
                ws.Cells[row, 1].Style.Font.Bold = true;
                ws.Cells[row, 2].Value = valueHeader;
                ws.Cells[row, 2].Style.Font.Bold = true;
                ws.Cells[row, 3].Value = valueHeader2;
                ws.Cells[row, 3].Style.Font.Bold = true;
                row = row + 1;
            }
            // i tracks the current label's position so the matching entries can be fetched from
            // the value lists.
            int i = 0;
            foreach (string label in labels)
            {
                ws.Cells[row, 1].Value = label;
                ws.Cells[row, 2].Value = values.ElementAt(i);
                ws.Cells[row, 3].Value = values2.ElementAt(i);
                row = row + 1;
                i++;
            }
        }

        /// <summary>
        /// Writes an optional bold two-column header, then one row per label with values[i] beside
        /// it. If values is shorter than labels, ElementAt throws; extra values are ignored. Row
        /// ends one past the last written row. For example, starting at 14 with three labels, the
        /// header goes on 14, data on 15 to 17, and row returns as 18.
        /// </summary>
        private void CreateValuesEntries(ExcelWorksheet ws, ref int row, List<string> labels, List<string> values, string labelHeader, string valueHeader)
        {
            // Both headers must be non-empty for a header row to appear. If even one is empty, the
            // header row is skipped and the cursor does not move before the data.
            if ((labelHeader != "") && (valueHeader != ""))
            {
                ws.Cells[row, 1].Value = labelHeader;
                ws.Cells[row, 1].Style.Font.Bold = true;
                ws.Cells[row, 2].Value = valueHeader;
                ws.Cells[row, 2].Style.Font.Bold = true;
                row = row + 1;
            }
            int i = 0;
            foreach (string label in labels)
            {
                ws.Cells[row, 1].Value = label;
                ws.Cells[row, 2].Value = values.ElementAt(i);
                row = row + 1;
                i++;
            }
        }

        /// <summary>
        /// Same five-slot layout as CreateToolBoxValueEntries, applied to the multimeter
        /// description. dvmValues needs at least five entries, and row is left on the Serial Number
        /// line.
        /// </summary>
        private void CreateDvm(ExcelWorksheet ws, ref int row, List<string> dvmValues)
        {
            ws.Cells[row, 1].Value = "Manufacturer";
            ws.Cells[row, 2].Value = dvmValues.ElementAt(0);
            ws.Cells[row, 3].Value = "Certificate Number";
            ws.Cells[row, 4].Value = dvmValues.ElementAt(1);
            row = row + 1;

            ws.Cells[row, 1].Value = "Model";
            ws.Cells[row, 2].Value = dvmValues.ElementAt(2);
            ws.Cells[row, 3].Value = "Date of Certificate";
            ws.Cells[row, 4].Value = dvmValues.ElementAt(3);
            row = row + 1;

            ws.Cells[row, 1].Value = "Serial Number";
            ws.Cells[row, 2].Value = dvmValues.ElementAt(4);
        }
    }
}
