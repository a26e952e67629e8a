namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Certification.Report.CertificateReport.DataManager
{
    /// <summary>
    /// Keeps a finished certificate report of the connected device.
    /// </summary>
    public interface ISevenDirectCertificateReportStoreManager
    {
        /// <summary>
        /// Stores a copy of the certificate report file, stamped with the time and the device.
        /// </summary>
        void StoreCertificateReport(string certificateReportFullPath);
    }
}
