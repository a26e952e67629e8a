/*
 * Runs the data export step for an Aquarius instrument: it loads instrument, module, adjustment
 * and counter data, turns it into a FormattedResult report, writes that report to an Excel
 * workbook on a thread-pool thread, and stores the report as a record. State moves from
 * Initializing to Ready in OnInitializeAsync, then to GettingData and ReadyToFinish in GetData,
 * and each change raises PropertyChanged so a view model can gate its commands. The report built
 * by GetFormattedResult is kept in _recordData and is the only input to CreateExcelExportFile, so
 * it must be built first. Finish marks the activity passed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.MainDevice.DataExport.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using OfficeOpenXml;
using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.MainDevice.DataExport
{
    public class DataExportActivity : BaseActivity
    {
        /// <summary>
        /// Source of the instrument info, module lists, adjustment and counter data; its Initialize
        /// and GetData must complete before the report is built.
        /// </summary>
        private readonly IDataExportData _dataExportData;
        /// <summary>
        /// Supplies the connected device's model name through Context.DsmDevice, used for the model
        /// check and the Connect parameter.
        /// </summary>
        private readonly ICore _core;
        private readonly IRecordService _recordService;

        /// <summary>
        /// Path of the last saved workbook; it stays empty until GetData succeeds, which keeps the
        /// view model's open-file command disabled.
        /// </summary>
        private string _resultFileFullPath = string.Empty;
        private bool _canGetData = true;
        /// <summary>
        /// Report built by the latest GetData; it is read by CreateExcelExportFile and passed to
        /// the record service.
        /// </summary>
        private FormattedResult _recordData;
        private DataExportActivityState _state;

        public string ActivityNameTextId => "Aquarius:DataExportTitle";
        public sealed override string Name => LocalizationManager.Translate(ActivityNameTextId);

        /// <summary>
        /// True when the instrument type read from the device data equals the model name of the
        /// connected device, and also true when both are null; StatusFromBool turns it into the
        /// status suffix of the Type parameter.
        /// </summary>
        private bool? ModelDesignationIsOk
        {
            get { return _dataExportData.InstrumentInfo?.Type == _core.Context?.DsmDevice?.ModelName; }
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes; the view model re-evaluates
        /// its command enablement on each such event.
        /// </summary>
        public DataExportActivityState State
        {
            get { return _state; }
            protected set
            {
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged();
                }
            }
        }

        public string ResultFileFullPath
        {
            get => _resultFileFullPath;
            set
            {
                if (value != _resultFileFullPath)
                {
                    _resultFileFullPath = value;
                    RaisePropertyChanged();
                }
            }
        }

        public bool CanGetData
        {
            get => _canGetData;
            set
            {
                if (value != _canGetData)
                {
                    _canGetData = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// All three dependencies are required; a null argument throws ArgumentNullException before
        /// anything is stored.
        /// </summary>
        public DataExportActivity(IDataExportData dataExportData, ICore core, IRecordService recordService)
        {
            if (dataExportData == null)
            {
                throw new ArgumentNullException(nameof(dataExportData));
            }

            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }
            if (recordService == null)
            {
                throw new ArgumentNullException(nameof(recordService));
            }

            _dataExportData = dataExportData;
            _core = core;
            _recordService = recordService;
        }

        /// <summary>
        /// Data initialization must finish before the base initialization, and Ready, which enables
        /// the get-data command, is set only after both; if either throws, State stays
        /// Initializing.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            State = DataExportActivityState.Initializing;

            await _dataExportData.Initialize(cancellationToken);
            await base.OnInitializeAsync(cancellationToken);

            State = DataExportActivityState.Ready;
        }

        /// <summary>
        /// Loads the data, builds the report, saves it as Excel and records it, in that order,
        /// because the workbook and the record are both produced from _recordData. The workbook is
        /// written through Task.Run so the file work runs off the caller's thread.
        /// </summary>
        public async Task GetData()
        {
            try
            {
                State = DataExportActivityState.GettingData;

                CanGetData = false;
                // Passes the activity's own cancellation token, so the read observes cancellation
                // of the activity.
                await _dataExportData.GetData(CancellationTokenSource.Token);

                _recordData = GetFormattedResult();
                var path = (await Task.Run(() => CreateExcelExportFile())).ToString();
                ResultFileFullPath = path;

                // The record is opened under this class's full type name, filled with the same
                // report that goes into the workbook and closed with the activity's title key.
                _recordService.StartRecord(GetType().FullName);
                _recordService.AppendPart(_recordData);
                _recordService.FinishRecord(ActivityNameTextId);

                State = DataExportActivityState.ReadyToFinish;
            }
            catch (ConnectionRequiredException)
            {
                // A missing connection returns the activity to Ready so the get-data command
                // becomes usable again; the exception is rethrown for the view model to report.
                State = DataExportActivityState.Ready;
                throw;
            }
        }

        /// <summary>
        /// Called from the view model's proceed command, which is enabled only in ReadyToFinish.
        /// </summary>
        public void Finish()
        {
            Result = ExecutorResult.Passed;
            RaiseCompleted();
        }
        
        /// <summary>
        /// Builds the report as a flat sequence of titles, parameters, table headers and rows,
        /// which CreateExcelExportFile later maps to worksheet rows; keys are localization ids
        /// translated only at output time. Instrument data, system overview and components are
        /// always present, while adjustments and counters are added only when their lists are
        /// non-empty.
        /// </summary>
        private FormattedResult GetFormattedResult()
        {
            var fR = new FormattedResult();

            fR.AppendTitle(new Title { Key = "Aquarius:Instrument" }); 
            // The Connect value comes from the connected device, while the following values come
            // from the instrument info read in GetData.
            fR.AppendParameter(new TranslatableParameter { Key = "Aquarius:Connect", Value = _core.Context.DsmDevice.ModelName });
            fR.AppendParameter(new TranslatableParameter { Key = "Aquarius:InstrumentFamily", Value = _dataExportData.InstrumentInfo.Family });
            fR.AppendParameter(new TranslatableParameter { Key = "Aquarius:Interface", Value = _dataExportData.InstrumentInfo.Interface });
            // The type is followed by a status suffix from the model check, for example " (Status
            // Pass)" when the instrument type matches the connected model.
            fR.AppendParameter(new TranslatableParameter { Key = "Aquarius:Type", Value = _dataExportData.InstrumentInfo.Type + " " + StatusFromBool(ModelDesignationIsOk) });

            // Dates are formatted with the current culture's short date pattern.
            fR.AppendParameter(new TranslatableParameter { Key = "Aquarius:LastServiceDate", Value = _dataExportData.LastServiceDate.ToShortDateString() });
            fR.AppendParameter(new TranslatableParameter { Key = "Aquarius:NextServiceDate", Value = _dataExportData.NextServiceDate.ToShortDateString() });

            fR.AppendTitle(new Title { Key = "Aquarius:Systemoverview" });
            fR.AppendTableHeader(new TableHeaderFixedEqualWidth()
            {
                Keys = new[] { "","Aquarius:Model", "Aquarius:SerialNumber", "Aquarius:InSystem", "Aquarius:Connected", "Aquarius:InDsmDeviceList" }
            });

            // Tracks module types already printed so the type label appears only on the first row
            // of each type: two Burette modules give a row starting with the Burette label, then a
            // row starting with an empty cell.
            var usedModuleTypes = new List<ModuleType>();
            foreach (IModuleList moduleList in _dataExportData.AquariusDevices.Modules)
            {
                foreach (IAquariusModule module in moduleList.Items)
                {
                    var moduleType = string.Empty;
                    if (!usedModuleTypes.Contains(moduleList.ModuleType))
                    {
                        moduleType = AquariusTableHelper.GetEnumStringName(moduleList.ModuleType);
                        usedModuleTypes.Add(moduleList.ModuleType);
                    }

                    fR.AppendTableRow(new TableRowFixedEqualWidth()
                    {
                        Values = new[]
                        {
                            moduleType,module.ModelName, module.SerialNumber,
                            module.IsInSystem ? "Aquarius:Ok" : "Aquarius:NotOk",
                            module.IsConnected ? "Aquarius:Yes" : "Aquarius:No",
                            module.IsInDsm ? "Aquarius:Yes" : "Aquarius:No"
                        }
                    });
                }
            }

            fR.AppendTitle(new Title { Key = "Aquarius:Components" });
            fR.AppendTableHeader(new TableHeaderFixedEqualWidth()
            {
                Keys = new[] { "Aquarius:Name", "Aquarius:SerialNumber", "Aquarius:SwVersion", "Aquarius:HwVersion" }
            });

            foreach (IModuleInfo moduleInfo in _dataExportData.InstrumentInfo.ModuleInfos)
            {
                fR.AppendTableRow(new TableRowFixedEqualWidth()
                {
                    Values = new[] { moduleInfo.Name, moduleInfo.SerialNumber, moduleInfo.SoftwareVersion, moduleInfo.HardwareVersion }
                });
            }

            // The adjustments section is written only when at least one adjustment entry exists.
            if (_dataExportData.AdjustmentData.Count > 0)
            {
                fR.AppendTitle(new Title { Key = "Aquarius:AdjustmentsTitle" });
                fR.AppendTableHeader(new TableHeaderFixedEqualWidth()
                {
                    Keys = new[] { "", "Aquarius:Model", "Aquarius:SerialNumber", "Aquarius:Actual" }
                });

                // Rows are grouped by module type, then parameter name, then adjustment entry: for
                // entries "DDrive 1" and "DDrive 2" that both hold an Offset property, the rows
                // are the Offset name key, the type, "1" and the first value, then an empty name,
                // the type, "2" and the second value.
                foreach (var module in _dataExportData.AdjustmentDataModuleTypes)
                {
                    // The parameter order is taken from the first adjustment entry of this type,
                    // and First throws InvalidOperationException if no entry has the type;
                    // parameters that appear only in later entries of the type produce no rows.
                    var parameterNames = _dataExportData.AdjustmentData.First(x => x.ModuleData.ModuleType == module).List.Select(x => x.PropertyName);
                    // Reset for each module type, so each type shows every parameter name again on
                    // its first row.
                    var usedParameterNames = new List<string>();

                    foreach (var parameterName in parameterNames)
                    {
                        // Only adjustment entries of the current module type are scanned, so each
                        // module's rows are listed once under its own type.
                        foreach (var workFlowData in _dataExportData.AdjustmentData.Where(x => x.ModuleData.ModuleType == module))
                        {
                            var moduleType = AquariusTableHelper.GetEnumStringName(workFlowData.ModuleData.ModuleType);
                            // The channel is the second space-separated word of the entry name, so
                            // "DDrive 2" gives "2" and a name without a space gives an empty
                            // channel.
                            var moduleName = workFlowData.Name.Split(' ');
                            var channel = string.Empty;

                            if (moduleName.Length > 1)
                                channel = moduleName[1];

                            foreach (SingleStringBaseDeviceProperty singleStringProperty in workFlowData.List)
                            {
                                if (singleStringProperty.PropertyName == parameterName)
                                {
                                    var currentParameterName = string.Empty;

                                    if (!usedParameterNames.Contains(parameterName))
                                    {
                                        currentParameterName = singleStringProperty.PropertyNameKey;
                                        usedParameterNames.Add(parameterName);
                                    }

                                    fR.AppendTableRow(new TableRowFixedEqualWidth()
                                    {
                                        Values = new[] { currentParameterName, moduleType, channel, singleStringProperty.CurrentValue }
                                    });
                                }
                            }
                        }
                    }
                }
            }


            if (_dataExportData.CountersData.Count > 0)
            {
                fR.AppendTitle(new Title { Key = "Aquarius:StatusAndStatistics" });

                foreach (var workFlowData in _dataExportData.CountersData)
                {
                    var moduleName = workFlowData.Name.Split(' ');
                    var counterType = string.Empty;
                    var moduleChannel = string.Empty;

                    // Types other than DDrive, Burette and DSens leave the counter heading key
                    // empty.
                    switch (workFlowData.ModuleData.ModuleType)
                    {
                        case ModuleType.DDrive:
                            counterType = "Aquarius:CountersDDrive";
                            break;
                        case ModuleType.Burette:
                            counterType = "Aquarius:CountersBurette";
                            break;
                        case ModuleType.DSens:
                            counterType = "Aquarius:CountersDSens";
                            break;
                    }

                    // The channel is appended with a leading space, so "DSens 3" yields the value
                    // " 3" next to the heading.
                    if (moduleName.Length > 1)
                        moduleChannel += " " + moduleName[1];

                    fR.AppendParameter(new TranslatableParameter { Key = counterType, Value = moduleChannel});

                    foreach (SingleStringBaseDeviceProperty singleStringProperty in workFlowData.List)
                    {
                        fR.AppendParameter(new TranslatableParameter { Key = singleStringProperty.PropertyNameKey, Value = singleStringProperty.CurrentValue });
                    }

                    // A parameter with an empty key acts as a spacer line between modules.
                    fR.AppendParameter(new TranslatableParameter { Key = "" });
                }
            }
        
            return fR;
        }

        /// <summary>
        /// Writes _recordData to a single-sheet workbook, one item per row: parameters use the
        /// first two columns, table headers and rows start in column 1, and all text, table values
        /// included, goes through LocalizationManager.Translate. Returns the info of the saved
        /// file.
        /// </summary>
        private FileInfo CreateExcelExportFile()
        {
            using (var pck = new ExcelPackage())
            {
                ExcelWorksheet ws = pck.Workbook.Worksheets.Add("Lars export");

                var rowIndex = 1;
                var colIndex = 1;

                // Row 1 holds the export title; the post-increment leaves rowIndex at 2 for the
                // first item.
                ws.Cells[rowIndex++, colIndex].Value = AquariusText.DataExportTitle;

                foreach (var item in _recordData.Items)
                {
                    if (item is Title)
                    {
                        var title = item as Title;

                        // A title with the key "Results" is skipped completely; continue also
                        // skips the row advance at the end of the loop, so it leaves no empty row.
                        if (title.Key == "Results")
                            continue;

                        // Other titles advance an extra row first, leaving a blank line above each
                        // section: the first title lands on row 3, and the item after it on row 4.
                        rowIndex++;
                        ws.Cells[rowIndex, colIndex].Value = LocalizationManager.Translate(title.Key);
                       
                    }

                    if (item is TranslatableParameter)
                    {
                        var parameter = item as TranslatableParameter;
                        ws.Cells[rowIndex, colIndex].Value = LocalizationManager.Translate(parameter.Key);
                        ws.Cells[rowIndex, colIndex + 1].Value = parameter.Value;
                    }

                    if (item is TableHeaderFixedEqualWidth)
                    {
                        var tableHeader = item as TableHeaderFixedEqualWidth;

                        for (int j = 0; j < tableHeader.Keys.Length; j++)
                        {
                            ws.Cells[rowIndex, j + 1].Value = LocalizationManager.Translate(tableHeader.Keys[j]);
                        }
                    }

                    if (item is TableRowFixedEqualWidth)
                    {
                        var tableRow = item as TableRowFixedEqualWidth;

                        for (int j = 0; j < tableRow.Values.Length; j++)
                        {
                            ws.Cells[rowIndex, j + 1].Value = LocalizationManager.Translate(tableRow.Values[j]);
                        }
                    }
                
                    // Every written item, whatever its kind, moves on to the next row.
                    rowIndex++;
                }

                // Column widths are fitted after all cells are filled so they account for the
                // longest translated text.
                ws.Cells.AutoFitColumns();

                // Creates the export folder on first use.
                if (!Directory.Exists(AquariusConstants.DataExportStoragePath))
                {
                    Directory.CreateDirectory(AquariusConstants.DataExportStoragePath);
                }

                // The name combines the current date as yyyy-M-d, without zero padding, and the
                // time as HHmmss, so two exports within the same second get the same name.
                var storagePath = Path.Combine(AquariusConstants.DataExportStoragePath, "DataExport_" + DateTime.Now.ToString("yyyy-M-d") + "_" + DateTime.Now.ToString("HHmmss") + ".xlsx");

                // An existing file of that name is deleted so the save writes a fresh workbook.
                if(File.Exists(storagePath))
                    File.Delete(storagePath);

                FileInfo path = new FileInfo(storagePath);
                // The file is saved before the package is disposed at the end of the using block.
                pck.SaveAs(path);
                
                return path;
            }
        }

        private string StatusFromBool(bool? status)
        {
            if (status == null)
                return " (Status N/A)";
            if ((bool) status)
                return " (Status Pass)";
            return " (Status Fail)";
        }
    }
}
