/*
 * Drives the DSens calibration on top of the calibration base activity. It requires both a
 * resistor box and a multimeter, saves the chosen pair into a pdkdb input file, runs the method
 * through the DSens executor, and exports the formatted result to an Excel workbook.
 * SaveSelectedTools must run first, because it caches the selected tools in fields that
 * ExecuteMethod and the export both read. CreateResultFileExport builds the workbook on a worker
 * thread and then stores the saved file's path on the matching checklist test item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Calibration.DSens
{
    /// <summary>
    /// Use this implementation if you are going to use the calibration tools with the ChecklistBase,
    /// Meaning you want the instructions and controlling of the calibration to be through the device screen
    /// </summary>
    public class DSensCalibrationActivity : CalibrationBaseActivity
    {
        /// <summary>
        /// Kept for the device serial number printed in the Excel export; the base class also
        /// receives it.
        /// </summary>
        private readonly ICore _core;
        /// <summary>
        /// Held as the DSens-specific interface so ExecuteMethod can reach the overload that takes
        /// the measurement tools.
        /// </summary>
        private readonly IDSensCalibrationMethodExecutor _methodExecutor;

        /// <summary>
        /// The selected tools cached by SaveSelectedTools. Both stay null until it runs, and both
        /// are read by ExecuteMethod and CreateExcelExportFile.
        /// </summary>
        private MultiMeterData _multiMeterData;
        private ResistorBoxData _resistorBoxData;

        public override string ActivityNameTextId => "Aquarius:CalibrateDSensTitle";

        protected override ModuleType ModuleType => ModuleType.DSens;

        protected override AquariusTest TestType => AquariusTest.DSensCalibration;

        /// <summary>
        /// Folder for the saved tool selection; SaveSelectedTools creates it if it is missing.
        /// </summary>
        private string _path => CommonBaseConstants.CertificateExportStoragePath;

        /// <summary>
        /// Full path of the pdkdb input file that SaveSelectedTools writes.
        /// </summary>
        private string _fullPath => Path.Combine(_path, AquariusConstants.DSensCalibrationInputFileName);

        /// <summary>
        /// Folder from which the method's result file is read when building the Excel export.
        /// </summary>
        private string _resultPath => CommonBaseConstants.CertificateTempPath;

        protected override ICollection<CalibrationToolType> CalibrationTools
        {
            get
            {
                // A new collection is built on each read, so a caller that changes it does not
                // affect later reads.
                return new System.Collections.ObjectModel.Collection<CalibrationToolType>()
                {
                    CalibrationToolType.ResistorBox,
                    CalibrationToolType.MultiMeter,
                };
            }
        }

        public override bool CalibrationToolsAreSelected
        {
            get
            {
                // Both tools are required here; SomeCalibrationToolsAreSelected below accepts
                // either one.
                return CalibrationToolsDataList.ResistorBoxDataList.IsResistorBoxSelected
                       && CalibrationToolsDataList.MultiMeterDataList.IsMultiMeterSelected;
            }
        }

        public override bool SomeCalibrationToolsAreSelected
        {
            get
            {
                // True when at least one of the two tools is chosen, including when only one is.
                return CalibrationToolsDataList.ResistorBoxDataList.IsResistorBoxSelected
                       || CalibrationToolsDataList.MultiMeterDataList.IsMultiMeterSelected;
            }
        }

        public DSensCalibrationActivity(
            ICalibrationToolsDataList calibrationToolsDataList,
            IBalanceServiceTool balanceServiceTool,
            IDSensCalibrationList testList,
            ICore core,
            IArmService armService,
            IDeviceCommunication deviceCommunication,
            IFunctionalTestDefinedModuleManager moduleManager,
            IConnectedModuleManager connectedModuleManager,
            IDSensCalibrationMethodExecutor methodExecutor,
            IEventNotifier eventNotifier,
            IRecordService recordService)
            : base(calibrationToolsDataList, balanceServiceTool, testList, core, armService, deviceCommunication, moduleManager, connectedModuleManager, methodExecutor, eventNotifier, recordService)
        {
            // Both dependencies are also passed to the base constructor. The copies here serve the
            // serial number lookup and the tool-aware execute call.
            _core = core;
            _methodExecutor = methodExecutor;
        }

        protected override void SaveSelectedTools()
        {
            // The folder is created first because the pdkdb is written straight to a path inside
            // it.
            if (!Directory.Exists(_path))
            {
                Directory.CreateDirectory(_path);
            }

            // The input record holds the data records of the currently selected resistor box and
            // multimeter.
            var dSensCalibrationInputRecord = new DSensCalibrationInputRecord
            {
                ResistorBoxDataRecord = CalibrationToolsDataList.ResistorBoxDataList.GetSelectedResistorBox().GetResistorBoxDataRecord(),
                MultiMeterDataRecord = CalibrationToolsDataList.MultiMeterDataList.GetSelectedMultiMeter().GetMultiMeterDataRecord(),
            };

            // The selected tool objects themselves are cached for the later method run and export.
            _multiMeterData = CalibrationToolsDataList.MultiMeterDataList.GetSelectedMultiMeter();

            _resistorBoxData = CalibrationToolsDataList.ResistorBoxDataList.GetSelectedResistorBox();

            var records = new List<IGenericRecord>();
            records.Add(dSensCalibrationInputRecord);

            // The single record is wrapped as the pdkdb resources array and saved to the input
            // file path.
            var pdkdb = new pdkdb { resources = records.ToArray<object>() };
            PdkDbUtility.SavePdkDb(pdkdb, _fullPath);
        }

        protected override async Task ExecuteMethod(AquariusTest testType, List<string> configFileFullPathList, IModuleData moduleData, CancellationToken cancellationToken)
        {
            // Forwards to the executor overload that also carries the cached multimeter and
            // resistor box, which the executor uses when formatting results.
            await _methodExecutor.ExecuteMethod(testType, configFileFullPathList, moduleData, _multiMeterData, _resistorBoxData, cancellationToken);
        }

        /// <summary>
        /// Declared async void, so the caller cannot await it or observe its exceptions. Every
        /// failure is therefore caught and logged here, and the item's result path is then left
        /// unchanged.
        /// </summary>
        protected override async void CreateResultFileExport(AquariusTest testType, string resultFileName, IChecklistTestItem testItem)
        {
            try
            {
                // The workbook is built on a thread-pool thread. FileInfo.ToString yields the path
                // the FileInfo was created with, and that path becomes the result file path.
                var excelFileInfo = (await Task.Run(() => CreateExcelExportFile(testType, resultFileName))).ToString();

                var calibrationTest = GetCalibrationChecklistTest(testItem);
                // If no calibration test matches the item, the export file still exists but is not
                // linked to it.
                if (calibrationTest != null)
                {
                    calibrationTest.ResultFileFullPath = excelFileInfo;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private FileInfo CreateExcelExportFile(AquariusTest testType, string resultFileName)
        {
            try
            {
                // Reads the result file from the temp folder and formats it with the device serial
                // number and the cached tools, the same way the executor formats results.
                FormattedResult formattedResult = AquariusTableHelper
                    .GetCalibrateDSensFormattedResult(
                        Path.Combine(_resultPath, resultFileName),
                        _core.Context.DsmDevice.SerialNumber,
                        _multiMeterData,
                        _resistorBoxData);

                using (ExcelPackage excel = new ExcelPackage())
                {
                    ExcelWorksheet worksheet = excel.Workbook.Worksheets.Add("Lars export");
                    // row is the next free worksheet row, and column is reset to 1 for every
                    // record. Writes go to the current row, and the end of the loop advances it by
                    // one.
                    int row = 1;
                    int column = 1;

                    // Row 1 holds the sheet heading, so the first record starts at row 2.
                    worksheet.Cells[row++, column].Value = AquariusText.CalibrationDSens;

                    // Each record type writes to the current row. Records that match no type still
                    // advance the row by one, while records skipped by continue take no row.
                    foreach (var aRecord in formattedResult.Items)
                    {
                        column = 1;

                        if (aRecord is Title title)
                        {
                            // Results titles are dropped entirely and take no row.
                            if (title.Key == "Results" || title.Key == "Aquarius:Results")
                            {
                                continue;
                            }

                            // A blank row is left before each title: arriving at row 2, the title
                            // goes to row 3 and the next record to row 4.
                            ++row;

                            worksheet.Cells[row, column].Value = LocalizationManager.Translate(title.Key);
                        }

                        if (aRecord is TranslatableParameter parameter)
                        {
                            // The overall status entry is not exported, in either parameter form.
                            if (parameter.Key == "Aquarius:OverallStatus")
                            {
                                continue;
                            }

                            worksheet.Cells[row, column].Value = LocalizationManager.Translate(parameter.Key);
                            // The translated key goes in column A and the translated value in
                            // column B.
                            worksheet.Cells[row, column + 1].Value = LocalizationManager.Translate(parameter.Value);
                        }

                        if (aRecord is TranslatableParameterKeyOnly parameterKeyOnly)
                        {
                            if (parameterKeyOnly.Key == "Aquarius:OverallStatus")
                            {
                                continue;
                            }

                            worksheet.Cells[row, column].Value = LocalizationManager.Translate(parameterKeyOnly.Key);
                            // Unlike TranslatableParameter, the value is written as is, without
                            // translation.
                            worksheet.Cells[row, column + 1].Value = parameterKeyOnly.Value;
                        }

                        if (aRecord is TableHeaderFixedEqualWidthBigTextWide headerText)
                        {
                            // Only headers whose keys include the string "2000" get the extra
                            // Results and AsFoundLeft lines and the merged cells below.
                            bool pressureCheckTest = headerText.Keys.Contains("2000");

                            if (pressureCheckTest)
                            {
                                // Worked example arriving at row 10: Results goes to row 11,
                                // AsFoundLeft to row 13, the header keys to row 14, and the next
                                // record starts at row 15.
                                ++row;
                                worksheet.Cells[row, column].Value = AquariusText.Results;
                                row += 2;

                                worksheet.Cells[row++, column].Value = AquariusText.AsFoundLeft;
                            }

                            for (int i = 0; i < headerText.Keys.Length; i++)
                            {
                                // Header key i lands in column i + 1, centred.
                                worksheet.Cells[row, i + 1].Value = LocalizationManager.Translate(headerText.Keys[i]);
                                worksheet.Cells[row, i + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                            }

                            // merge cell in result header
                            if (pressureCheckTest)
                            {
                                // Columns A–B, C–D and E–F of the header row are merged into three
                                // pairs.
                                worksheet.Cells[row, column, row, column + 1].Merge = true;
                                worksheet.Cells[row, column + 2, row, column + 3].Merge = true;
                                worksheet.Cells[row, column + 4, row, column + 5].Merge = true;
                            }
                        }

                        if (aRecord is TableRowFixedEqualWidth fixedEqualWidth)
                        {
                            for (int i = 0; i < fixedEqualWidth.Values.Length; i++)
                            {
                                // Row values are written untranslated, with value i going into
                                // column i + 1.
                                worksheet.Cells[row, i + 1].Value = fixedEqualWidth.Values[i];
                            }
                        }

                        if (aRecord is TableHeaderFixedEqualWidthBigText bigText)
                        {
                            for (int i = 0; i < bigText.Keys.Length; i++)
                            {
                                // Unlike the wide header, these keys get no centring or merging.
                                worksheet.Cells[row, i + 1].Value = LocalizationManager.Translate(bigText.Keys[i]);
                            }
                        }

                        row++;
                    }

                    // Sizes every column to its content once all rows are filled.
                    worksheet.Cells.AutoFitColumns(0);

                    if (!Directory.Exists(AquariusConstants.CalibrationExportStoragePath))
                    {
                        Directory.CreateDirectory(AquariusConstants.CalibrationExportStoragePath);
                    }

                    // The name joins the test type, the local date and a seconds-resolution time,
                    // as in <testType>_<date>_<HHmmss>.xlsx.
                    var excelFilename = Path.Combine(
                        AquariusConstants.CalibrationExportStoragePath,
                        testType + "_" +
                        DateTime.Now.ToString("yyyy-M-d") + "_" +
                        DateTime.Now.ToString("HHmmss") +
                        ".xlsx");

                    // An existing file with the same name, which occurs when two exports fall in
                    // the same second, is removed before the new one is saved.
                    if (File.Exists(excelFilename))
                    {
                        File.Delete(excelFilename);
                    }

                    var excelFile = new FileInfo(excelFilename);
                    excel.SaveAs(excelFile);

                    return excelFile;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                // The error is logged and rethrown, so CreateResultFileExport also catches it and
                // sets no result path.
                throw;
            }
        }
    }
}
