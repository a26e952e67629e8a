/*
 * Builds fixed XML documents, one per public method, each describing a single functional-test
 * record for one module. Every document has the same frame: a pdk-db root, a resources element,
 * one typed record and a param-list of param elements that carry name and type attributes. Each
 * method assembles its whole tree from nested LINQ to XML constructors and returns a new
 * XDocument. There is therefore no shared state and no required call order, and a caller may edit
 * a returned tree without affecting later calls. The methods differ in record type, method_id,
 * module type, calibration-kit block and the list of nominal test points, while the remaining
 * layout repeats across them.
 */
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using System.Xml.Linq;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests
{
    /// <summary>
    /// Declares no fields; every member shown is a parameterless method that returns a freshly
    /// built document, and none of them calls into BaseXmlTemplates. Enum values are written twice:
    /// once as a reflection attribute naming the member and once as numeric element text, for
    /// example reflection kLarsStatusFailed with text 0. Every method keeps the two in step, so
    /// editing one without the other leaves a param whose name and number disagree. Every record
    /// element holds a param-list, and every item element wraps exactly one record.
    /// </summary>
    public class TestXmlTemplates : BaseXmlTemplates
    {
        /// <summary>
        /// Returns the millivolt record, record type LarsFunctionalTestmVRecord, for the module
        /// type AMM pH Redox Ion. Unlike the temperature and conductivity methods, it carries a dvm
        /// record instead of a toolbox_info calibration-kit record. Its overall_status starts as
        /// kLarsStatusNoImportFile with text 3 rather than kLarsStatusFailed. The test-point list
        /// has three items, and each has test kLarsStatusFailed, one replicate, delay 10 and a
        /// measured_values sequence with no items.
        /// </summary>
        public XDocument GetAmmPhRedoxIonMvFunctionTestXml()
        {
            // The three points differ only in nominal_value and is_high_impedence_point: 0.0 mV
            // with false, then -1900.0 mV with false, then -1900.0 mV with true. The last two
            // share a nominal value, so matching points by nominal_value alone yields two hits,
            // and the boolean or the item position is needed to tell them apart. No XDeclaration
            // is passed, so the returned document's Declaration property is null, whereas every
            // method from GetAmmPhRedoxIonPt1000FunctionTestXml onward sets one. The dvm info
            // param is built with attributes only and no content argument.
            return new XDocument(
                new XElement("pdk-db",
                    new XElement("resources",
                        new XElement("record", new XAttribute("type", "LarsFunctionalTestmVRecord"),
                            new XElement("param-list",
                                new XElement("param", new XAttribute("name", "method_id"), new XAttribute("type", "string"), "SpHAMMTSpMV"),
                                new XElement("param", new XAttribute("name", "overall_status"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusNoImportFile"), "3"),
                                new XElement("param", new XAttribute("name", "dvm"), new XAttribute("type", "record"),
                                    new XElement("record", new XAttribute("type", "LarsDvm"),
                                        new XElement("param-list",
                                            new XElement("param", new XAttribute("name", "connection"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                            new XElement("param", new XAttribute("name", "snr"), new XAttribute("type", "string"), "XXXXX_12345678"),
                                            new XElement("param", new XAttribute("name", "model"), new XAttribute("type", "string"), "XXXXX_MODEL DMM650"),
                                            new XElement("param", new XAttribute("name", "info"), new XAttribute("type", "string"))
                                        )
                                    )
                                ),
                                new XElement("param", new XAttribute("name", "module_info"), new XAttribute("type", "record"),
                                    new XElement("record", new XAttribute("type", "LarsModule"),
                                        new XElement("param-list",
                                            new XElement("param", new XAttribute("name", "snr"), new XAttribute("type", "string"), "XXXXX_C123456789"),
                                            new XElement("param", new XAttribute("name", "module_typ"), new XAttribute("type", "string"), "AMM pH Redox Ion")
                                        )
                                    )
                                ),
                                new XElement("param", new XAttribute("name", "sequence_func_test_parameters"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                    new XElement("item",
                                        new XElement("record", new XAttribute("type", "LarsFunctionalTestmVParameters"),
                                            new XElement("param-list",
                                                new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                new XElement("param", new XAttribute("name", "is_high_impedence_point"), new XAttribute("type", "boolean"), "false"),
                                                new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "0.0"),
                                                new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_mV"), "2"),
                                                new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"))
                                            )
                                        )
                                    ),
                                    new XElement("item",
                                        new XElement("record", new XAttribute("type", "LarsFunctionalTestmVParameters"),
                                            new XElement("param-list",
                                                new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                new XElement("param", new XAttribute("name", "is_high_impedence_point"), new XAttribute("type", "boolean"), "false"),
                                                new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "-1900.0"),
                                                new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_mV"), "2"),
                                                new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"))
                                            )
                                        )
                                    ),
                                    new XElement("item",
                                        new XElement("record", new XAttribute("type", "LarsFunctionalTestmVParameters"),
                                            new XElement("param-list",
                                                new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                new XElement("param", new XAttribute("name", "is_high_impedence_point"), new XAttribute("type", "boolean"), "true"),
                                                new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "-1900.0"),
                                                new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_mV"), "2"),
                                                new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"))
                                            )
                                        )
                                    )
                                )
                            )
                        )
                    )
                )
            );
        }

        /// <summary>
        /// Returns a temperature record, LarsTempFunctionalTestRecord, with method_id SpHAMMTSpNTC
        /// for the AMM pH Redox Ion module. It has no dvm block. Instead, toolbox_info describes
        /// the reference kit with pk Servicetool_kit_temperature, several identification strings,
        /// two datetime params and one toolbox_values entry. The single test point asks for 25.0 in
        /// eCommonUnit_Centigrade (text 23), while the kit entry states its values in
        /// eCommonUnit_Ohm (text 27). The point is thus expressed as a temperature and the
        /// reference as a resistance.
        /// </summary>
        public XDocument GetAmmPhRedoxIonNtcFunctionTestXml()
        {
            // The kit entry gives nominal_value 30000.0 and a certified_value that begins with the
            // XXXXX_ prefix. The datetime params begin with that prefix too, so as they stand
            // these strings do not parse as plain decimals or timestamps. temperature_type is a
            // userenum whose subtype is the scoped name
            // lars3::LarsServiceEnums::EServiceTemperatureType, here set to
            // eServiceTemperatureType_NTC30KOM with text 1. measured_values receives string.Empty
            // as content and, unlike the millivolt points, has no sequenceType attribute. No
            // XDeclaration is passed.
            return new XDocument(
                new XElement("pdk-db",
                    new XElement("resources",
                        new XElement("record", new XAttribute("type", "LarsTempFunctionalTestRecord"),
                            new XElement("param-list",
                                new XElement("param", new XAttribute("name", "method_id"), new XAttribute("type", "string"), "SpHAMMTSpNTC"),
                                new XElement("param", new XAttribute("name", "overall_status"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                new XElement("param", new XAttribute("name", "module_info"), new XAttribute("type", "record"),
                                    new XElement("record", new XAttribute("type", "LarsModule"),
                                        new XElement("param-list",
                                            new XElement("param", new XAttribute("name", "snr"), new XAttribute("type", "string"), "XXXXX_C123456789"),
                                            new XElement("param", new XAttribute("name", "module_typ"), new XAttribute("type", "string"), "AMM pH Redox Ion")
                                        )
                                    )
                                ),
                                new XElement("param", new XAttribute("name", "toolbox_info"), new XAttribute("type", "record"),
                                    new XElement("record", new XAttribute("type", "LarsToolBox"),
                                        new XElement("param-list",
                                            new XElement("param", new XAttribute("name", "pk"), new XAttribute("type", "string"), "Servicetool_kit_temperature"),
                                            new XElement("param", new XAttribute("name", "manufacturer"), new XAttribute("type", "string"), "XXXXX_Synerex Alnolor"),
                                            new XElement("param", new XAttribute("name", "manufacture_type"), new XAttribute("type", "string"), "XXXXX_ Meter calibration kit"),
                                            new XElement("param", new XAttribute("name", "serial_number"), new XAttribute("type", "string"), "XXXXX_123456789"),
                                            new XElement("param", new XAttribute("name", "certificate_number"), new XAttribute("type", "string"), "XXXXX_SCS 41258"),
                                            new XElement("param", new XAttribute("name", "certificate_date"), new XAttribute("type", "datetime"), "XXXXX_2025-02-06T00:00:00.000"),
                                            new XElement("param", new XAttribute("name", "expired_date"), new XAttribute("type", "datetime"), "XXXXX_2027-02-05T00:00:00.000"),
                                            new XElement("param", new XAttribute("name", "toolbox_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                                new XElement("item",
                                                    new XElement("record", new XAttribute("type", "ToolBoxValues"),
                                                        new XElement("param-list",
                                                            new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "NTC 30 kΩ, 25 °C"),
                                                            new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"), "1"),
                                                            new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "30000.0"),
                                                            new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "XXXXX_30000.8"),
                                                            new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                        )
                                                    )
                                                )
                                            )
                                        )
                                    )
                                ),
                                new XElement("param", new XAttribute("name", "sequence_temp_func_test_parameters"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                    new XElement("item",
                                        new XElement("record", new XAttribute("type", "LarsTempFunctionalTestParameters"),
                                            new XElement("param-list",
                                                new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "25.0"),
                                                new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Centigrade"), "23"),
                                                new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"), string.Empty)
                                            )
                                        )
                                    )
                                )
                            )
                        )
                    )
                )
            );
        }

        /// <summary>
        /// Returns the temperature record with method_id SpHAMMTSpPT for the AMM pH Redox Ion
        /// module, checked against a Pt1000 kit entry instead of an NTC one. Apart from method_id,
        /// the declaration, the measured_values construction and the toolbox_values entry, its
        /// layout matches GetAmmPhRedoxIonNtcFunctionTestXml. That includes the same module_info,
        /// the same kit identification strings and datetime params, and one 25.0 °C test point with
        /// one replicate and delay 10. The kit entry is designated Pt1000, 25 °C, with
        /// temperature_type eServiceTemperatureType_PT1000 (text 0), nominal_value 1097.35 and
        /// certified_value XXXXX_1097.42, all in eCommonUnit_Ohm.
        /// </summary>
        public XDocument GetAmmPhRedoxIonPt1000FunctionTestXml()
        {
            // This is the first method to pass an XDeclaration: version 1.0, encoding utf-8,
            // standalone yes. The returned document's Declaration property is therefore set.
            // XDocument.ToString leaves the declaration out, while saving the document writes it.
            // The measured_values param here is built with neither a content argument nor a
            // sequenceType attribute, whereas the NTC variant above passes string.Empty. The
            // deeper indentation of the constructor arguments compared with the first two methods
            // does not change the tree.
            return new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                        new XElement("pdk-db",
                            new XElement("resources",
                                new XElement("record", new XAttribute("type", "LarsTempFunctionalTestRecord"),
                                    new XElement("param-list",
                                        new XElement("param", new XAttribute("name", "method_id"), new XAttribute("type", "string"), "SpHAMMTSpPT"),
                                        new XElement("param", new XAttribute("name", "overall_status"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                        new XElement("param", new XAttribute("name", "module_info"), new XAttribute("type", "record"),
                                            new XElement("record", new XAttribute("type", "LarsModule"),
                                                new XElement("param-list",
                                                    new XElement("param", new XAttribute("name", "snr"), new XAttribute("type", "string"), "XXXXX_C123456789"),
                                                    new XElement("param", new XAttribute("name", "module_typ"), new XAttribute("type", "string"), "AMM pH Redox Ion")
                                                )
                                            )
                                        ),
                                        new XElement("param", new XAttribute("name", "toolbox_info"), new XAttribute("type", "record"),
                                            new XElement("record", new XAttribute("type", "LarsToolBox"),
                                                new XElement("param-list",
                                                    new XElement("param", new XAttribute("name", "pk"), new XAttribute("type", "string"), "Servicetool_kit_temperature"),
                                                    new XElement("param", new XAttribute("name", "manufacturer"), new XAttribute("type", "string"), "XXXXX_Synerex Alnolor"),
                                                    new XElement("param", new XAttribute("name", "manufacture_type"), new XAttribute("type", "string"), "XXXXX_ Meter calibration kit"),
                                                    new XElement("param", new XAttribute("name", "serial_number"), new XAttribute("type", "string"), "XXXXX_123456789"),
                                                    new XElement("param", new XAttribute("name", "certificate_number"), new XAttribute("type", "string"), "XXXXX_SCS 41258"),
                                                    new XElement("param", new XAttribute("name", "certificate_date"), new XAttribute("type", "datetime"), "XXXXX_2025-02-06T00:00:00.000"),
                                                    new XElement("param", new XAttribute("name", "expired_date"), new XAttribute("type", "datetime"), "XXXXX_2027-02-05T00:00:00.000"),
                                                    new XElement("param", new XAttribute("name", "toolbox_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                                        new XElement("item",
                                                            new XElement("record", new XAttribute("type", "ToolBoxValues"),
                                                                new XElement("param-list",
                                                                    new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "Pt1000, 25 °C"),
                                                                    new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_PT1000"), "0"),
                                                                    new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "1097.35"),
                                                                    new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "XXXXX_1097.42"),
                                                                    new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                                )
                                                            )
                                                        )
                                                    )
                                                )
                                            )
                                        ),
                                        new XElement("param", new XAttribute("name", "sequence_temp_func_test_parameters"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                            new XElement("item",
                                                new XElement("record", new XAttribute("type", "LarsTempFunctionalTestParameters"),
                                                    new XElement("param-list",
                                                        new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                        new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "25.0"),
                                                        new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Centigrade"), "23"),
                                                        new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                        new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                        new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"))
                                                    )
                                                )
                                            )
                                        )
                                    )
                                )
                            )
                        )
                );

        }

        /// <summary>
        /// Returns a conductivity record, LarsCondFunctionalTestRecord, with method_id SpHAMMTScRES
        /// for the module type AMM Cond. Its kit block differs from the temperature methods in pk
        /// Servicetool_cond, manufacture_type, certificate number and datetime values. Its single
        /// toolbox_values entry is designated Conductivity 10 Ω, with temperature_type
        /// eServiceTemperatureType_Max (text 3), nominal_value 10 and certified_value XXXXX_9.9995
        /// in eCommonUnit_Ohm. The point list is named sequence_func_test_parameters, as in the
        /// millivolt records, not sequence_temp_func_test_parameters. Code that finds the list by
        /// name must therefore use the name that goes with the record type.
        /// </summary>
        public XDocument GetConductivityFunctionTestXml()
        {
            // The single point is a LarsCondFunctionalTestParameters record with nominal_value 10
            // in eCommonUnit_Ohm (text 27), one replicate and delay 10. It has no
            // is_high_impedence_point param. Numbers here are written as 10 with no decimal part,
            // whereas other methods write values such as 25.0 and 30000.0. Both forms are plain
            // decimal strings and parse alike with invariant-culture decimal parsing.
            // measured_values receives string.Empty content and no sequenceType attribute.
            return new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                        new XElement("pdk-db",
                            new XElement("resources",
                                new XElement("record", new XAttribute("type", "LarsCondFunctionalTestRecord"),
                                    new XElement("param-list",
                                        new XElement("param", new XAttribute("name", "method_id"), new XAttribute("type", "string"), "SpHAMMTScRES"),
                                        new XElement("param", new XAttribute("name", "overall_status"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                        new XElement("param", new XAttribute("name", "module_info"), new XAttribute("type", "record"),
                                            new XElement("record", new XAttribute("type", "LarsModule"),
                                                new XElement("param-list",
                                                    new XElement("param", new XAttribute("name", "snr"), new XAttribute("type", "string"), "XXXXX_C123456789"),
                                                    new XElement("param", new XAttribute("name", "module_typ"), new XAttribute("type", "string"), "AMM Cond")
                                                )
                                            )
                                        ),
                                        new XElement("param", new XAttribute("name", "toolbox_info"), new XAttribute("type", "record"),
                                            new XElement("record", new XAttribute("type", "LarsToolBox"),
                                                new XElement("param-list",
                                                    new XElement("param", new XAttribute("name", "pk"), new XAttribute("type", "string"), "Servicetool_cond"),
                                                    new XElement("param", new XAttribute("name", "manufacturer"), new XAttribute("type", "string"), "XXXXX_Synerex Alnolor"),
                                                    new XElement("param", new XAttribute("name", "manufacture_type"), new XAttribute("type", "string"), "XXXXX_ISFET Kit"),
                                                    new XElement("param", new XAttribute("name", "serial_number"), new XAttribute("type", "string"), "XXXXX_123456789"),
                                                    new XElement("param", new XAttribute("name", "certificate_number"), new XAttribute("type", "string"), "XXXXX_987654321"),
                                                    new XElement("param", new XAttribute("name", "certificate_date"), new XAttribute("type", "datetime"), "XXXXX_2024-11-29T00:00:00.000"),
                                                    new XElement("param", new XAttribute("name", "expired_date"), new XAttribute("type", "datetime"), "XXXXX_2026-11-29T00:00:00.000"),
                                                    new XElement("param", new XAttribute("name", "toolbox_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                                        new XElement("item",
                                                            new XElement("record", new XAttribute("type", "ToolBoxValues"),
                                                                new XElement("param-list",
                                                                    new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "Conductivity 10 Ω"),
                                                                    new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_Max"), "3"),
                                                                    new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "10"),
                                                                    new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "XXXXX_9.9995"),
                                                                    new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                                )
                                                            )
                                                        )
                                                    )
                                                )
                                            )
                                        ),
                                        new XElement("param", new XAttribute("name", "sequence_func_test_parameters"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                            new XElement("item",
                                                new XElement("record", new XAttribute("type", "LarsCondFunctionalTestParameters"),
                                                    new XElement("param-list",
                                                        new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                        new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "10"),
                                                        new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27"),
                                                        new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                        new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                        new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"), string.Empty)
                                                    )
                                                )
                                            )
                                        )
                                    )
                                )
                            )
                        )
                );

        }

        /// <summary>
        /// Returns the temperature record with method_id SpHAMMTScINT. It applies the temperature
        /// layout to the AMM Cond module type rather than the pH one. Its kit block follows the NTC
        /// layout of GetAmmPhRedoxIonNtcFunctionTestXml, with pk Servicetool_kit_temperature and an
        /// NTC 30 kΩ, 25 °C entry. The one difference in the kit is that certified_value reads
        /// XXXXX_30010.2 instead of XXXXX_30000.8. The single test point is again 25.0 in
        /// eCommonUnit_Centigrade, with one replicate and delay 10.
        /// </summary>
        public XDocument GetInternalNtc30kFunctionTestXml()
        {
            // GetExternalNtc30kFunctionTestXml builds the same tree as this method except for
            // method_id, which ends in EXT instead of INT. No code is shared between the two
            // bodies, so a change meant for both must be made in both. The same holds across the
            // whole class: each method repeats its full module_info, toolbox_info and parameter
            // blocks inline. Here measured_values receives string.Empty and no sequenceType
            // attribute, as in the NTC method for the pH module.
            return new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                        new XElement("pdk-db",
                            new XElement("resources",
                                new XElement("record", new XAttribute("type", "LarsTempFunctionalTestRecord"),
                                    new XElement("param-list",
                                        new XElement("param", new XAttribute("name", "method_id"), new XAttribute("type", "string"), "SpHAMMTScINT"),
                                        new XElement("param", new XAttribute("name", "overall_status"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                        new XElement("param", new XAttribute("name", "module_info"), new XAttribute("type", "record"),
                                            new XElement("record", new XAttribute("type", "LarsModule"),
                                                new XElement("param-list",
                                                    new XElement("param", new XAttribute("name", "snr"), new XAttribute("type", "string"), "XXXXX_C123456789"),
                                                    new XElement("param", new XAttribute("name", "module_typ"), new XAttribute("type", "string"), "AMM Cond")
                                                )
                                            )
                                        ),
                                        new XElement("param", new XAttribute("name", "toolbox_info"), new XAttribute("type", "record"),
                                            new XElement("record", new XAttribute("type", "LarsToolBox"),
                                                new XElement("param-list",
                                                    new XElement("param", new XAttribute("name", "pk"), new XAttribute("type", "string"), "Servicetool_kit_temperature"),
                                                    new XElement("param", new XAttribute("name", "manufacturer"), new XAttribute("type", "string"), "XXXXX_Synerex Alnolor"),
                                                    new XElement("param", new XAttribute("name", "manufacture_type"), new XAttribute("type", "string"), "XXXXX_ Meter calibration kit"),
                                                    new XElement("param", new XAttribute("name", "serial_number"), new XAttribute("type", "string"), "XXXXX_123456789"),
                                                    new XElement("param", new XAttribute("name", "certificate_number"), new XAttribute("type", "string"), "XXXXX_SCS 41258"),
                                                    new XElement("param", new XAttribute("name", "certificate_date"), new XAttribute("type", "datetime"), "XXXXX_2025-02-06T00:00:00.000"),
                                                    new XElement("param", new XAttribute("name", "expired_date"), new XAttribute("type", "datetime"), "XXXXX_2027-02-05T00:00:00.000"),
                                                    new XElement("param", new XAttribute("name", "toolbox_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                                        new XElement("item",
                                                            new XElement("record", new XAttribute("type", "ToolBoxValues"),
                                                                new XElement("param-list",
                                                                    new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "NTC 30 kΩ, 25 °C"),
                                                                    new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"), "1"),
                                                                    new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "30000.0"),
                                                                    new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "XXXXX_30010.2"),
                                                                    new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                                )
                                                            )
                                                        )
                                                    )
                                                )
                                            )
                                        ),
                                        new XElement("param", new XAttribute("name", "sequence_temp_func_test_parameters"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                            new XElement("item",
                                                new XElement("record", new XAttribute("type", "LarsTempFunctionalTestParameters"),
                                                    new XElement("param-list",
                                                        new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                        new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "25.0"),
                                                        new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Centigrade"), "23"),
                                                        new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                        new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                        new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"), string.Empty)
                                                    )
                                                )
                                            )
                                        )
                                    )
                                )
                            )
                        )
                );
        }

        /// <summary>
        /// Returns the temperature record with method_id SpHAMMTScEXT for the AMM Cond module type.
        /// Compared element by element with GetInternalNtc30kFunctionTestXml, only the method_id
        /// text differs. module_info, the kit identification and datetime params, the NTC 30 kΩ
        /// entry with certified_value XXXXX_30010.2, and the one 25.0 °C test point are all the
        /// same. A caller that must tell the two documents apart therefore has to read method_id.
        /// </summary>
        public XDocument GetExternalNtc30kFunctionTestXml()
        {
            // temperature_type pairs the userenum subtype with reflection
            // eServiceTemperatureType_NTC30KOM and text 1. Every NTC entry in this class uses that
            // same pairing, while the Pt1000 entry uses text 0 and both conductivity entries use
            // text 3. The resistor_designation text contains the non-ASCII characters Ω and °. Any
            // writer used to save the document therefore needs an encoding that can hold them,
            // such as the utf-8 named in the declaration.
            return new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                        new XElement("pdk-db",
                            new XElement("resources",
                                new XElement("record", new XAttribute("type", "LarsTempFunctionalTestRecord"),
                                    new XElement("param-list",
                                        new XElement("param", new XAttribute("name", "method_id"), new XAttribute("type", "string"), "SpHAMMTScEXT"),
                                        new XElement("param", new XAttribute("name", "overall_status"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                        new XElement("param", new XAttribute("name", "module_info"), new XAttribute("type", "record"),
                                            new XElement("record", new XAttribute("type", "LarsModule"),
                                                new XElement("param-list",
                                                    new XElement("param", new XAttribute("name", "snr"), new XAttribute("type", "string"), "XXXXX_C123456789"),
                                                    new XElement("param", new XAttribute("name", "module_typ"), new XAttribute("type", "string"), "AMM Cond")
                                                )
                                            )
                                        ),
                                        new XElement("param", new XAttribute("name", "toolbox_info"), new XAttribute("type", "record"),
                                            new XElement("record", new XAttribute("type", "LarsToolBox"),
                                                new XElement("param-list",
                                                    new XElement("param", new XAttribute("name", "pk"), new XAttribute("type", "string"), "Servicetool_kit_temperature"),
                                                    new XElement("param", new XAttribute("name", "manufacturer"), new XAttribute("type", "string"), "XXXXX_Synerex Alnolor"),
                                                    new XElement("param", new XAttribute("name", "manufacture_type"), new XAttribute("type", "string"), "XXXXX_ Meter calibration kit"),
                                                    new XElement("param", new XAttribute("name", "serial_number"), new XAttribute("type", "string"), "XXXXX_123456789"),
                                                    new XElement("param", new XAttribute("name", "certificate_number"), new XAttribute("type", "string"), "XXXXX_SCS 41258"),
                                                    new XElement("param", new XAttribute("name", "certificate_date"), new XAttribute("type", "datetime"), "XXXXX_2025-02-06T00:00:00.000"),
                                                    new XElement("param", new XAttribute("name", "expired_date"), new XAttribute("type", "datetime"), "XXXXX_2027-02-05T00:00:00.000"),
                                                    new XElement("param", new XAttribute("name", "toolbox_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                                        new XElement("item",
                                                            new XElement("record", new XAttribute("type", "ToolBoxValues"),
                                                                new XElement("param-list",
                                                                    new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "NTC 30 kΩ, 25 °C"),
                                                                    new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"), "1"),
                                                                    new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "30000.0"),
                                                                    new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "XXXXX_30010.2"),
                                                                    new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                                )
                                                            )
                                                        )
                                                    )
                                                )
                                            )
                                        ),
                                        new XElement("param", new XAttribute("name", "sequence_temp_func_test_parameters"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                            new XElement("item",
                                                new XElement("record", new XAttribute("type", "LarsTempFunctionalTestParameters"),
                                                    new XElement("param-list",
                                                        new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                        new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "25.0"),
                                                        new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Centigrade"), "23"),
                                                        new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                        new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                        new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"), string.Empty)
                                                    )
                                                )
                                            )
                                        )
                                    )
                                )
                            )
                        )
                );
        }

        /// <summary>
        /// Returns the millivolt record with method_id SpHADBTSpMV for the module type SB DES pH
        /// Redox. Its shape matches GetAmmPhRedoxIonMvFunctionTestXml: overall_status
        /// kLarsStatusNoImportFile (text 3) and a dvm record with connection kLarsStatusFailed
        /// (text 0). It has the same three test points at 0.0 mV, -1900.0 mV and -1900.0 mV, with
        /// the last marked is_high_impedence_point true. It also carries the utf-8 declaration that
        /// the AMM millivolt method lacks.
        /// </summary>
        public XDocument GetSbDesPhRedoxMvFunctionTestXml()
        {
            // Apart from method_id, module_typ and the declaration, the differences from the AMM
            // millivolt method are in construction, not in values. The dvm info param here
            // receives string.Empty. Each measured_values param carries both sequenceType record
            // and string.Empty. In the AMM version, info has no content and measured_values has
            // only the sequenceType attribute. Code comparing trees from the two methods has to
            // allow for these differences as well as for the method_id and module_typ strings.
            return new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                        new XElement("pdk-db",
                            new XElement("resources",
                                new XElement("record", new XAttribute("type", "LarsFunctionalTestmVRecord"),
                                    new XElement("param-list",
                                        new XElement("param", new XAttribute("name", "method_id"), new XAttribute("type", "string"), "SpHADBTSpMV"),
                                        new XElement("param", new XAttribute("name", "overall_status"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusNoImportFile"), "3"),
                                        new XElement("param", new XAttribute("name", "dvm"), new XAttribute("type", "record"),
                                            new XElement("record", new XAttribute("type", "LarsDvm"),
                                                new XElement("param-list",
                                                    new XElement("param", new XAttribute("name", "connection"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                    new XElement("param", new XAttribute("name", "snr"), new XAttribute("type", "string"), "XXXXX_12345678"),
                                                    new XElement("param", new XAttribute("name", "model"), new XAttribute("type", "string"), "XXXXX_MODEL DMM650"),
                                                    new XElement("param", new XAttribute("name", "info"), new XAttribute("type", "string"), string.Empty)
                                                )
                                            )
                                        ),
                                        new XElement("param", new XAttribute("name", "module_info"), new XAttribute("type", "record"),
                                            new XElement("record", new XAttribute("type", "LarsModule"),
                                                new XElement("param-list",
                                                    new XElement("param", new XAttribute("name", "snr"), new XAttribute("type", "string"), "XXXXX_C123456789"),
                                                    new XElement("param", new XAttribute("name", "module_typ"), new XAttribute("type", "string"), "SB DES pH Redox")
                                                )
                                            )
                                        ),
                                        new XElement("param", new XAttribute("name", "sequence_func_test_parameters"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                            new XElement("item",
                                                new XElement("record", new XAttribute("type", "LarsFunctionalTestmVParameters"),
                                                    new XElement("param-list",
                                                        new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                        new XElement("param", new XAttribute("name", "is_high_impedence_point"), new XAttribute("type", "boolean"), "false"),
                                                        new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "0.0"),
                                                        new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_mV"), "2"),
                                                        new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                        new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                        new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"), string.Empty)
                                                    )
                                                )
                                            ),
                                            new XElement("item",
                                                new XElement("record", new XAttribute("type", "LarsFunctionalTestmVParameters"),
                                                    new XElement("param-list",
                                                        new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                        new XElement("param", new XAttribute("name", "is_high_impedence_point"), new XAttribute("type", "boolean"), "false"),
                                                        new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "-1900.0"),
                                                        new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_mV"), "2"),
                                                        new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                        new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                        new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"), string.Empty)
                                                    )
                                                )
                                            ),
                                            new XElement("item",
                                                new XElement("record", new XAttribute("type", "LarsFunctionalTestmVParameters"),
                                                    new XElement("param-list",
                                                        new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                        new XElement("param", new XAttribute("name", "is_high_impedence_point"), new XAttribute("type", "boolean"), "true"),
                                                        new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "-1900.0"),
                                                        new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_mV"), "2"),
                                                        new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                        new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                        new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"), string.Empty)
                                                    )
                                                )
                                            )
                                        )
                                    )
                                )
                            )
                        )
                    );
        }

        /// <summary>
        /// Returns the temperature record with method_id SpHADBTSpNTC for the SB DES pH Redox
        /// module. It is checked against an NTC 30 kΩ kit entry with certified_value XXXXX_30000.8,
        /// the same value GetAmmPhRedoxIonNtcFunctionTestXml uses. Apart from method_id,
        /// module_typ, the declaration and a measured_values param built with no content argument,
        /// its tree matches that method. The tree has one 25.0 °C test point with one replicate and
        /// delay 10.
        /// </summary>
        public XDocument GetSbDesPhRedoxNtc30kFunctionTestXml()
        {
            // overall_status starts as kLarsStatusFailed with text 0, as in every temperature and
            // conductivity method here, while both millivolt methods start at
            // kLarsStatusNoImportFile with text 3. The toolbox_info block repeats the kit
            // identification and datetime params of the other temperature methods. Every one of
            // those strings except pk begins with the XXXXX_ prefix. toolbox_values and
            // sequence_temp_func_test_parameters each hold exactly one item.
            return new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                        new XElement("pdk-db",
                            new XElement("resources",
                                new XElement("record", new XAttribute("type", "LarsTempFunctionalTestRecord"),
                                    new XElement("param-list",
                                        new XElement("param", new XAttribute("name", "method_id"), new XAttribute("type", "string"), "SpHADBTSpNTC"),
                                        new XElement("param", new XAttribute("name", "overall_status"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                        new XElement("param", new XAttribute("name", "module_info"), new XAttribute("type", "record"),
                                            new XElement("record", new XAttribute("type", "LarsModule"),
                                                new XElement("param-list",
                                                    new XElement("param", new XAttribute("name", "snr"), new XAttribute("type", "string"), "XXXXX_C123456789"),
                                                    new XElement("param", new XAttribute("name", "module_typ"), new XAttribute("type", "string"), "SB DES pH Redox")
                                                )
                                            )
                                        ),
                                        new XElement("param", new XAttribute("name", "toolbox_info"), new XAttribute("type", "record"),
                                            new XElement("record", new XAttribute("type", "LarsToolBox"),
                                                new XElement("param-list",
                                                    new XElement("param", new XAttribute("name", "pk"), new XAttribute("type", "string"), "Servicetool_kit_temperature"),
                                                    new XElement("param", new XAttribute("name", "manufacturer"), new XAttribute("type", "string"), "XXXXX_Synerex Alnolor"),
                                                    new XElement("param", new XAttribute("name", "manufacture_type"), new XAttribute("type", "string"), "XXXXX_ Meter calibration kit"),
                                                    new XElement("param", new XAttribute("name", "serial_number"), new XAttribute("type", "string"), "XXXXX_123456789"),
                                                    new XElement("param", new XAttribute("name", "certificate_number"), new XAttribute("type", "string"), "XXXXX_SCS 41258"),
                                                    new XElement("param", new XAttribute("name", "certificate_date"), new XAttribute("type", "datetime"), "XXXXX_2025-02-06T00:00:00.000"),
                                                    new XElement("param", new XAttribute("name", "expired_date"), new XAttribute("type", "datetime"), "XXXXX_2027-02-05T00:00:00.000"),
                                                    new XElement("param", new XAttribute("name", "toolbox_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                                        new XElement("item",
                                                            new XElement("record", new XAttribute("type", "ToolBoxValues"),
                                                                new XElement("param-list",
                                                                    new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "NTC 30 kΩ, 25 °C"),
                                                                    new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"), "1"),
                                                                    new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "30000.0"),
                                                                    new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "XXXXX_30000.8"),
                                                                    new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                                )
                                                            )
                                                        )
                                                    )
                                                )
                                            )
                                        ),
                                        new XElement("param", new XAttribute("name", "sequence_temp_func_test_parameters"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                            new XElement("item",
                                                new XElement("record", new XAttribute("type", "LarsTempFunctionalTestParameters"),
                                                    new XElement("param-list",
                                                        new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                        new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "25.0"),
                                                        new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Centigrade"), "23"),
                                                        new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                        new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                        new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"))
                                                    )
                                                )
                                            )
                                        )
                                    )
                                )
                            )
                        )
                );
        }

        /// <summary>
        /// Returns the conductivity record with method_id SpHADBTScRES for the module type SB DES
        /// Cond. Its kit block and single test point copy GetConductivityFunctionTestXml. That
        /// includes pk Servicetool_cond and the Conductivity 10 Ω entry with temperature_type
        /// eServiceTemperatureType_Max (text 3), nominal_value 10 and certified_value XXXXX_9.9995.
        /// It also includes one LarsCondFunctionalTestParameters point at 10 in eCommonUnit_Ohm
        /// with one replicate and delay 10.
        /// </summary>
        public XDocument GetSbDesConductivityFunctionTestXml()
        {
            // Besides method_id, module_typ and building measured_values with no content argument
            // instead of string.Empty, the tree matches the AMM conductivity method. The point
            // list keeps the name sequence_func_test_parameters used by the conductivity and
            // millivolt records. The kit nominal_value and the point's nominal_value are both 10
            // but are written as separate literals, so changing one leaves the other as it is.
            return new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                        new XElement("pdk-db",
                            new XElement("resources",
                                new XElement("record", new XAttribute("type", "LarsCondFunctionalTestRecord"),
                                    new XElement("param-list",
                                        new XElement("param", new XAttribute("name", "method_id"), new XAttribute("type", "string"), "SpHADBTScRES"),
                                        new XElement("param", new XAttribute("name", "overall_status"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                        new XElement("param", new XAttribute("name", "module_info"), new XAttribute("type", "record"),
                                            new XElement("record", new XAttribute("type", "LarsModule"),
                                                new XElement("param-list",
                                                    new XElement("param", new XAttribute("name", "snr"), new XAttribute("type", "string"), "XXXXX_C123456789"),
                                                    new XElement("param", new XAttribute("name", "module_typ"), new XAttribute("type", "string"), "SB DES Cond")
                                                )
                                            )
                                        ),
                                        new XElement("param", new XAttribute("name", "toolbox_info"), new XAttribute("type", "record"),
                                            new XElement("record", new XAttribute("type", "LarsToolBox"),
                                                new XElement("param-list",
                                                    new XElement("param", new XAttribute("name", "pk"), new XAttribute("type", "string"), "Servicetool_cond"),
                                                    new XElement("param", new XAttribute("name", "manufacturer"), new XAttribute("type", "string"), "XXXXX_Synerex Alnolor"),
                                                    new XElement("param", new XAttribute("name", "manufacture_type"), new XAttribute("type", "string"), "XXXXX_ISFET Kit"),
                                                    new XElement("param", new XAttribute("name", "serial_number"), new XAttribute("type", "string"), "XXXXX_123456789"),
                                                    new XElement("param", new XAttribute("name", "certificate_number"), new XAttribute("type", "string"), "XXXXX_987654321"),
                                                    new XElement("param", new XAttribute("name", "certificate_date"), new XAttribute("type", "datetime"), "XXXXX_2024-11-29T00:00:00.000"),
                                                    new XElement("param", new XAttribute("name", "expired_date"), new XAttribute("type", "datetime"), "XXXXX_2026-11-29T00:00:00.000"),
                                                    new XElement("param", new XAttribute("name", "toolbox_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                                        new XElement("item",
                                                            new XElement("record", new XAttribute("type", "ToolBoxValues"),
                                                                new XElement("param-list",
                                                                    new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "Conductivity 10 Ω"),
                                                                    new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_Max"), "3"),
                                                                    new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "10"),
                                                                    new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "XXXXX_9.9995"),
                                                                    new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                                )
                                                            )
                                                        )
                                                    )
                                                )
                                            )
                                        ),
                                        new XElement("param", new XAttribute("name", "sequence_func_test_parameters"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                            new XElement("item",
                                                new XElement("record", new XAttribute("type", "LarsCondFunctionalTestParameters"),
                                                    new XElement("param-list",
                                                        new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                        new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "10"),
                                                        new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27"),
                                                        new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                        new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                        new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"))
                                                    )
                                                )
                                            )
                                        )
                                    )
                                )
                            )
                        )
                    );
        }

        /// <summary>
        /// Returns the temperature record with method_id SpHADBTScNTC. Its module_typ param is
        /// given string.Empty, which makes it the only method here whose module_typ is not one of
        /// the named module strings. The kit block is the NTC 30 kΩ layout with certified_value
        /// XXXXX_30000.8. The single test point is 25.0 in eCommonUnit_Centigrade with one
        /// replicate and delay 10.
        /// </summary>
        public XDocument GetSbDesCondNtc30kFunctionTestXml()
        {
            // Compared with GetSbDesPhRedoxNtc30kFunctionTestXml, the tree differs only in
            // method_id and module_typ. The kit identification, the NTC entry, the declaration and
            // the measured_values param built with no content argument are all the same. Code that
            // selects a document by module_typ cannot find this one by a module name and has to
            // use method_id instead. Each call returns a new XDocument, so filling measured_values
            // in the result leaves later calls unaffected.
            return new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                        new XElement("pdk-db",
                            new XElement("resources",
                                new XElement("record", new XAttribute("type", "LarsTempFunctionalTestRecord"),
                                    new XElement("param-list",
                                        new XElement("param", new XAttribute("name", "method_id"), new XAttribute("type", "string"), "SpHADBTScNTC"),
                                        new XElement("param", new XAttribute("name", "overall_status"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                        new XElement("param", new XAttribute("name", "module_info"), new XAttribute("type", "record"),
                                            new XElement("record", new XAttribute("type", "LarsModule"),
                                                new XElement("param-list",
                                                    new XElement("param", new XAttribute("name", "snr"), new XAttribute("type", "string"), "XXXXX_C123456789"),
                                                    new XElement("param", new XAttribute("name", "module_typ"), new XAttribute("type", "string"), string.Empty)
                                                )
                                            )
                                        ),
                                        new XElement("param", new XAttribute("name", "toolbox_info"), new XAttribute("type", "record"),
                                            new XElement("record", new XAttribute("type", "LarsToolBox"),
                                                new XElement("param-list",
                                                    new XElement("param", new XAttribute("name", "pk"), new XAttribute("type", "string"), "Servicetool_kit_temperature"),
                                                    new XElement("param", new XAttribute("name", "manufacturer"), new XAttribute("type", "string"), "XXXXX_Synerex Alnolor"),
                                                    new XElement("param", new XAttribute("name", "manufacture_type"), new XAttribute("type", "string"), "XXXXX_ Meter calibration kit"),
                                                    new XElement("param", new XAttribute("name", "serial_number"), new XAttribute("type", "string"), "XXXXX_123456789"),
                                                    new XElement("param", new XAttribute("name", "certificate_number"), new XAttribute("type", "string"), "XXXXX_SCS 41258"),
                                                    new XElement("param", new XAttribute("name", "certificate_date"), new XAttribute("type", "datetime"), "XXXXX_2025-02-06T00:00:00.000"),
                                                    new XElement("param", new XAttribute("name", "expired_date"), new XAttribute("type", "datetime"), "XXXXX_2027-02-05T00:00:00.000"),
                                                    new XElement("param", new XAttribute("name", "toolbox_values"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                                        new XElement("item",
                                                            new XElement("record", new XAttribute("type", "ToolBoxValues"),
                                                                new XElement("param-list",
                                                                    new XElement("param", new XAttribute("name", "resistor_designation"), new XAttribute("type", "string"), "NTC 30 kΩ, 25 °C"),
                                                                    new XElement("param", new XAttribute("name", "temperature_type"), new XAttribute("type", "userenum"), new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"), new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"), "1"),
                                                                    new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "30000.0"),
                                                                    new XElement("param", new XAttribute("name", "certified_value"), new XAttribute("type", "decfloat"), "XXXXX_30000.8"),
                                                                    new XElement("param", new XAttribute("name", "unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Ohm"), "27")
                                                                )
                                                            )
                                                        )
                                                    )
                                                )
                                            )
                                        ),
                                        new XElement("param", new XAttribute("name", "sequence_temp_func_test_parameters"), new XAttribute("type", "sequence"), new XAttribute("sequenceType", "record"),
                                            new XElement("item",
                                                new XElement("record", new XAttribute("type", "LarsTempFunctionalTestParameters"),
                                                    new XElement("param-list",
                                                        new XElement("param", new XAttribute("name", "test"), new XAttribute("type", "enum"), new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed"), "0"),
                                                        new XElement("param", new XAttribute("name", "nominal_value"), new XAttribute("type", "decfloat"), "25.0"),
                                                        new XElement("param", new XAttribute("name", "nominal_value_unit"), new XAttribute("type", "enum"), new XAttribute("subtype", "ECommonUnit"), new XAttribute("reflection", "eCommonUnit_Centigrade"), "23"),
                                                        new XElement("param", new XAttribute("name", "number_of_replicates"), new XAttribute("type", "int"), "1"),
                                                        new XElement("param", new XAttribute("name", "delay"), new XAttribute("type", "int"), "10"),
                                                        new XElement("param", new XAttribute("name", "measured_values"), new XAttribute("type", "sequence"))
                                                    )
                                                )
                                            )
                                        )
                                    )
                                )
                            )
                        )
                    );
        }
    }
}
