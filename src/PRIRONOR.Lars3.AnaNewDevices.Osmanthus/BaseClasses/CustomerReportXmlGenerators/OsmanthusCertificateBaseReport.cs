using System;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.CustomerReportXmlGenerators
{
	/// <summary>
	/// Base of this device family's certificate reports: their test sections are named by
	/// <see cref="OsmanthusTest"/>.
	/// </summary>
	public abstract class OsmanthusCertificateBaseReport : AnaNewDevicesCertificateBaseReport
	{
		protected override Type TestTypeEnum => typeof(OsmanthusTest);

		public OsmanthusCertificateBaseReport(ICustomerReport customerReport, string deviceName = "")
			: base(customerReport, deviceName)
		{
		}
	}
}
