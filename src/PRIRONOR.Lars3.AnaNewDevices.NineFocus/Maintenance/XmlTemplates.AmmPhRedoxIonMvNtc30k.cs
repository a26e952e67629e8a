/*
 * Builds two fixed XML templates as new XDocument trees, each laid out as pdk-db, resources, one
 * typed record and its param-list, with every value stored in a param element that carries name
 * and type attributes. The mV template fills in a multimeter record, module info and a sequence of
 * ten test points, each built by the static item helper. The NTC template projects two local
 * arrays into sequences: reference resistor data for the toolbox record, and temperature points
 * for the test parameters. Neither method reads or changes shared state, so each call returns a
 * new, independent document.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance;

using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;

public partial class XmlTemplates : BaseXmlTemplates {
	#region XmlTemplates methodes

	/// <summary>
	/// Returns a new document on each call, with its children listed in the order they are written
	/// here. The sequence holds ten items in call order: 0 mV, then pairs of plus and minus 180,
	/// 500, 1000 and 1900 mV, then -1900 mV again. The two -1900 mV items differ only by the
	/// high-impedance flag, which is true on the last item alone. No XDeclaration is passed, unlike
	/// the NTC template, so this document's Declaration property stays null.
	/// </summary>
	public XDocument GetAmmPhRedoxIonMvXml() => new(
				new XElement("pdk-db",
					new XElement("resources",
						new XElement("record",
							new XAttribute("type", "LarsFunctionalTestmVRecord"),
							new XElement("param-list",
								new XElement("param",
									new XAttribute("name", "method_id"),
									new XAttribute("type", "string"),
									"SpHAMMITpMV"),
							new XElement("param",
								new XAttribute("name", "overall_status"),
								new XAttribute("type", "enum"),
								new XAttribute("subtype", "EStatus"),
								new XAttribute("reflection", "kLarsStatusNoImportFile"),
								"3"),
							new XElement("param",
								new XAttribute("name", "dvm"),
								new XAttribute("type", "record"),
								new XElement("record",
									new XAttribute("type", "LarsDvm"),
									new XElement("param-list",
										new XElement("param",
											new XAttribute("name", "connection"),
											new XAttribute("type", "enum"),
											new XAttribute("subtype", "EStatus"),
											new XAttribute("reflection", "kLarsStatusFailed"),
											"0"),
										new XElement("param",
											new XAttribute("name", "snr"),
											new XAttribute("type", "string"),
											"MY64009081"),
										new XElement("param",
											new XAttribute("name", "model"),
											new XAttribute("type", "string"),
											"MODEL DMM6500"),
										new XElement("param",
											new XAttribute("name", "info"),
											new XAttribute("type", "string"),
											string.Empty)))),
						new XElement("param",
							new XAttribute("name", "module_info"),
							new XAttribute("type", "record"),
							new XElement("record",
								new XAttribute("type", "LarsModule"),
								new XElement("param-list",
									new XElement("param",
										new XAttribute("name", "snr"),
										new XAttribute("type", "string"),
										"A000001942"),
									new XElement("param",
										new XAttribute("name", "module_typ"),
										new XAttribute("type", "string"),
										"AMM pH Redox Ion")))),
						new XElement("param",
							new XAttribute("name", "sequence_func_test_parameters"),
							new XAttribute("type", "sequence"),
							new XAttribute("sequenceType", "record"),
							CreateFunctionalTestItem(0.0M, false),
							CreateFunctionalTestItem(180.0M, false),
							CreateFunctionalTestItem(-180.0M, false),
							CreateFunctionalTestItem(500.0M, false),
							CreateFunctionalTestItem(-500.0M, false),
							CreateFunctionalTestItem(1000.0M, false),
							CreateFunctionalTestItem(-1000.0M, false),
							CreateFunctionalTestItem(1900.0M, false),
							CreateFunctionalTestItem(-1900.0M, false),
							CreateFunctionalTestItem(-1900.0M, true)))))));

	/// <summary>
	/// Builds one sequence item whose test status starts as "0", with unit enum "2", one replicate,
	/// a delay of "10" and an empty measured_values sequence; only the flag and the nominal value
	/// vary between calls. The flag is written through bool.ToString and ToLower, so true becomes
	/// "true". The nominal value is formatted with the invariant culture, and because decimal keeps
	/// its scale, -180.0M is written as "-180.0" on any machine locale.
	/// </summary>
	private static XElement CreateFunctionalTestItem(decimal nominalValue, bool isHighImpedance) =>
		new("item",
			new XElement("record",
				new XAttribute("type", "LarsFunctionalTestmVParameters"),
						new XElement("param-list",
							new XElement("param",
								new XAttribute("name", "test"),
								new XAttribute("type", "enum"),
								new XAttribute("subtype", "EStatus"),
								new XAttribute("reflection", "kLarsStatusFailed"),
								"0"),
							new XElement("param",
								new XAttribute("name", "is_high_impedence_point"),
								new XAttribute("type", "boolean"),
								isHighImpedance.ToString().ToLower()),
							new XElement("param",
								new XAttribute("name", "nominal_value"),
								new XAttribute("type", "decfloat"),
								nominalValue.ToString(CultureInfo.InvariantCulture)),
							new XElement("param",
								new XAttribute("name", "nominal_value_unit"),
								new XAttribute("type", "enum"),
								new XAttribute("subtype", "ECommonUnit"),
								new XAttribute("reflection", "eCommonUnit_mV"),
								"2"),
							new XElement("param",
								new XAttribute("name", "number_of_replicates"),
								new XAttribute("type", "int"),
								"1"),
							new XElement("param",
								new XAttribute("name", "delay"),
								new XAttribute("type", "int"),
								"10"),
							new XElement("param",
								new XAttribute("name", "measured_values"),
								new XAttribute("type", "sequence"),
								new XAttribute("sequenceType", "record")))));

	/// <summary>
	/// Builds the temperature template from two local arrays; the overall and per-point status
	/// values start as "0", and the module and toolbox strings are fixed literals.
	/// </summary>
	public XDocument GetAmmPhRedoxIonNtc30kXml() {
		// Each tuple feeds one toolbox_values item in array order: Designation and Nominal go into
		// resistor_designation and nominal_value, and Certified is written unchanged into
		// certified_value. Nominal is a decimal, so its text comes from LINQ to XML's own
		// conversion, not from a culture-specific ToString call. For example, 4528.00M keeps both
		// trailing zeros because decimal stores its scale.
		var toolBoxVales = new[] {
			(Designation: "NTC 30 kΩ, 0 °C", Nominal: 94980.0M, Certified: "XXXXX_94979.8"),
			(Designation: "NTC 30 kΩ, 25 °C", Nominal: 30000.0M, Certified: "XXXXX_30010.2"),
			(Designation: "NTC 30 kΩ, 50 °C", Nominal: 10969.0M, Certified: "XXXXX_10970.3"),
			(Designation: "NTC 30 kΩ, 75 °C", Nominal: 4528.00M, Certified: "XXXXX_4528.78"),
			(Designation: "NTC 30 kΩ, 100 °C", Nominal: 2070.00M, Certified: "XXXXX_2069.87")};
		// Each value becomes the nominal_value of one LarsTempFunctionalTestParameters item,
		// tagged with unit enum "23". The five values repeat the temperatures in the five
		// designations above, in the same order, so the two sequences line up item by item. Adding
		// or removing a point in one array does not change the other.
		decimal[] resultDeviation = [
			 0.0M,
			 25.0M,
			 50.0M,
			 75.0M,
			 100.0M
		];
		// The declaration gives version 1.0, utf-8 and standalone "yes". XDocument.Save writes
		// this declaration, while XDocument.ToString leaves it out. Both Select projections are
		// enumerated while the XElement constructors run, so the items exist in the tree once this
		// expression returns. The sequence_temp_func_test_parameters param is a sibling of
		// toolbox_info in the outer param-list, not a child of it.
		return new XDocument(
			new XDeclaration("1.0", "utf-8", "yes"),
			new XElement("pdk-db",
				new XElement("resources",
					new XElement("record",
						new XAttribute("type", "LarsTempFunctionalTestRecord"),
						new XElement("param-list",
							new XElement("param",
								new XAttribute("name", "method_id"),
								new XAttribute("type", "string"),
								"SpHAMMITpNTC"),
							new XElement("param",
								new XAttribute("name", "overall_status"),
								new XAttribute("type", "enum"),
								new XAttribute("subtype", "EStatus"),
								new XAttribute("reflection", "kLarsStatusFailed"),
								"0"),
							new XElement("param",
								new XAttribute("name", "module_info"),
								new XAttribute("type", "record"),
								new XElement("record",
									new XAttribute("type", "LarsModule"),
									new XElement("param-list",
										new XElement("param",
											new XAttribute("name", "snr"),
											new XAttribute("type", "string"),
											"XXXXX_C123456789"),
										new XElement("param",
											new XAttribute("name", "module_typ"),
											new XAttribute("type", "string"),
											"SB DES pH Redox Ion")))),
							new XElement("param",
							  new XAttribute("name", "toolbox_info"),
							  new XAttribute("type", "record"),
							  new XElement("record",
							    new XAttribute("type", "LarsToolBox"),
							    new XElement("param-list",
							      new XElement("param",
							        new XAttribute("name", "pk"),
							        new XAttribute("type", "string"),
							        "Servicetool_kit_temperature"),
							      new XElement("param",
							        new XAttribute("name", "manufacturer"),
							        new XAttribute("type", "string"),
							        "XXXXX_Example Instruments"),
							      new XElement("param",
							        new XAttribute("name", "manufacture_type"),
							        new XAttribute("type", "string"),
							        "XXXXX_ Meter calibration kit"),
							      new XElement("param",
							        new XAttribute("name", "serial_number"),
							        new XAttribute("type", "string"),
							        "XXXXX_123456789"),
							      new XElement("param",
							        new XAttribute("name", "certificate_number"),
							        new XAttribute("type", "string"),
							        "XXXXX_SCS 41258"),
							      new XElement("param",
							        new XAttribute("name", "certificate_date"),
							        new XAttribute("type", "datetime"),
							        "XXXXX_2025-02-06T00:00:00.000"),
							      new XElement("param",
							        new XAttribute("name", "expired_date"),
							        new XAttribute("type", "datetime"),
							        "XXXXX_2027-02-05T00:00:00.000"),
							      new XElement("param",
							        new XAttribute("name", "toolbox_values"),
							        new XAttribute("type", "sequence"),
							        new XAttribute("sequenceType", "record"),
							        toolBoxVales.Select(item =>
							          new XElement("item",
							            new XElement("record",
							              new XAttribute("type", "ToolBoxValues"),
							              new XElement("param-list",
							                new XElement("param",
							                  new XAttribute("name", "resistor_designation"),
							                  new XAttribute("type", "string"),
							                  item.Designation),
							                new XElement("param",
							                  new XAttribute("name", "temperature_type"),
							                  new XAttribute("type", "userenum"),
							                  new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"),
							                  new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"),
							                  "1"),
							                new XElement("param",
							                  new XAttribute("name", "nominal_value"),
							                  new XAttribute("type", "decfloat"),
							                  item.Nominal),
							                new XElement("param",
							                  new XAttribute("name", "certified_value"),
							                  new XAttribute("type", "decfloat"),
							                  item.Certified),
							                new XElement("param",
							                  new XAttribute("name", "unit"),
							                  new XAttribute("type", "enum"),
							                  new XAttribute("subtype", "ECommonUnit"),
							                  new XAttribute("reflection", "eCommonUnit_Ohm"),
							                  "27"))))))))),
						new XElement("param",
							new XAttribute("name", "sequence_temp_func_test_parameters"),
							new XAttribute("type", "sequence"),
							new XAttribute("sequenceType", "record"),
							resultDeviation.Select(v =>
								new XElement("item",
								new XElement("record",
								new XAttribute("type", "LarsTempFunctionalTestParameters"),
								new XElement("param-list",
									new XElement("param",
										new XAttribute("name", "test"),
										new XAttribute("type", "enum"),
										new XAttribute("subtype", "EStatus"),
										new XAttribute("reflection", "kLarsStatusFailed"),
										"0"),
									new XElement("param",
										new XAttribute("name", "nominal_value"),
										new XAttribute("type", "decfloat"),
										v),
									new XElement("param",
										new XAttribute("name", "nominal_value_unit"),
										new XAttribute("type", "enum"),
										new XAttribute("subtype", "ECommonUnit"),
										new XAttribute("reflection", "eCommonUnit_Centigrade"),
										"23"),
									new XElement("param",
										new XAttribute("name", "number_of_replicates"),
										new XAttribute("type", "int"),
										"1"),
									new XElement("param",
										new XAttribute("name", "delay"),
										new XAttribute("type", "int"),
										"10"),
									new XElement("param",
										new XAttribute("name", "measured_values"),
										new XAttribute("type", "sequence"))))))))))));
	}
	#endregion
}
