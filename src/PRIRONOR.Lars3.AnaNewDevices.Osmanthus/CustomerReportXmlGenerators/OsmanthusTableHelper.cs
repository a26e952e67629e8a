using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CustomerReportXmlGenerators
{
	/// <summary>
	/// Builds the customer report tables of this device family's tests.
	/// </summary>
	public static class OsmanthusTableHelper
	{
		/// <summary>
		/// Title of each test's section in the customer report.
		/// </summary>
		public static Dictionary<OsmanthusTest, string> MeasurementSectionTitle => new Dictionary<OsmanthusTest, string>
		{
			{ OsmanthusTest.PhotometricAccuracy1A, $"{OsmanthusText.PhotometricAccuracy} - 1 A" },
			{ OsmanthusTest.PhotometricAccuracy2A, $"{OsmanthusText.PhotometricAccuracy} - 2 A" },
			{ OsmanthusTest.WavelengthAccuracy, OsmanthusText.WavelengthAccuracy },
			{ OsmanthusTest.Straylight, OsmanthusText.Straylight },
			{ OsmanthusTest.PhotometricNoise1A, $"{OsmanthusText.PhotometricNoise} - 1 A" },
			{ OsmanthusTest.PhotometricNoise2A, $"{OsmanthusText.PhotometricNoise} - 2 A" },
			{ OsmanthusTest.PhotometricNoiseNoRefFile, $"{OsmanthusText.PhotometricNoise} - {OsmanthusText.Air}" },
			{ OsmanthusTest.BaselineFlatness, OsmanthusText.BaselineFlatness },
			{ OsmanthusTest.HistoryExport, OsmanthusText.HistoryExportTitle },
			{ OsmanthusTest.VisualChecks, OsmanthusText.VisualChecksTitle },
			{ OsmanthusTest.Cleaning, OsmanthusText.CleaningTask },
			{ OsmanthusTest.FunctionalChecks, OsmanthusText.Checklist },
			{ OsmanthusTest.ResetLampUsage, OsmanthusText.ResetLampUsageTitle }
		};

		/// <summary>
		/// The translated name of an enum value.
		/// </summary>
		public static string GetEnumStringName(Enum enumValue)
		{
			return LocalizationManager.Translate(enumValue.GetKey());
		}

		/// <summary>
		/// The tables of a test's results for one phase of the certificate: a table titled by the
		/// test naming the phase and, when a result file is given, the result file; charts are the
		/// picture files (*.emf) beside the result file whose names start with its name.
		/// </summary>
		public static List<ICustomerReportItem> GetMeasurementResultsTables(OsmanthusTest test, string resultFullPath,
			CertificateWorkflowSection workflowSection, out List<string> chartList)
		{
			chartList = new List<string>();
			var table = TableBuilder.createTable(test.ToString(), MeasurementSectionTitle[test], "", "");
			TableBuilder.addDataRowToTable(table, "WorkflowSection", "", OsmanthusText.Phase,
				workflowSection == CertificateWorkflowSection.AsFound ? OsmanthusText.AsFound : OsmanthusText.AsLeft);

			if (!string.IsNullOrEmpty(resultFullPath))
			{
				TableBuilder.addDataRowToTable(table, "ResultFileName", "", OsmanthusText.ResultFile, Path.GetFileName(resultFullPath));
				var folder = Path.GetDirectoryName(resultFullPath);
				if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
				{
					chartList = Directory.GetFiles(folder, Path.GetFileNameWithoutExtension(resultFullPath) + "*.emf")
						.Select(Path.GetFileName)
						.OrderBy(name => name, StringComparer.Ordinal)
						.ToList();
				}
			}

			return new List<ICustomerReportItem> { table };
		}
	}
}
