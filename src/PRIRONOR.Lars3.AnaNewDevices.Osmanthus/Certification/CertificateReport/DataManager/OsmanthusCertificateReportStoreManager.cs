using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.Certification.Report.CertificateReport.DataManager;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Certification.CertificateReport.DataManager
{
	/// <summary>
	/// Stores the certificate report the way the SevenDirect store manager does: stamped with the
	/// time and the DSM device id, checksummed, in the certificate export folder.
	/// </summary>
	public class OsmanthusCertificateReportStoreManager : SevenDirectCertificateReportStoreManager, IOsmanthusCertificateReportStoreManager
	{
		public OsmanthusCertificateReportStoreManager(ICore core)
			: base(core)
		{
		}
	}
}
