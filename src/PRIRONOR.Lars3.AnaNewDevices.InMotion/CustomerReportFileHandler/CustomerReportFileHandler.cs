/*
 * Turns the current customer report into a finished document for one of two report types, using
 * the base handler's shared helpers. CreateDefReportXmlAsync chooses a generator class by report
 * type and feeds it the active customer report, the signature file and the device information. It
 * then writes the report to the finalized path, exports it, and deletes the file for that report
 * type.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.CustomerReportFileHandler
{
    using System.Threading.Tasks;

    using PRIRONOR.Lars3.AnaNewDevices.InMotion.CustomerReportXmlGenerators;
    using PRIRONOR.Lars3.DSM.Arm.V1;
    using PRIRONOR.Lars3.WorkflowBase.CustomerReportFileHandler;

    /// <summary>
    /// The customer report file handler.
    /// </summary>
    public class CustomerReportFileHandler : CustomerReportBaseFileHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomerReportFileHandler"/> class.
        /// </summary>
        /// <param name="core">The CORE interface.</param>
        /// <param name="armService">The ARM service.</param>
        public CustomerReportFileHandler(ICore core, IArmService armService)
            : base(core, armService)
        {
        }

        /// <summary>
        /// The create xml data async.
        /// </summary>
        /// <param name="typeOfReport">The type of report.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public override async Task CreateDefReportXmlAsync(TypeOfReport typeOfReport)
        {
            // Only FunctionalTestsReport and Maintenance are handled; any other value leaves the
            // switch without generating, exporting or deleting anything.
            switch (typeOfReport)
            {
                case TypeOfReport.FunctionalTestsReport:
                    {
                        var functionalTestsReport = new InMotionFunctionalTestsReport(this.GetActCustomerReport());
                        // The signature and device information are awaited and passed in one after
                        // another, so both are in the generator before GenerateReport runs.
                        functionalTestsReport.UpdateSignatureFile(await this.GetSignatureFile());
                        functionalTestsReport.UpdateDeviceInformation(await this.GetDeviceInformation());
                        functionalTestsReport.GenerateReport(this.GetFinalizedReportPath());
                        // The export is awaited only after GenerateReport has been called with the
                        // finalized path.
                        await this.ExportReportAsync();
                        // Deletion comes last and is given the same report type as this case.
                        this.DeleteFile(TypeOfReport.FunctionalTestsReport);
                        break;
                    }

                // Follows the same steps as the functional tests branch, but uses the maintenance
                // generator and deletes the Maintenance file.
                case TypeOfReport.Maintenance:
                    {
                        var maintenanceReport = new InMotionMaintenanceReport(this.GetActCustomerReport());
                        maintenanceReport.UpdateSignatureFile(await this.GetSignatureFile());
                        maintenanceReport.UpdateDeviceInformation(await this.GetDeviceInformation());
                        maintenanceReport.GenerateReport(this.GetFinalizedReportPath());
                        await this.ExportReportAsync();
                        this.DeleteFile(TypeOfReport.Maintenance);
                        break;
                    }
            }
        }
    }
}
