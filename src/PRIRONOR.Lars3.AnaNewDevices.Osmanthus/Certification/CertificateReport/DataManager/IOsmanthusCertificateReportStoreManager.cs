namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Certification.CertificateReport.DataManager
{
	/// <summary>
	/// Keeps a finished certificate report of the connected device.
	/// </summary>
	public interface IOsmanthusCertificateReportStoreManager
	{
		/// <summary>
		/// Stores a copy of the certificate report file, stamped with the time and the device.
		/// </summary>
		void StoreCertificateReport(string certificateReportFullPath);
	}
}
