using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.CustomerReportXmlGenerators
{
    /// <summary>
    /// The preventive maintenance report of an InMotion: the sections of the functional test report
    /// under the maintenance title, written as a maintenance report.
    /// </summary>
    public class InMotionMaintenanceReport : InMotionFunctionalTestsReport
    {
        public InMotionMaintenanceReport(ICustomerReport customerReport)
            : base(customerReport)
        {
        }

        protected override string FrontPageTitle => InMotionText.MaintenanceReportTitle;

        protected override string ProcedureText => InMotionText.MaintenanceProcedureText;

        protected override string ReportType => "InMotionMaintenanceReport";
    }
}
