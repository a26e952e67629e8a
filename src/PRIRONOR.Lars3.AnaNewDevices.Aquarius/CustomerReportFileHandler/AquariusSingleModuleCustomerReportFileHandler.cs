/*
 * Builds a single-module Aquarius customer report, writes it and exports it.
 * CreateDefReportXmlAsync picks a single-module generator by report type and gives it the current
 * customer report and the device model name. It then adds the signature file and device
 * information from the base handler and finalizes the tables. Finally it generates the report to
 * the finalized path, exports it and calls DeleteFile for that type, in that order.
 */
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportFileHandler;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;


namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportFileHandler
{
    public class AquariusSingleModuleCustomerReportFileHandler : CustomerReportBaseFileHandler, IAquariusSingleModuleCustomerReportFileHandler
    {
        #region Fields

        private readonly ICore _core;

        #endregion

        #region Constructor

        public AquariusSingleModuleCustomerReportFileHandler(ICore core, IArmService armService)
            : base(core, armService)
        {
            _core = core;
        }

        #endregion

        #region Methods

        public override async Task CreateDefReportXmlAsync(TypeOfReport typeOfReport)
        {
            // This is null when there is no connection or no device identification, and the null
            // is passed to the generator as it is.
            string devNumber = _core.Connection?.DeviceIdentification?.ModelName;

            // Only FunctionalTest and Maintenance are handled, so any other report type matches no
            // case and the call returns without generating, exporting or deleting anything.
            switch (typeOfReport)
            {
                case TypeOfReport.FunctionalTest:
                    {
                        var singleModuleFunctionalTestReport = new AquariusSingleModuleFunctionalTestsReport(base.GetActCustomerReport(), devNumber);
                        singleModuleFunctionalTestReport.UpdateSignatureFile(await base.GetSignatureFile());
                        singleModuleFunctionalTestReport.UpdateDeviceInformation(await base.GetDeviceInformation());
                        singleModuleFunctionalTestReport.FinalizeReportTables();
                        singleModuleFunctionalTestReport.GenerateReport(GetFinalizedReportPath());

                        // The export starts only after GenerateReport has returned, and DeleteFile
                        // runs only after the export completes. If any earlier step throws, both
                        // are skipped.
                        await ExportReportAsync();
                        base.DeleteFile(TypeOfReport.FunctionalTest);
                    }

                    break;

                case TypeOfReport.Maintenance:
                    {
                        var aquariusMaintenanceReport = new AquariusSingleModuleMaintenanceReport(base.GetActCustomerReport(), devNumber);
                        aquariusMaintenanceReport.UpdateSignatureFile(await base.GetSignatureFile());
                        aquariusMaintenanceReport.UpdateDeviceInformation(await base.GetDeviceInformation());
                        aquariusMaintenanceReport.FinalizeReportTables();
                        aquariusMaintenanceReport.GenerateReport(GetFinalizedReportPath());

                        await ExportReportAsync();
                        base.DeleteFile(TypeOfReport.Maintenance);
                    }

                    break;
            }
        }

        #endregion
    }
}
