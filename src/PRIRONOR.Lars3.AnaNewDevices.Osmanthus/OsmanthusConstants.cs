using System.Collections.Generic;
using System.IO;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus
{
	/// <summary>
	/// Model names, property addresses and folders of this device family.
	/// </summary>
	public static class OsmanthusConstants
	{
		/// <summary>
		/// Model name of each model, as the device database and the instrument report it.
		/// </summary>
		public static Dictionary<UvVisModelList, string> OsmanthusModelType => new Dictionary<UvVisModelList, string>
		{
			{ UvVisModelList.None, "" },
			{ UvVisModelList.EasyUv, "EasyUV" },
			{ UvVisModelList.EasyVis, "EasyVIS" },
		};

		/// <summary>
		/// Dotted paths naming device properties; they must match the device's own property names
		/// exactly.
		/// </summary>
		public static string SerialNumberPropertyAddress => "Setup.Device.Serialnumber";
		public static string OpticalUnitIdPropertyAddress => "Setup.Device.OpticalUnitId";
		public static string ModelTypePropertyAddress => "Setup.Device.ModelType";
		public static string LampUsagePropertyAddress => "Statistics.Lamp.Usage";
		public static string LastServiceDatePropertyAddress => "Service.LastDate";
		public static string NextServiceDatePropertyAddress => "Service.NextDate";
		public static string FilterInitializationPropertyAddress => "Status.FilterInitialization";
		public static string GratingInitializationPropertyAddress => "Status.GratingInitialization";
		public static string WavelengthCalibrationPropertyAddress => "Status.WavelengthCalibration";
		public static string LightSourceInitializationPropertyAddress => "Status.LightSourceInitialization";
		public static string LidStatusPropertyAddress => "Status.Lid";
		public static string BarcodePropertyAddress => "Status.Barcode";
		public static string SampleHolderPositionPropertyAddress => "Status.SampleHolderPosition";
		public static string FilterPositionPropertyAddress => "Status.FilterPosition";
		public static string CurrentWavelengthPropertyAddress => "Status.CurrentWavelength";
		public static string CurrentSampleEnergyPropertyAddress => "Status.CurrentSampleEnergy";
		public static string CurrentReferenceEnergyPropertyAddress => "Status.CurrentReferenceEnergy";

		/// <summary>
		/// Folder the exported history files are copied to.
		/// </summary>
		public static string HistoryExportResultPath => Path.Combine(CommonBaseConstants.CertificateExportStoragePath, "HistoryExport");

		/// <summary>
		/// Folder the result files of a test are copied to from the instrument: the history export
		/// goes to its own folder, every other test to the certificate temp folder.
		/// </summary>
		public static string ResultPath(OsmanthusTest test)
		{
			return test == OsmanthusTest.HistoryExport ? HistoryExportResultPath : CommonBaseConstants.CertificateTempPath;
		}
	}
}
