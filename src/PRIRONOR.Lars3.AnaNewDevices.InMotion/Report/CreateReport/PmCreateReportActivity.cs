/*
 * Report-creation activity identical to CreateReportActivity except that ShowServiceDates is
 * false, so the report uses the next service date read from the instrument.
 */
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Report.CreateReport {
  public class PmCreateReportActivity: CreateReportActivity {
    public PmCreateReportActivity(ICustomerReportFileHandler customerReportFileHandler, CreateReportSettings createReportSettings, 
      IInMotionCommunication inMotionCommunication) : base(customerReportFileHandler, createReportSettings, inMotionCommunication) {}

    public override bool ShowServiceDates => false;
  }
}
