/*
 * Generates the mass comparator certificate XML by passing the base generator a
 * MassComparatorXmlSerializer. The protected constructor lets derived generators supply a
 * different serializer.
 */
using System;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;

namespace PRIRONOR.Lars3.Balance.CustomerReportXmlGenerators.MassComparator
{
	public class MassComparatorXmlGenerator : CertificateBaseXmlGenerator
	{
		public MassComparatorXmlGenerator(String filename, ICustomerReport inReport)
			: base(filename, inReport, new MassComparatorXmlSerializer())
		{
		}

		protected MassComparatorXmlGenerator(String Filename, ICustomerReport inReport, IReportItemSerializer inSerializer) : base(Filename, inReport, inSerializer)
		{
		}
	}
}
