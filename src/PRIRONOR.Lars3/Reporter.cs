using PRIRONOR.Lars3.Activity;

namespace PRIRONOR.Lars3
{
  /// <summary>
  /// The kinds of customer report that can be created.
  /// </summary>
  public enum TypeOfReport
  {
    None,
    SmartCheckReport,
    MassComparatorCertificate,
    pHLabCalCert,
    pHLabPM,
    UVVISCertificate,
    UVVISMaintenanceReport,
    TitrationOperationalTest,
    TitrationMaintenance,
    InMotionOperationalTest,
    InMotionMaintenance,
    BuretteCalibration,
    CytoDirectMaintenance,
    CytoDirectPerformanceVerification,
    CytoDirectFunctionalTest,
    pHLabFunctionalTest,
    // Report types of the device workflows; the maintenance report is Maintenance (MaintenanceReport,
    // MainteinanceReport, PreventiveMaintenance and ModuleMaintenance are other names of it that no caller
    // uses), the functional test report is FunctionalTest (MainteinanceReportLite is another name of it)
    Maintenance,
    MaintenanceReport,
    MainteinanceReport,
    MainteinanceReportLite,
    PreventiveMaintenance,
    ModuleMaintenance,
    FunctionalTest,
    FunctionalTests,
    FunctionalTestsReport,
    FunctionalAndVerification,
    PerformanceVerification,
    Verification,
    CertificateReport,
    McEccentricity,
    MassComparatorTest,
    DashboardNoSpRefit,
    AsShipped,
    Skip
  }

  /// <summary>
  /// Creates and fills the customer report file for the report type currently in use.
  /// </summary>
  public interface ICustomerReportFileHandler
  {
    void DeleteFile(TypeOfReport typeOfReport);
    void CreateFile(TypeOfReport typeOfReport);
    System.Threading.Tasks.Task CreateDefReportXmlAsync();
    void AddDataToFile<Section>(Section objectToAdd);
    CustomerReportFunctions.CustomerReport GetActCustomerReport();
    void SetActTypeOfCustomerReport(TypeOfReport reportType);
    TypeOfReport GetActTypeOfCustomerReport();
    /// <summary>
    /// Whether report creation was suspended.
    /// </summary>
    bool WasSuspended();
  }
}

namespace PRIRONOR.Lars3.Activity
{
  /// <summary>
  /// An activity that writes into a customer report. The file handler must be set before it writes.
  /// </summary>
  public interface IReportActivity : IActivity
  {
    void SetCustomerReportFileHandler(ICustomerReportFileHandler customerReportFileHandler);
  }
}
