/*
 * Report type for Aquarius maintenance reports that adds nothing of its own and passes the
 * customer report and the optional device name straight to AquariusMaintenanceBaseReport.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators
{
    public class AquariusMaintenanceReport : AquariusMaintenanceBaseReport
    {
        public AquariusMaintenanceReport(ICustomerReport customerReport, string deviceName = "")
            : base(customerReport, deviceName)
        {

        }


    }
}
