/*
 * Keeps a binary temp report per device and report type in an export folder under the roaming
 * application-data directory, and turns it into a final report. CreateFile must run first: it
 * creates the folder, writes a new report tagged with its bin report type in metadata, and sets
 * isTempFileCreated, which AddDataToBinFile requires before appending each BinSection through a
 * full read-modify-write of the file. CreateDefReportXmlAsync takes the current report from the
 * base class, checks its metadata tag, has the report creator assemble and write the final report,
 * exports it and deletes the temp file. A permission flag that can only be switched off blocks
 * final report creation.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportFileHandler;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;
using CReports = PRIRONOR.Lars3.CustomerReportFunctions;
using CRIntf = PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report
{
    public class WorkflowProCustomerReportFileHandler : CustomerReportBaseFileHandler, IWorkflowProCustomerReportFileHandler , ICustomerReportFileHandler
    {
        protected readonly IWorkflowProCustomerReportCreator _ReportCreator;
        protected const string REPORT_TYPE_KEY = "ReportType";
        protected bool isTempFileCreated;
        /// <summary>
        /// Static, so every instance builds temp paths from the device of the most recently
        /// constructed handler.
        /// </summary>
        private static IDsmDevice _actualDsmDevice;
        protected CRIntf.ICustomerReport _customerReport;
        private bool _hasPermissionToCreateFinalReport = true;

        private readonly string OutputPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            Path.Combine("PelnoTro", Path.Combine("LARS III", "Export")));

        private static readonly ILogger Logger = new Logger();

        public WorkflowProCustomerReportFileHandler(TypeOfReport typeOfReport, IWorkflowProCustomerReportCreator reportCreator, ICore core, PRIRONOR.Lars3.DSM.Arm.V1.IArmService armService) : base(core, armService)
        {
            _ReportCreator = reportCreator;
            _actualDsmDevice = core.Context.DsmDevice;

            SetActTypeOfCustomerReport(typeOfReport);
        }

        /// <summary>
        /// Hook run after assembly and before writing, with the destination path and the assembled
        /// report; it does nothing unless overridden.
        /// </summary>
        protected virtual void PerformAdditionalTaskAfterGeneratingReport(TypeOfReport typeOfReport, string path, CRIntf.ICustomerReport inReport)
        {
        }
        
        /// <summary>
        /// None means use the current report type. For example, device "A1" with type X
        /// gives "A1_X.bin" under the export folder.
        /// </summary>
        private string GetTempFilePath(TypeOfReport typeOfReport = TypeOfReport.None)
        {
            if (typeOfReport != TypeOfReport.None)
            {
                return Path.Combine(
                    OutputPath,
                    _actualDsmDevice.Id + "_" + typeOfReport.ToString() + ".bin");
            }
            return Path.Combine(
                OutputPath,
                _actualDsmDevice.Id + "_" + GetActTypeOfCustomerReport().ToString() + ".bin");
        }

        public bool HasPermissionToCreateFinalResult()
        {
            return _hasPermissionToCreateFinalReport;
        }
        public void SetNoPermissionToCreateFinalResult()
        {
            _hasPermissionToCreateFinalReport = false;
        }

        #region CreateReport

        public async Task CreateDefReportXmlAsync()
        {
            await CreateDefReportXmlAsync(GetActTypeOfCustomerReport());
        }

        public override async Task CreateDefReportXmlAsync(TypeOfReport typeOfReport)
        {
            SetActTypeOfCustomerReport(typeOfReport);

            var report = GetActCustomerReport();

            if (report != null)
            {
                TypeOfReport tempReportName = _ReportCreator.getTypeOfBINReport(typeOfReport);
                // The metadata written by CreateFile must equal the bin report type mapped from
                // the requested type; on mismatch only a debug message is logged and the temp file
                // is kept.
                if (report.getMetaDataValue(REPORT_TYPE_KEY) == tempReportName.ToString())
                {
                    if (_hasPermissionToCreateFinalReport)
                    {
                        var finalReport = _ReportCreator.Initialize(typeOfReport);
                        finalReport = await _ReportCreator.AssembleFinalReport(typeOfReport, report, finalReport);

                        string path = GetFinalizedReportPath();
                        PerformAdditionalTaskAfterGeneratingReport(typeOfReport, path, finalReport);
                        _ReportCreator.WriteFinalReport(typeOfReport, path, finalReport);
                        await ExportReportAsync();
                    }
                    else
                    {
                        // Throwing here skips the DeleteFile below, so the temp file remains when
                        // permission is missing.
                        throw new InvalidOperationException("Permission to create a report is missing. No Report has been created!");
                    }
                    // The temp file is deleted only after the final report has been written and
                    // exported.
                    DeleteFile(GetActTypeOfCustomerReport());
                }
                else
                {
                    Logger.Debug("Report type of the BinData doesn't match");
                }
            }
        }

        /// <summary>
        /// Any earlier temp file is removed first, ignoring errors, and then a fresh one is
        /// written. The file name uses the current report type from GetActTypeOfCustomerReport
        /// rather than reportType. Every failure is swallowed; isTempFileCreated then stays false,
        /// so later AddDataToBinFile calls add nothing.
        /// </summary>
        public override void CreateFile(TypeOfReport reportType)
        {
            try
            {
                File.Delete(GetTempFilePath());
                isTempFileCreated = false;
            }
            catch (Exception) { }

            try
            {
                if (!Directory.Exists(OutputPath))
                {
                    Directory.CreateDirectory(OutputPath);
                }
                // Creates the empty file and closes its handle at once so the serializer can open
                // the same path.
                File.Create(GetTempFilePath()).Close();
                _customerReport = _ReportCreator.GetNewCustomerReportForBinFile(reportType);

                TypeOfReport reportTypeOfBINReport = _ReportCreator.getTypeOfBINReport(reportType);
                _customerReport.addMetaData(REPORT_TYPE_KEY, reportTypeOfBINReport.ToString());

                BinarySerializer.WriteToBinaryFile(GetTempFilePath(), _customerReport);
                isTempFileCreated = true;
                return;
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// The whole report is read, the section appended to main content and the report written
        /// back on each call. It returns true only when that succeeds; an exception or a null read
        /// returns false.
        /// </summary>
        public bool AddDataToBinFile(BinSection objectToAdd)
        {
            if (isTempFileCreated)
            {
                try
                {
                    var readCustomerReport = BinarySerializer.ReadFromBinaryFile<CReports.CustomerReport>(GetTempFilePath());
                    if (readCustomerReport != null)
                    {
                        readCustomerReport.addItemToMainContent(objectToAdd);
                        BinarySerializer.WriteToBinaryFile(GetTempFilePath(), readCustomerReport);
                        return true;
                    }
                    else
                    {
                        Logger.Debug("Could not add Data to the bin, file, did you forget to set the ReportType or is the Report alreay closed?");
                    }
                }
                catch (Exception)
                {
                    return false;
                }

            }
            else
            {
                Logger.Debug("Bin File is removed already, no data was added");
            }
            return false;
        }
        #endregion
    }
}
