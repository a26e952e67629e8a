using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators
{
	public static partial class AquariusTableHelper
	{
		/// <summary>
		/// Builds the report table for the interface cable test when the check was not performed.
		/// Both rows carry PRIRONOR.Lars3.Balance.Properties.Text.NA as the result, and each label starts with the interface prefix
		/// and ": ".
		/// </summary>
		public static Table GetGeneratorInterfaceCableTestNaTable(string tableIdWithSerialNumber)
		{
			var interfacePrefix = AquariusText.GeneratorElectrodeOneInterfacePrefix;
			// The column set is looked up from the table id taken out of the id with serial
			// number. The full id with serial number stays the table's own id.
			var table = (Table)TableBuilder.createTable(tableIdWithSerialNumber, "", GetReportTableColumns(GetTableId(tableIdWithSerialNumber)));
			TableBuilder.addDataRowToTable(table, "1", "", interfacePrefix + ": " + AquariusText.GeneratorElectrodeSuccessfullyDetected, PRIRONOR.Lars3.Balance.Properties.Text.NA);
			TableBuilder.addDataRowToTable(table, "2", "", interfacePrefix + ": " + AquariusText.GeneratorElectrodeSignalIntegrityTestSuccessful, PRIRONOR.Lars3.Balance.Properties.Text.NA);
			return table;
		}

		/// <summary>
		/// Same two checks as the cable table, but without the interface prefix, and both results
		/// are marked PRIRONOR.Lars3.Balance.Properties.Text.NA.
		/// </summary>
		private static Table GetGeneratorElectrodeFunctionalTestNaTable(string tableIdWithSerialNumber)
		{
			var table = (Table)TableBuilder.createTable(tableIdWithSerialNumber, "", GetReportTableColumns(GetTableId(tableIdWithSerialNumber)));
			TableBuilder.addDataRowToTable(table, "1", "", AquariusText.GeneratorElectrodeSuccessfullyDetected, PRIRONOR.Lars3.Balance.Properties.Text.NA);
			TableBuilder.addDataRowToTable(table, "2", "", AquariusText.GeneratorElectrodeIntegrityTestSuccessful, PRIRONOR.Lars3.Balance.Properties.Text.NA);
			return table;
		}
	}
}
