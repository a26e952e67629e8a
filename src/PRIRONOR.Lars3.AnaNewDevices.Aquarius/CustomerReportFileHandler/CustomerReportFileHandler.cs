/*
 * Builds, writes and exports the Aquarius functional test or maintenance customer report with the
 * AquariusFunctionalTestsReport and AquariusMaintenanceReport generators. The sequence is the same
 * for both types. Each generator is built from the current customer report and the model name, and
 * the signature file and device information are added. The tables are then finalized and the
 * report is generated to the finalized path, exported, and DeleteFile is called for the same type.
 */
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportFileHandler;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;


namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportFileHandler
{
    public class CustomerReportFileHandler : CustomerReportBaseFileHandler, IAquariusCustomerReportFileHandler
    {
        #region Fields

        private readonly ICore _core;

        #endregion

        #region Constructor

        public CustomerReportFileHandler(ICore core, IArmService armService)
            : base(core, armService)
        {
            _core = core;
        }

        #endregion

        #region Methods

        public override async Task CreateDefReportXmlAsync(TypeOfReport typeOfReport)
        {
            // This stays null if the connection or its device identification is missing, and
            // nothing stops the report in that case.
            string devNumber = _core.Connection?.DeviceIdentification?.ModelName;

            // Report types other than the two cases below fall through the switch, so nothing is
            // generated or exported.
            switch (typeOfReport)
            {
                case TypeOfReport.FunctionalTest:
                    {
                        var functionalTestsReport = new AquariusFunctionalTestsReport(base.GetActCustomerReport(), devNumber);
                        functionalTestsReport.UpdateSignatureFile(await base.GetSignatureFile());
                        functionalTestsReport.UpdateDeviceInformation(await base.GetDeviceInformation());
                        functionalTestsReport.FinalizeReportTables();
                        functionalTestsReport.GenerateReport(GetFinalizedReportPath());

                        await ExportReportAsync();
                        base.DeleteFile(TypeOfReport.FunctionalTest);
                    }

                    break;

                case TypeOfReport.Maintenance:
                    {
                        var functionalTestReport = new AquariusMaintenanceReport(base.GetActCustomerReport(), devNumber);
                        functionalTestReport.UpdateSignatureFile(await base.GetSignatureFile());
                        functionalTestReport.UpdateDeviceInformation(await base.GetDeviceInformation());
                        // Tables are finalized only after both awaited inputs are set, and the
                        // report is generated only after that.
                        functionalTestReport.FinalizeReportTables();
                        functionalTestReport.GenerateReport(GetFinalizedReportPath());

                        await ExportReportAsync();
                        base.DeleteFile(TypeOfReport.Maintenance);
                    }

                    break;
            }
        }

        #endregion
    }
}
