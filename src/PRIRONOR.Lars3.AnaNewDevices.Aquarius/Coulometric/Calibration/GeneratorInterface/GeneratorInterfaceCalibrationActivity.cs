/*
 * Runs the generator interface calibration with a multimeter as the only calibration tool, then
 * writes the result to an Excel workbook. SaveSelectedTools stores the selected multimeter in a
 * PDK database file next to the calibration input and caches it in _multiMeterData. ExecuteMethod
 * and the Excel export both read that cached meter, so they rely on SaveSelectedTools having run
 * first; until then the field is null. CreateResultFileExport builds the workbook on a worker
 * thread from the formatted result file. It then records the workbook path on the matching
 * checklist test, if one is found.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using PRIRONOR.Lars3.DSM.Arm.V1;
using Prism.Events;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Calibration.GeneratorInterface
{
    public class GeneratorInterfaceCalibrationActivity : CalibrationBaseActivity
    {
        #region Private members

        /// <summary>
        /// Used only to read the DSM device serial number for the formatted result.
        /// </summary>
        private readonly ICore _core;
        private readonly IGeneratorInterfaceCalibrationMethodExecutor _methodExecutor;
        /// <summary>
        /// Set only by SaveSelectedTools; read by ExecuteMethod and CreateExcelExportFile.
        /// </summary>
        private MultiMeterData _multiMeterData;

        #endregion Private members

        #region Public properties

        public override string ActivityNameTextId { get { return "Aquarius:CalibrateGeneratorInterfaceTitle"; } }

        #endregion Public properties

        #region Protected members

        protected override ModuleType ModuleType { get { return ModuleType.GeneratorInterface; } }

        protected override AquariusTest TestType { get { return AquariusTest.GeneratorInterfaceCalibration; } }

        /// <summary>
        /// Folder for the input database; each of these paths is recomputed from constants on every
        /// access.
        /// </summary>
        private string _path { get { return CommonBaseConstants.CertificateExportStoragePath; } }
        private string _fullPath { get { return Path.Combine(_path, AquariusConstants.GeneratorInterfaceCalibrationInputFileName); } }
        /// <summary>
        /// Folder holding the raw result file; CreateExcelExportFile combines it with the result
        /// file name.
        /// </summary>
        private string _resultPath { get { return CommonBaseConstants.CertificateTempPath; } }

        /// <summary>
        /// A new collection is returned on every read, so callers changing it do not affect later
        /// reads.
        /// </summary>
        protected override ICollection<CalibrationToolType> CalibrationTools { get { return new Collection<CalibrationToolType> { CalibrationToolType.MultiMeter }; } }

        /// <summary>
        /// The multimeter is the only tool, so "all selected" and "some selected" both reduce to
        /// this one flag.
        /// </summary>
        public override bool CalibrationToolsAreSelected { get { return CalibrationToolsDataList.MultiMeterDataList.IsMultiMeterSelected; } }

        public override bool SomeCalibrationToolsAreSelected { get { return CalibrationToolsDataList.MultiMeterDataList.IsMultiMeterSelected; } }

        #endregion Protected members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GeneratorInterfaceCalibrationActivity"/> class.
        /// </summary>
        /// <param name="calibrationToolsDataList"></param>
        /// <param name="balanceServiceTool"></param>
        /// <param name="testList"></param>
        /// <param name="core"></param>
        /// <param name="armService">The arm service.</param>
        /// <param name="deviceCommunication"></param>
        /// <param name="moduleManager">The connected module manager.</param>
        /// <param name="methodExecutor"></param>
        /// <param name="eventNotifier">The application event.</param>
        /// <param name="recordService">The Record service</param>
        public GeneratorInterfaceCalibrationActivity(ICalibrationToolsDataList calibrationToolsDataList, IBalanceServiceTool balanceServiceTool, IGeneratorInterfaceCalibrationList testList, ICore core, IArmService armService, IDeviceCommunication deviceCommunication, IConnectedModuleManager moduleManager,
            IGeneratorInterfaceCalibrationMethodExecutor methodExecutor, IEventNotifier eventNotifier, IRecordService recordService)
            : base(calibrationToolsDataList, balanceServiceTool, testList, core, armService, deviceCommunication, moduleManager, moduleManager, methodExecutor, eventNotifier, recordService)
        {
            _core = core;
            _methodExecutor = methodExecutor;
        }

        #endregion Constructor

        #region Protected Methods
        /// <summary>
        /// Get the selected calibration tools and serial numbers to be saved locally beside the generator interface calibration .config file
        /// </summary>
        protected override void SaveSelectedTools()
        {
            // The folder must exist before SavePdkDb writes _fullPath into it.
            if (!Directory.Exists(_path))
            {
                Directory.CreateDirectory(_path);
            }

            // The record holds only the selected multimeter's data; it is the sole resource in the
            // saved database.
            var generatorInterfaceCalibrationInputRecord = new GeneratorInterfaceCalibrationInputRecord
            {
                MultiMeterDataRecord = CalibrationToolsDataList.MultiMeterDataList.GetSelectedMultiMeter().GetMultiMeterDataRecord(),
            };

            // GetSelectedMultiMeter is called a second time here to cache the meter object itself
            // for later steps.
            _multiMeterData = CalibrationToolsDataList.MultiMeterDataList.GetSelectedMultiMeter();

            var pdkRecords = new List<IGenericRecord>();
            pdkRecords.Add(generatorInterfaceCalibrationInputRecord);

            // Writes the database to the fixed input file name, so each save overwrites the
            // previous selection file.
            PdkDbUtility.SavePdkDb(new pdkdb { resources = pdkRecords.ToArray<object>() }, _fullPath);
        }

        /// <summary>
        /// Execute method
        /// </summary>
        /// <param name="testType"></param>
        /// <param name="configFileFullPathList"></param>
        /// <param name="moduleData"></param>
        /// <param name="cancellationToken"></param>
        protected override async Task ExecuteMethod(AquariusTest testType, List<string> configFileFullPathList, IModuleData moduleData, CancellationToken cancellationToken)
        {
            // Passes the meter cached by SaveSelectedTools along with the base class arguments.
            await _methodExecutor.ExecuteMethod(testType, configFileFullPathList, moduleData, this._multiMeterData, cancellationToken);
        }

        /// <summary>
        /// Create the result file export
        /// </summary>
        /// <param name="testType"></param>
        /// <param name="resultFileName"></param>
        /// <param name="testItem"></param>
        protected override async void CreateResultFileExport(AquariusTest testType, string resultFileName, IChecklistTestItem testItem)
        {
            try
            {
                // Excel building runs through Task.Run, off the calling thread; ToString on the
                // returned FileInfo gives the path it was built from.
                var exportFileName = (await Task.Run(() => CreateExcelExportFile(testType, resultFileName))).ToString();
                // If no calibration checklist test is found for the item, the workbook is still
                // written but its path is not recorded.
                var calibrationChecklistTest = GetCalibrationChecklistTest(testItem);
                if (calibrationChecklistTest != null)
                {
                    calibrationChecklistTest.ResultFileFullPath = exportFileName;
                }
            }
            catch (Exception exception)
            {
                // Errors are logged and not rethrown, so a failed export leaves ResultFileFullPath
                // unchanged.
                Logger.Error(exception);
            }
        }

        private FileInfo CreateExcelExportFile(AquariusTest testType, string resultFileName)
        {
            try
            {
                // The formatted result is built from the raw result file, the DSM device serial
                // number and the cached multimeter.
                var formattedResult = AquariusTableHelper.GetCalibrateGeneratorInterfaceFormattedResult(Path.Combine(_resultPath, resultFileName), _core.Context.DsmDevice.SerialNumber, _multiMeterData);

                using (var excelPackage = new ExcelPackage())
                {
                    var sheet = excelPackage.Workbook.Worksheets.Add("Lars export");

                    // Row and column are 1-based spreadsheet indices; the header line below takes
                    // row 1 and leaves row at 2.
                    var row = 1;
                    var column = 1;

                    sheet.Cells[row++, column].Value = AquariusText.CalibrationCoulometer0Board;

                    foreach (var item in formattedResult.Items)
                    {
                        // Each item starts at the first column; table items then spread across
                        // columns 1 to N.
                        column = 1;

                        // Type checks are separate ifs rather than else-ifs; each writes into the
                        // current row.
                        if (item is Title)
                        {
                            var title = item as Title;
                            // Results titles are skipped here because the table header step writes
                            // its own Results line; continue also skips the row advance, leaving
                            // no empty row.
                            if(title.Key == "Results" || title.Key == "Aquarius:Results")
                            {
                                continue;
                            }
                            // Advancing before writing leaves one blank row above each title;
                            // starting from row 2, the first title lands on row 3 and row ends at
                            // 4.
                            row++;
                            sheet.Cells[row, column].Value = LocalizationManager.Translate(title.Key);
                        }

                        if (item is TranslatableParameter)
                        {
                            var parameter = item as TranslatableParameter;
                            // The overall status is left out of the sheet; continue skips the row
                            // advance, so no gap is left.
                            if (parameter.Key == "Aquarius:OverallStatus")
                            {
                                continue;
                            }
                            sheet.Cells[row, column].Value = LocalizationManager.Translate(parameter.Key);
                            // Key and value sit side by side in columns 1 and 2, and both are
                            // translated.
                            sheet.Cells[row, column + 1].Value = LocalizationManager.Translate(parameter.Value);
                        }

                        if (item is TranslatableParameterKeyOnly)
                        {
                            var parameter = item as TranslatableParameterKeyOnly;
                            if (parameter.Key == "Aquarius:OverallStatus")
                            {
                                continue;
                            }
                            sheet.Cells[row, column].Value = LocalizationManager.Translate(parameter.Key);
                            // Only the key is translated; the value is written as it is.
                            sheet.Cells[row, column + 1].Value = parameter.Value;
                        }

                        if (item is TableHeaderFixedEqualWidthBigTextWide)
                        {
                            var table = item as TableHeaderFixedEqualWidthBigTextWide;

                            // A header containing the SetCurrentMA key starts the results block,
                            // which gets extra heading rows.
                            var isFoundLeftStep = table.Keys.Contains("Aquarius:SetCurrentMA");
                            if (isFoundLeftStep)
                            {
                                // Example with row at 10: row 11 gets Results, row 13 gets
                                // AsFoundLeft, headers go on row 14 and the loop ends with row at
                                // 15.
                                row++;
                                sheet.Cells[row, 1].Value = AquariusText.Results;
                                row += 2;
                                sheet.Cells[row++, 1].Value = AquariusText.AsFoundLeft;
                            }

                            for (var i = 0; i < table.Keys.Length; i++)
                            {
                                sheet.Cells[row, i + 1].Value = LocalizationManager.Translate(table.Keys[i]);

                                // In the results table the first column is left aligned and the
                                // others right aligned, matching the numeric rows below.
                                if (isFoundLeftStep)
                                {
                                    sheet.Cells[row, i + 1].Style.HorizontalAlignment = i == 0 ? ExcelHorizontalAlignment.Left : ExcelHorizontalAlignment.Right;
                                }
                                else
                                {
                                    sheet.Cells[row, i + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                                }
                            }
                        }

                        if (item is TableRowFixedEqualWidth)
                        {
                            var tableRow = item as TableRowFixedEqualWidth;
                            for (var i = 0; i < tableRow.Values.Length; i++)
                            {
                                sheet.Cells[row, i + 1].Value = tableRow.Values[i];
                                // Row values are written without translation and right aligned.
                                sheet.Cells[row, i + 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                            }
                        }

                        if (item is TableHeaderFixedEqualWidthBigText)
                        {
                            var tableHeader = item as TableHeaderFixedEqualWidthBigText;
                            for (var i = 0; i < tableHeader.Keys.Length; i++)
                            {
                                sheet.Cells[row, i + 1].Value = LocalizationManager.Translate(tableHeader.Keys[i]);
                            }
                        }
                        // One row per written item; only items skipped with continue do not
                        // advance it.
                        row++;
                    }

                    // Sizes every used column to its content, with 0 as the minimum width.
                    sheet.Cells.AutoFitColumns(0);

                    if (!Directory.Exists(AquariusConstants.CalibrationExportStoragePath))
                    {
                        Directory.CreateDirectory(AquariusConstants.CalibrationExportStoragePath);
                    }

                    // The name is the test type, the date as year-month-day without zero padding,
                    // and the time as HHmmss, so two exports only collide within the same second.
                    var exportFileName = Path.Combine(AquariusConstants.CalibrationExportStoragePath, testType + "_" + DateTime.Now.ToString("yyyy-M-d") + "_" + DateTime.Now.ToString("HHmmss") + ".xlsx");

                    // Deleting first makes a second export in the same second replace the earlier
                    // file.
                    if (File.Exists(exportFileName))
                    {
                        File.Delete(exportFileName);
                    }

                    var fileInfo = new FileInfo(exportFileName);
                    excelPackage.SaveAs(fileInfo);

                    return fileInfo;
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
                // Rethrown after logging, so the awaiting CreateResultFileExport catches it and
                // logs it a second time.
                throw;
            }
        }
        #endregion Protected Methods
    }
}
