namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.CustomerReportXmlGenerators
{
	/// <summary>
	/// The steps of this device family that write a section into the customer report; the name of
	/// a value is the id of its section (and of its checklist) in the report.
	/// </summary>
	public enum OsmanthusTest
	{
		PhotometricAccuracy1A,
		PhotometricAccuracy2A,
		WavelengthAccuracy,
		Straylight,
		PhotometricNoise1A,
		PhotometricNoise2A,
		PhotometricNoiseNoRefFile,
		BaselineFlatness,
		HistoryExport,
		VisualChecks,
		Cleaning,
		FunctionalChecks,
		ResetLampUsage
	}
}
