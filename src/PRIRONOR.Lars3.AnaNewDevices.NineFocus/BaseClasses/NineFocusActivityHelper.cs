namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using PRIRONOR.Lars3.Activity.Checklist;
	using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
	using PRIRONOR.Lars3.Record;
	using System.IO;
	using System.Xml;
	using System.Xml.Linq;
	using System.Xml.Xsl;

	using OfficeOpenXml;
	using OfficeOpenXml.Style;
	using PRIRONOR.Lars3.DSM.Arm.V1;

	/// <summary>
	/// Class containing methods for NineFocus activities.
	/// </summary>
	public class NineFocusActivityHelper : INineFocusActivityHelper, IUniqueExtension
	{
		#region constants
		// Creating an XSLT file to use in the creation of Excel file.
		private string calibrationXslt = @"<?xml version=""1.0"" encoding=""utf-8""?>
<xsl:stylesheet version=""1.0""
    xmlns:xsl=""http://www.w3.org/1999/XSL/Transform"">
  <!-- output as plain text CSV -->
  <xsl:output method=""text"" encoding=""UTF-8""/>

  <!-- root template: write header, then recurse -->
  <xsl:template match=""/CalibrationReport"">
    <xsl:text>Category,Item,Value&#10;</xsl:text>
    <xsl:apply-templates/>
  </xsl:template>

  <!-- generic: any element with no element-children is a leaf -->
  <xsl:template match=""*"">
    <xsl:choose>
      <xsl:when test=""not(*)"">
        <!-- parent name, this node name, node text -->
        <xsl:value-of select=""name(..)""/>
        <xsl:text>,</xsl:text>
        <xsl:value-of select=""name()""/>
        <xsl:text>,</xsl:text>
        <xsl:value-of select=""normalize-space(.)""/>
        <xsl:text>&#10;</xsl:text>
      </xsl:when>
      <xsl:otherwise>
        <!-- recurse into children -->
        <xsl:apply-templates/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>";
		#endregion

		#region fields
		private ICore _core;
		private IRecordService _recordService;
		#endregion

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NineFocusActivityHelper"/> class.
		/// </summary>
		/// <param name="core">The core.</param>
		/// <param name="recordService">The record service.</param>
		public NineFocusActivityHelper(ICore core, IRecordService recordService)
		{
			this._recordService = recordService;
			this._core = core;
		}
		#endregion

		#region methods

		/// <summary>
		/// Gets the result.
		/// </summary>
		/// <param name="testIdentifier">The test identifier.</param>
		/// <param name="Checklist">The checklist.</param>
		/// <returns>The result for the given test identifier.</returns>
		public ExecutorResult GetResult(string testIdentifier, IEnumerable<IChecklistItem> Checklist)
		{
			foreach (var item in Checklist)
			{
				if (item.Identifier == testIdentifier)
				{
					foreach (var option in item.Options)
					{
						if (option.IsChecked)
						{
							// Returns on the first checked option of the first item with a
							// matching identifier. Later duplicates of that identifier are never
							// looked at.
							return option.RelatedResult;
						}
					}
				}
			}

			// None means no item has this identifier or none of its options is checked.
			return ExecutorResult.NoInfo;
		}

		/// <summary>
		/// Sets the result.
		/// </summary>
		/// <param name="result">The result.</param>
		/// <param name="testIdentifier">The test identifier.</param>
		/// <param name="Checklist">The checklist.</param>
		public void SetResult(ExecutorResult result, string testIdentifier, IEnumerable<IChecklistItem> Checklist)
		{
			foreach (var item in Checklist)
			{
				if (item.Identifier == testIdentifier)
				{
					foreach (var option in item.Options)
					{
						if (option.RelatedResult == result)
						{
							// This only checks options; none are cleared. Several options can end
							// up checked, and GetResult then returns whichever checked option
							// comes first.
							option.IsChecked = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Appends the checklist table.
		/// </summary>
		/// <param name="formattedResult">The formatted result.</param>
		/// <param name="Checklist">The checklist.</param>
		public void AppendChecklistTable(FormattedResult formattedResult, IEnumerable<IChecklistItem> Checklist)
		{
			foreach (IChecklistItem checklistItem in Checklist)
			{
				if (checklistItem.Options.Any())
				{
					formattedResult.AppendParameter(new TranslatableParameter
					{
						Key = checklistItem.Identifier,
						Value = checklistItem.Options.First(option => option.IsChecked).NameKey
					});
				}
			}

			formattedResult.AppendTitle(new Title { Key = "NineFocus:EmptyString" }); // valid result lag i en titelwidget, den är menad för att ha en tom rad under sig
		}

		/// <summary>
		/// Gets the system info.
		/// </summary>
		/// <returns>The system info, a list of modules.</returns>
		public List<INineFocusModuleDefinition> GetSystemInfo()
		{
			List<INineFocusModuleDefinition> result = null;

			try
			{
				var dictionaries = _core.Context.AdditionalInfoDictionaries.GetAdditionalInfoDictionaries();

				// Only the first dictionary is consulted. A null or empty collection leaves the
				// result null.
				if (dictionaries?.Count > 0)
				{
					dictionaries[0].TryGetValue("SystemOverview", out var rawResult);
					// A missing key or a value of any other type also leaves the result null.
					// Together with the swallowed exceptions, callers must treat null as "no
					// system info".
					if (rawResult is List<INineFocusModuleDefinition>)
					{
						result = (List<INineFocusModuleDefinition>)rawResult;
					}
				}
			}
			catch (Exception)
			{
			}

			return result;
		}

		/// <summary>
		/// Tells if a EasyMix module is connected for the specified channel.
		/// </summary>
		/// <param name="channel">The channel.</param>
		/// <returns>Whether the module is conencted.</returns>
		public bool IsEasyMixConnected(int channel)
		{
			try
			{
				// GetSystemInfo can return null, and Any then throws ArgumentNullException. The
				// catch turns that into false, so "no info" reads the same as "not connected".
				return this.GetSystemInfo().Any(o => o.EasyMixIsConnected && o.ModuleChannel == channel);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Get a list of all module XML reports.
		/// </summary>
		/// <param name="path">The path to where the XML files could be found.</param>
		/// <param name="containsString">A string that is contained in the specific XML files.</param>
		/// <returns>A list of all module XML reports.</returns>
		public List<string> ToolFileList(string path, string containsString)
		{
			// Searches only the top directory, not subfolders. Contains is an ordinal,
			// case-sensitive match on the file name alone, so an empty containsString returns
			// every file.
			return Directory.GetFiles(path).Where(file => Path.GetFileName(file).Contains(containsString)).ToList();
		}

		/// <summary>
		/// A method to create a record for a test done with nine focus.
		/// </summary>
		/// <param name="activityName">The name of the activity.</param>
		/// <param name="Checklist">The checklist of results.</param>
		/// <param name="foundModules">The list of modules to choose from.</param>
		/// <param name="serialNumbers">The serial numbers of the modules.</param>
		/// <param name="selectedModuleIndex">The selected module index.</param>
		/// <param name="remark">The remark.</param>
		/// <param name="name">The name.</param>
		public void CreateModuleRecord(string activityName, IEnumerable<IChecklistItem> Checklist, List<INineFocusModuleDefinition> foundModules, List<string> serialNumbers, int selectedModuleIndex, string remark, string name)
		{
			// The record must be started before parts are appended and finished last; FinishRecord
			// takes the device and name that close it.
			this._recordService.StartRecord(activityName);

			var result = new FormattedResult();

			// Results
			var deviceSerialNo = serialNumbers.ElementAt(selectedModuleIndex);
			// A serial with no matching module leaves device null. The record is still written,
			// with an empty Device part.
			var device = foundModules.FirstOrDefault(m => m.ModuleSerialNumber == deviceSerialNo);

			result.AppendTitle(new Title { Key = "Base:Results" });
			result.AppendParameter(new Parameter2 { Key = "NineFocus:ModuleSnr", Value = deviceSerialNo });
			// Checklist rows sit between the module serial and the remark, so they appear in that
			// order in the record.
			this.AppendChecklistTable(result, Checklist);
			result.AppendParameter(new ChecklistParameter { Key = "Base:RemarksTitle", Value = remark });

			_recordService.AppendPart(result);

			var part = new Device();

			if (device != null)
			{
				part.ModelName = device.ModuleName;
				part.SerialNumber = device.ModuleSerialNumber;
				// ModuleType is stored as its ToString form, which is the enum name or its number.
				part.ModelType = device.ModuleType.ToString();
			}

			this._recordService.FinishRecord(part, name);
		}
		#endregion

		private XDocument GetTestXml()
		{
			// Every field holds fixed text, so the resulting sheet always has the same rows and
			// values whatever device is connected.
			var xDoc = new XDocument(
				new XDeclaration("1.0", "utf-8", "yes"),
				new XElement(
					"CalibrationReport",
					new XElement(
						"Device",
						new XElement("Name", "NineFocus AMM pH / Redox / Ion"),
						new XElement(
							"MeasuringDevice",
							new XElement("SerialNumber", "from export xml"),
							new XElement("FirmwareVersion", "from export xml"))),
					new XElement(
						"TestEquipment",
							new XElement(
							"MeterCalibrationKit",
							new XElement("Name", "Temperature Resistors"),
							new XElement("Manufacturer", "from Service Tool data"),
							new XElement("CertificateNumber", "from Service Tool data"),
							new XElement("Model", "from Service Tool data"),
							new XElement("DateOfCertificate", "from Service Tool data"),
							new XElement("SerialNumber", "from Service Tool data"),
							new XElement(
								"DesignationValues",
								new XElement("Designation", new XAttribute("name", "NTC 30 kΩ, 0°C"), "from Service Tool data"),
								new XElement("Designation", new XAttribute("name", "NTC 30 kΩ, 25°C"), "from Service Tool data"),
								new XElement("Designation", new XAttribute("name", "NTC 30 kΩ, 50°C"), "from Service Tool data"),
								new XElement("Designation", new XAttribute("name", "NTC 30 kΩ, 75°C"), "from Service Tool data"),
								new XElement("Designation", new XAttribute("name", "NTC 30 kΩ, 100°C"), "from Service Tool data"))),
							new XElement(
								"SevenConductivityISFETKit",
								new XElement("Manufacturer", "from Service Tool data"),
								new XElement("CertificateNumber", "from Service Tool data"),
								new XElement("Model", "from Service Tool data"),
								new XElement("DateOfCertificate", "from Service Tool data"),
								new XElement("SerialNumber", "from Service Tool data"),
								new XElement(
									"DesignationValues",
									new XElement("Designation", new XAttribute("name", "Conductivity 10 Ω"), "from Service Tool data"),
									new XElement("Designation", new XAttribute("name", "Conductivity 150 Ω"), "from Service Tool data"),
									new XElement("Designation", new XAttribute("name", "Conductivity 1.5 kΩ"), "from Service Tool data"),
									new XElement("Designation", new XAttribute("name", "Conductivity 15 kΩ"), "from Service Tool data"),
									new XElement("Designation", new XAttribute("name", "Conductivity 150 kΩ"), "from Service Tool data"),
									new XElement("Designation", new XAttribute("name", "Conductivity 1 MΩ"), "from Service Tool data")))),
					new XElement(
						"AsFoundLeft",
						new XElement(
							"ConductivityResistanceInput",
							new XElement("NominalValue", "Measured value [Ω]"),
							new XElement(
								"Values",
								new XElement("Value", new XAttribute("name", "10 Ω"), "from export xml"),
								new XElement("Value", new XAttribute("name", "150 Ω"), "from export xml"),
								new XElement("Value", new XAttribute("name", "1.5 kΩ"), "from export xml"),
								new XElement("Value", new XAttribute("name", "15 kΩ"), "from export xml"),
								new XElement("Value", new XAttribute("name", "150 kΩ"), "from export xml"),
								new XElement("Value", new XAttribute("name", "1 MΩ"), "from export xml"))),
						new XElement(
							"TemperatureNTC30kOhmSensorInputInternal",
							new XElement("Designation", "Measured value [°C]"),
							new XElement(
								"Values",
								new XElement("Value", new XAttribute("name", "NTC 30 kΩ, 0°C"), "from export xml"),
								new XElement("Value", new XAttribute("name", "NTC 30 kΩ, 25°C"), "from export xml"),
								new XElement("Value", new XAttribute("name", "NTC 30 kΩ, 50°C"), "from export xml"),
								new XElement("Value", new XAttribute("name", "NTC 30 kΩ, 75°C"), "from export xml"),
								new XElement("Value", new XAttribute("name", "NTC 30 kΩ, 100°C"), "from export xml"))),
						new XElement(
							"TemperatureNTC30kOhmSensorInputExternal",
							new XElement("Designation", "Measured value [°C]"),
							new XElement(
								"Values",
								new XElement("Value", new XAttribute("name", "NTC 30 kΩ, 0°C"), "from export xml"),
								new XElement("Value", new XAttribute("name", "NTC 30 kΩ, 25°C"), "from export xml"),
								new XElement("Value", new XAttribute("name", "NTC 30 kΩ, 50°C"), "from export xml"),
								new XElement("Value", new XAttribute("name", "NTC 30 kΩ, 75°C"), "from export xml"),
								new XElement("Value", new XAttribute("name", "NTC 30 kΩ, 100°C"), "from export xml"))))));

			return xDoc;
		}

		/// <summary>
		/// Creates the excel file from the XML export.
		/// </summary>
		public void CreateXlst()
		{
			// 1) Build your in-memory XDocument
			XDocument xDoc = this.GetTestXml();

			// 2) Load & execute the XSLT
			var xslt = new XslCompiledTransform();
			// The stylesheet is compiled from the string field each time this runs; nothing is
			// cached between calls.
			using (var xsltIn = new StringReader(this.calibrationXslt))
			using (var xsltReader = XmlReader.Create(xsltIn))
			{
				xslt.Load(xsltReader); // from string
			}

			string csv;
			// The XSLT writes one line per leaf element as "parent,element,text". For example, the
			// Name leaf under Device becomes "Device,Name,NineFocus AMM pH / Redox / Ion".
			// Attributes are not emitted, so every Designation or Value row shows only its parent
			// and element names plus the text, without its "name" label.
			using (var xin = new StringReader(xDoc.ToString()))
			using (var reader = XmlReader.Create(xin))
			using (var strOut = new StringWriter())
			{
				xslt.Transform(reader, null, strOut);
				csv = strOut.ToString();
			}

			// 3) Split into lines & cells
			var lines = csv.Split(
				new[] { '\n' },
				StringSplitOptions.RemoveEmptyEntries);

			// 4) Create the Excel package
			using (var pkg = new ExcelPackage())
			{
				var ws = pkg.Workbook.Worksheets.Add("CalibrationReport");

				for (int r = 0; r < lines.Length; r++)
				{
					// split by column; because we emitted only 2 commas, max 3 pieces
					var cells = lines[r].Split(new[] { ',' }, 3);
					for (int c = 0; c < cells.Length; c++)
					{
						// EPPlus cell addresses are 1-based, so zero-based row and column indexes
						// are shifted by one. Row 1 holds the "Category,Item,Value" header.
						ws.Cells[r + 1, c + 1].Value = cells[c];
					}
				}

				// 5) Save to disk
				var outputFile = new FileInfo("CalibrationReport.xlsx");
				// The relative file name resolves against the process's current working directory,
				// and an existing file there is overwritten.
				pkg.SaveAs(outputFile);
				Console.WriteLine("Written " + outputFile.FullName);
			}
		}
	}
}
