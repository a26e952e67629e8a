/*
 * Builds fixed XML templates for adjustment records as LINQ to XML trees. There is one
 * parameterless method per module and adjustment combination, and each returns a newly constructed
 * XDocument. Every tree has the same skeleton: a pdk-db root, a resources element, and one record
 * whose type attribute names the record kind. That record holds a param-list of param elements,
 * each with a name attribute, a type attribute and its value as text. The methods share no state
 * and none calls another, so they can be called in any order and any number of times.
 */
using System.Xml.Linq;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Adjustments
{
    /// <summary>
    /// The class has no fields, so an instance only gives access to the template methods, and
    /// creating one per use or sharing one gives the same output. The eight templates fall into
    /// three record kinds: LarsCondAdjustRecord with two empty sequences, LarsTempAdjustRecord with
    /// a toolbox_info record and one empty sequence, and LarsAdjustmVRecord with a dvm record and a
    /// filled seven-point sequence. Enum params store the number as text and the symbolic name in
    /// reflection. The pairs are 0 with kLarsStatusFailed, 2 with eCommonUnit_mV, 27 with
    /// eCommonUnit_Ohm, and for temperature_type 1 with NTC30KOM and 0 with PT1000, so both halves
    /// must change together.
    /// </summary>
    public class XmlTemplates
    {
        /// <summary>
        /// Returns a LarsCondAdjustRecord template with method_id SpHAMMAJcRNT, overall_status 0
        /// (kLarsStatusFailed) and a LarsModule block whose module_typ is AMM Cond. It also holds
        /// two sequences, cond_sequence_adjust_parameters and temp_sequence_adjust_parameters,
        /// which are created empty. Unlike the temperature and mV templates in this class, it
        /// carries neither a toolbox_info nor a dvm block. Its empty sequences also lack the
        /// sequenceType attribute that the filled sequences elsewhere set to record.
        /// </summary>
        public XDocument GetAmmCondInclNtc30KΩXml()
        {
            // The whole tree is built in one nested constructor expression, so each call allocates
            // new XElement and XAttribute objects, and the returned document shares no nodes with
            // any other call. A caller may therefore add items to the empty sequences or overwrite
            // values without changing what the next call returns. The two sequences serialize as
            // self-closing param elements because they are given only attributes and no child
            // content. String arguments become element text, and XAttribute arguments become
            // attributes in the order they are passed.
            return new XDocument(
                new XElement("pdk-db",
                    new XElement("resources",
                        new XElement("record",
                            new XAttribute("type", "LarsCondAdjustRecord"),
                            new XElement("param-list",
                                new XElement("param",
                                    new XAttribute("name", "method_id"),
                                    new XAttribute("type", "string"),
                                    "SpHAMMAJcRNT"
                                ),
                                new XElement("param",
                                    new XAttribute("name", "overall_status"),
                                    new XAttribute("type", "enum"),
                                    new XAttribute("subtype", "EStatus"),
                                    new XAttribute("reflection", "kLarsStatusFailed"),
                                    "0"
                                ),
                                new XElement("param",
                                    new XAttribute("name", "module_info"),
                                    new XAttribute("type", "record"),
                                    new XElement("record",
                                        new XAttribute("type", "LarsModule"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "snr"),
                                                new XAttribute("type", "string"),
                                                "C000001104"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "module_typ"),
                                                new XAttribute("type", "string"),
                                                "AMM Cond"
                                            )
                                        )
                                    )
                                ),

                                new XElement("param",
                                    new XAttribute("name", "cond_sequence_adjust_parameters"),
                                    new XAttribute("type", "sequence")
                                ),
                                new XElement("param",
                                    new XAttribute("name", "temp_sequence_adjust_parameters"),
                                    new XAttribute("type", "sequence")
                                )
                            )
                        )
                    )
                )
            );
        }

        /// <summary>
        /// Returns a LarsTempAdjustRecord template with method_id SpHAMMAJcEXT for a module whose
        /// module_typ is AMM Cond. Besides module_info, it adds a toolbox_info record of type
        /// LarsToolBox holding the kit's identifying strings, two datetime params, and a
        /// toolbox_values sequence of two ToolBoxValues records. The sequence_adjust_parameters
        /// param starts empty. This toolbox block has the same params, values and order as the ones
        /// in GetAmmCondPhNtcXml and GetSbDesPhRedoxNtcXml, so a change meant for all three NTC
        /// templates has to be made in each of them.
        /// </summary>
        public XDocument GetAmmCondExternalNtc30KΩXml()
        {
            // Each ToolBoxValues item pairs a resistor_designation with a nominal_value and a
            // certified_value in ohms (unit 27, eCommonUnit_Ohm) and with temperature_type 1
            // (eServiceTemperatureType_NTC30KOM). The first item is the 0 °C point with nominal
            // 94980.0, and the second is the 100 °C point with nominal 2070.00, so the nominal
            // resistance falls as the designated temperature rises. The items serialize in that
            // order. All values, including the decfloat and datetime ones, are stored as plain
            // strings, and nothing in this method parses or checks them.
            return new XDocument(
                new XElement("pdk-db",
                    new XElement("resources",
                        new XElement("record",
                            new XAttribute("type", "LarsTempAdjustRecord"),
                            new XElement("param-list",
                                new XElement("param",
                                    new XAttribute("name", "method_id"),
                                    new XAttribute("type", "string"),
                                    "SpHAMMAJcEXT"
                                ),
                                new XElement("param",
                                    new XAttribute("name", "overall_status"),
                                    new XAttribute("type", "enum"),
                                    new XAttribute("subtype", "EStatus"),
                                    new XAttribute("reflection", "kLarsStatusFailed"),
                                    "0"
                                ),
                                new XElement("param",
                                    new XAttribute("name", "module_info"),
                                    new XAttribute("type", "record"),
                                    new XElement("record",
                                        new XAttribute("type", "LarsModule"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "snr"),
                                                new XAttribute("type", "string"),
                                                "XXXXX_B222222222"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "module_typ"),
                                                new XAttribute("type", "string"),
                                                "AMM Cond"
                                            )
                                        )
                                    )
                                ),
                                new XElement("param",
                                    new XAttribute("name", "toolbox_info"),
                                    new XAttribute("type", "record"),
                                    new XElement("record",
                                        new XAttribute("type", "LarsToolBox"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "pk"),
                                                new XAttribute("type", "string"),
                                                "Servicetool_kit_temperature"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "manufacturer"),
                                                new XAttribute("type", "string"),
                                                "XXXXX_Synerex Alnolor"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "manufacture_type"),
                                                new XAttribute("type", "string"),
                                                "Meter calibration kit"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "serial_number"),
                                                new XAttribute("type", "string"),
                                                "XXXXX_123456789"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "certificate_number"),
                                                new XAttribute("type", "string"),
                                                "XXXXX_SCS 41258"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "certificate_date"),
                                                new XAttribute("type", "datetime"),
                                                "XXXXX_2025-02-06T00:00:00.000"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "expired_date"),
                                                new XAttribute("type", "datetime"),
                                                "XXXXX_2027-02-05T00:00:00.000"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "toolbox_values"),
                                                new XAttribute("type", "sequence"),
                                                new XAttribute("sequenceType", "record"),
                                                new XElement("item", new XElement("record",
                                                    new XAttribute("type", "ToolBoxValues"),
                                                    new XElement("param-list",
                                                        new XElement("param",
                                                            new XAttribute("name", "resistor_designation"),
                                                            new XAttribute("type", "string"),
                                                            "NTC 30 kΩ, 0 °C"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "temperature_type"),
                                                            new XAttribute("type", "userenum"),
                                                            new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"),
                                                            new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"),
                                                            "1"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "nominal_value"),
                                                            new XAttribute("type", "decfloat"),
                                                            "94980.0"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "certified_value"),
                                                            new XAttribute("type", "decfloat"),
                                                            "XXXXX_94966.5"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "unit"),
                                                            new XAttribute("type", "enum"),
                                                            new XAttribute("subtype", "ECommonUnit"),
                                                            new XAttribute("reflection", "eCommonUnit_Ohm"),
                                                            "27"
                                                        )
                                                    )
                                                )),
                                                new XElement("item", new XElement("record",
                                                    new XAttribute("type", "ToolBoxValues"),
                                                    new XElement("param-list",
                                                        new XElement("param",
                                                            new XAttribute("name", "resistor_designation"),
                                                            new XAttribute("type", "string"),
                                                            "NTC 30 kΩ, 100 °C"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "temperature_type"),
                                                            new XAttribute("type", "userenum"),
                                                            new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"),
                                                            new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"),
                                                            "1"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "nominal_value"),
                                                            new XAttribute("type", "decfloat"),
                                                            "2070.00"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "certified_value"),
                                                            new XAttribute("type", "decfloat"),
                                                            "XXXXX_2069.48"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "unit"),
                                                            new XAttribute("type", "enum"),
                                                            new XAttribute("subtype", "ECommonUnit"),
                                                            new XAttribute("reflection", "eCommonUnit_Ohm"),
                                                            "27"
                                                        )
                                                    )
                                                ))
                                            )
                                        )
                                    )
                                ),
                                new XElement("param",
                                    new XAttribute("name", "sequence_adjust_parameters"),
                                    new XAttribute("type", "sequence")
                                )
                            )
                        )
                    )
                )
            );
        }

        /// <summary>
        /// Returns a LarsAdjustmVRecord template with method_id SpHAMMAJpMV for a module whose
        /// module_typ is AMM pH Rdox Ion. It includes a LarsDvm record holding connection status 0,
        /// a serial number, a model string and an info param with no text. Its
        /// sequence_adjust_parameters is filled, with sequenceType record and seven
        /// LarsAdjustmVParameters items. The structure, the point list and the starting values
        /// match GetSbDesPhRedoxMvXml. The two differ in method_id and module_typ, and in whether
        /// the text argument comes before or after the attributes in the source.
        /// </summary>
        public XDocument GetAmmCondPhMvXml()
        {         
            // In most params here the text value is passed before the attributes, for example
            // SpHAMMAJpMV ahead of the name and type attributes. LINQ to XML sorts each
            // constructor argument into attributes or child nodes by its type, so the serialized
            // element is the same as when the text comes last. The seven points have nominal_value
            // 1900.0, 1000.0, 500.0, 0.0, -500.0, -1000.0 and -1900.0 mV, descending and symmetric
            // about zero. Each starts with test 0 and with dmm_value, measured_value, slope and
            // offset at 0.0, and each value field has its own unit param set to 2
            // (eCommonUnit_mV).
            return new XDocument(
                new XElement("pdk-db",
                    new XElement("resources",
                        new XElement("record",
                            new XAttribute("type", "LarsAdjustmVRecord"),
                            new XElement("param-list",
                                new XElement("param",
                                    "SpHAMMAJpMV",
                                    new XAttribute("name", "method_id"),
                                    new XAttribute("type", "string")
                                ),
                                new XElement("param",
                                    "0",
                                    new XAttribute("name", "overall_status"),
                                    new XAttribute("type", "enum"),
                                    new XAttribute("subtype", "EStatus"),
                                    new XAttribute("reflection", "kLarsStatusFailed")
                                ),
                                new XElement("param",
                                    new XAttribute("name", "dvm"),
                                    new XAttribute("type", "record"),
                                    new XElement("record",
                                        new XAttribute("type", "LarsDvm"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                "0",
                                                new XAttribute("name", "connection"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "EStatus"),
                                                new XAttribute("reflection", "kLarsStatusFailed")
                                            ),
                                            new XElement("param",
                                                "XXXXX_MY64009081",
                                                new XAttribute("name", "snr"),
                                                new XAttribute("type", "string")
                                            ),
                                            new XElement("param",
                                                "XXXXX_MODEL DMM6500",
                                                new XAttribute("name", "model"),
                                                new XAttribute("type", "string")
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "info"),
                                                new XAttribute("type", "string")
                                            )
                                        )
                                    )
                                ),
                                new XElement("param",
                                    new XAttribute("name", "module_info"),
                                    new XAttribute("type", "record"),
                                    new XElement("record",
                                        new XAttribute("type", "LarsModule"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                "XXXXX_B222222222",
                                                new XAttribute("name", "snr"),
                                                new XAttribute("type", "string")
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "module_typ"),
                                                new XAttribute("type", "string"),
                                                "AMM pH Rdox Ion"
                                            )
                                        )
                                    )
                                ),

                                new XElement("param",
                                    new XAttribute("name", "sequence_adjust_parameters"),
                                    new XAttribute("type", "sequence"),
                                    new XAttribute("sequenceType", "record"),
                                    new XElement("item", new XElement("record",
                                        new XAttribute("type", "LarsAdjustmVParameters"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                "0",
                                                new XAttribute("name", "test"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "EStatus"),
                                                new XAttribute("reflection", "kLarsStatusFailed")
                                            ),
                                            new XElement("param",
                                                "1900.0",
                                                new XAttribute("name", "nominal_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "nominal_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "dmm_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "dmm_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "measured_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "measured_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "slope"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "offset"),
                                                new XAttribute("type", "decfloat")
                                            )
                                        )
                                    )),
                                    new XElement("item", new XElement("record",
                                        new XAttribute("type", "LarsAdjustmVParameters"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                "0",
                                                new XAttribute("name", "test"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "EStatus"),
                                                new XAttribute("reflection", "kLarsStatusFailed")
                                            ),
                                            new XElement("param",
                                                "1000.0",
                                                new XAttribute("name", "nominal_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "nominal_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "dmm_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "dmm_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "measured_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "measured_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "slope"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "offset"),
                                                new XAttribute("type", "decfloat")
                                            )
                                        )
                                    )),
                                    new XElement("item", new XElement("record",
                                        new XAttribute("type", "LarsAdjustmVParameters"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                "0",
                                                new XAttribute("name", "test"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "EStatus"),
                                                new XAttribute("reflection", "kLarsStatusFailed")
                                            ),
                                            new XElement("param",
                                                "500.0",
                                                new XAttribute("name", "nominal_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "nominal_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "dmm_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "dmm_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "measured_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "measured_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "slope"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "offset"),
                                                new XAttribute("type", "decfloat")
                                            )
                                        )
                                    )),
                                    new XElement("item", new XElement("record",
                                        new XAttribute("type", "LarsAdjustmVParameters"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                "0",
                                                new XAttribute("name", "test"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "EStatus"),
                                                new XAttribute("reflection", "kLarsStatusFailed")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "nominal_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "nominal_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "dmm_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "dmm_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "measured_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "measured_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "slope"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "offset"),
                                                new XAttribute("type", "decfloat")
                                            )
                                        )
                                    )),
                                    new XElement("item", new XElement("record",
                                        new XAttribute("type", "LarsAdjustmVParameters"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                "0",
                                                new XAttribute("name", "test"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "EStatus"),
                                                new XAttribute("reflection", "kLarsStatusFailed")
                                            ),
                                            new XElement("param",
                                                "-500.0",
                                                new XAttribute("name", "nominal_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "nominal_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "dmm_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "dmm_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "measured_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "measured_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "slope"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "offset"),
                                                new XAttribute("type", "decfloat")
                                            )
                                        )
                                    )),
                                    new XElement("item", new XElement("record",
                                        new XAttribute("type", "LarsAdjustmVParameters"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                "0",
                                                new XAttribute("name", "test"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "EStatus"),
                                                new XAttribute("reflection", "kLarsStatusFailed")
                                            ),
                                            new XElement("param",
                                                "-1000.0",
                                                new XAttribute("name", "nominal_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "nominal_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "dmm_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "dmm_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "measured_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "measured_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "slope"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "offset"),
                                                new XAttribute("type", "decfloat")
                                            )
                                        )
                                    )),
                                    new XElement("item", new XElement("record",
                                        new XAttribute("type", "LarsAdjustmVParameters"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                "0",
                                                new XAttribute("name", "test"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "EStatus"),
                                                new XAttribute("reflection", "kLarsStatusFailed")
                                            ),
                                            new XElement("param",
                                                "-1900.0",
                                                new XAttribute("name", "nominal_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "nominal_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "dmm_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "dmm_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "measured_value"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "2",
                                                new XAttribute("name", "measured_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "slope"),
                                                new XAttribute("type", "decfloat")
                                            ),
                                            new XElement("param",
                                                "0.0",
                                                new XAttribute("name", "offset"),
                                                new XAttribute("type", "decfloat")
                                            )
                                        )
                                    ))
                                )
                            )
                        )
                    )
                )
            );
        }

        /// <summary>
        /// Returns a LarsTempAdjustRecord template with method_id SpHAMMAJpNTC for a module whose
        /// module_typ is AMM pH Redox Ion. Apart from those two strings, it is built exactly like
        /// GetAmmCondExternalNtc30KΩXml: the same module serial number, the same toolbox_info block
        /// with its two NTC 30 kΩ points in the same order, and an empty
        /// sequence_adjust_parameters. Changing one of these templates on its own lets them drift
        /// apart, since nothing in the class builds the shared parts from a common source.
        /// </summary>
        public XDocument GetAmmCondPhNtcXml()
        {         
            // The sequence_adjust_parameters element is given only its name and type attributes,
            // so it serializes as an empty element with no sequenceType. In contrast,
            // toolbox_values above it sets sequenceType to record and nests each entry inside an
            // item element that wraps exactly one record with its own param-list. The filled mV
            // sequences in this class use the same item, record and param-list nesting, so those
            // sequences show the shape a filled entry takes in these documents.
            return new XDocument(
                new XElement("pdk-db",
                    new XElement("resources",
                        new XElement("record",
                            new XAttribute("type", "LarsTempAdjustRecord"),
                            new XElement("param-list",
                                new XElement("param",
                                    new XAttribute("name", "method_id"),
                                    new XAttribute("type", "string"),
                                    "SpHAMMAJpNTC"
                                ),
                                new XElement("param",
                                    new XAttribute("name", "overall_status"),
                                    new XAttribute("type", "enum"),
                                    new XAttribute("subtype", "EStatus"),
                                    new XAttribute("reflection", "kLarsStatusFailed"),
                                    "0"
                                ),
                                new XElement("param",
                                    new XAttribute("name", "module_info"),
                                    new XAttribute("type", "record"),
                                    new XElement("record",
                                        new XAttribute("type", "LarsModule"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "snr"),
                                                new XAttribute("type", "string"),
                                                "XXXXX_B222222222"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "module_typ"),
                                                new XAttribute("type", "string"),
                                                "AMM pH Redox Ion"
                                            )
                                        )
                                    )
                                ),
                                new XElement("param",
                                    new XAttribute("name", "toolbox_info"),
                                    new XAttribute("type", "record"),
                                    new XElement("record",
                                        new XAttribute("type", "LarsToolBox"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "pk"),
                                                new XAttribute("type", "string"),
                                                "Servicetool_kit_temperature"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "manufacturer"),
                                                new XAttribute("type", "string"),
                                                "XXXXX_Synerex Alnolor"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "manufacture_type"),
                                                new XAttribute("type", "string"),
                                                "Meter calibration kit"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "serial_number"),
                                                new XAttribute("type", "string"),
                                                "XXXXX_123456789"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "certificate_number"),
                                                new XAttribute("type", "string"),
                                                "XXXXX_SCS 41258"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "certificate_date"),
                                                new XAttribute("type", "datetime"),
                                                "XXXXX_2025-02-06T00:00:00.000"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "expired_date"),
                                                new XAttribute("type", "datetime"),
                                                "XXXXX_2027-02-05T00:00:00.000"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "toolbox_values"),
                                                new XAttribute("type", "sequence"),
                                                new XAttribute("sequenceType", "record"),
                                                new XElement("item", new XElement("record",
                                                    new XAttribute("type", "ToolBoxValues"),
                                                    new XElement("param-list",
                                                        new XElement("param",
                                                            new XAttribute("name", "resistor_designation"),
                                                            new XAttribute("type", "string"),
                                                            "NTC 30 kΩ, 0 °C"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "temperature_type"),
                                                            new XAttribute("type", "userenum"),
                                                            new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"),
                                                            new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"),
                                                            "1"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "nominal_value"),
                                                            new XAttribute("type", "decfloat"),
                                                            "94980.0"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "certified_value"),
                                                            new XAttribute("type", "decfloat"),
                                                            "XXXXX_94966.5"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "unit"),
                                                            new XAttribute("type", "enum"),
                                                            new XAttribute("subtype", "ECommonUnit"),
                                                            new XAttribute("reflection", "eCommonUnit_Ohm"),
                                                            "27"
                                                        )
                                                    )
                                                )),
                                                new XElement("item", new XElement("record",
                                                    new XAttribute("type", "ToolBoxValues"),
                                                    new XElement("param-list",
                                                        new XElement("param",
                                                            new XAttribute("name", "resistor_designation"),
                                                            new XAttribute("type", "string"),
                                                            "NTC 30 kΩ, 100 °C"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "temperature_type"),
                                                            new XAttribute("type", "userenum"),
                                                            new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"),
                                                            new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"),
                                                            "1"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "nominal_value"),
                                                            new XAttribute("type", "decfloat"),
                                                            "2070.00"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "certified_value"),
                                                            new XAttribute("type", "decfloat"),
                                                            "XXXXX_2069.48"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "unit"),
                                                            new XAttribute("type", "enum"),
                                                            new XAttribute("subtype", "ECommonUnit"),
                                                            new XAttribute("reflection", "eCommonUnit_Ohm"),
                                                            "27"
                                                        )
                                                    )
                                                ))
                                            )
                                        )
                                    )
                                ),
                                new XElement("param",
                                    new XAttribute("name", "sequence_adjust_parameters"),
                                    new XAttribute("type", "sequence")
                                )
                            )
                        )
                    )
                )
            );
        }

        /// <summary>
        /// Returns a LarsTempAdjustRecord template with method_id SpHAMMAJpPT for a module whose
        /// module_typ is AMM Ph Redox Ion. Its toolbox_values differ from the NTC templates in two
        /// ways. Both items have temperature_type 0 (eServiceTemperatureType_PT1000) instead of 1.
        /// The nominal resistances are 1000.00 at 0 °C and 1385.06 at 100 °C, so here the value
        /// rises with temperature instead of falling. As in the NTC templates,
        /// sequence_adjust_parameters is created empty, and overall_status starts at 0.
        /// </summary>
        public XDocument GetAmmCondPt1000Xml()
        {         
            // Like GetAmmCondPhMvXml, most param constructors here pass the text before the
            // attributes, which gives the same output as the attribute-first order used elsewhere.
            // The toolbox header params pk, manufacturer, manufacture_type, serial_number,
            // certificate_number, certificate_date and expired_date keep the same names, types and
            // order as in the NTC templates. The LarsToolBox block therefore has the same layout
            // for both sensor kinds; only some values and the contents of the two ToolBoxValues
            // items differ.
            return new XDocument(
                new XElement("pdk-db",
                    new XElement("resources",
                        new XElement("record",
                            new XAttribute("type", "LarsTempAdjustRecord"),
                            new XElement("param-list",
                                new XElement("param",
                                    "SpHAMMAJpPT",
                                    new XAttribute("name", "method_id"),
                                    new XAttribute("type", "string")
                                ),
                                new XElement("param",
                                    "0",
                                    new XAttribute("name", "overall_status"),
                                    new XAttribute("type", "enum"),
                                    new XAttribute("subtype", "EStatus"),
                                    new XAttribute("reflection", "kLarsStatusFailed")
                                ),
                                new XElement("param",
                                    new XAttribute("name", "module_info"),
                                    new XAttribute("type", "record"),
                                    new XElement("record",
                                        new XAttribute("type", "LarsModule"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                "XXXXX_B222222222",
                                                new XAttribute("name", "snr"),
                                                new XAttribute("type", "string")
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "module_typ"),
                                                new XAttribute("type", "string"),
                                                "AMM Ph Redox Ion"
                                            )
                                        )
                                    )
                                ),
                                new XElement("param",
                                    new XAttribute("name", "toolbox_info"),
                                    new XAttribute("type", "record"),
                                    new XElement("record",
                                        new XAttribute("type", "LarsToolBox"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                "Servicetool_kit_temperature",
                                                new XAttribute("name", "pk"),
                                                new XAttribute("type", "string")
                                            ),
                                            new XElement("param",
                                                "XXXXX_Synerex Alnolor",
                                                new XAttribute("name", "manufacturer"),
                                                new XAttribute("type", "string")
                                            ),
                                            new XElement("param",
                                                "XXXXX_ Meter calibration kit",
                                                new XAttribute("name", "manufacture_type"),
                                                new XAttribute("type", "string")
                                            ),
                                            new XElement("param",
                                                "XXXXX_123456789",
                                                new XAttribute("name", "serial_number"),
                                                new XAttribute("type", "string")
                                            ),
                                            new XElement("param",
                                                "XXXXX_SCS 41258",
                                                new XAttribute("name", "certificate_number"),
                                                new XAttribute("type", "string")
                                            ),
                                            new XElement("param",
                                                "XXXXX_2025-02-06T00:00:00.000",
                                                new XAttribute("name", "certificate_date"),
                                                new XAttribute("type", "datetime")
                                            ),
                                            new XElement("param",
                                                "XXXXX_2027-02-05T00:00:00.000",
                                                new XAttribute("name", "expired_date"),
                                                new XAttribute("type", "datetime")
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "toolbox_values"),
                                                new XAttribute("type", "sequence"),
                                                new XAttribute("sequenceType", "record"),
                                                new XElement("item", new XElement("record",
                                                    new XAttribute("type", "ToolBoxValues"),
                                                    new XElement("param-list",
                                                        new XElement("param",
                                                            "Pt1000, 0 °C",
                                                            new XAttribute("name", "resistor_designation"),
                                                            new XAttribute("type", "string")
                                                        ),
                                                        new XElement("param",
                                                            "0",
                                                            new XAttribute("name", "temperature_type"),
                                                            new XAttribute("type", "userenum"),
                                                            new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"),
                                                            new XAttribute("reflection", "eServiceTemperatureType_PT1000")
                                                        ),
                                                        new XElement("param",
                                                            "1000.00",
                                                            new XAttribute("name", "nominal_value"),
                                                            new XAttribute("type", "decfloat")
                                                        ),
                                                        new XElement("param",
                                                            "XXXXX_1000.08",
                                                            new XAttribute("name", "certified_value"),
                                                            new XAttribute("type", "decfloat")
                                                        ),
                                                        new XElement("param",
                                                            "27",
                                                            new XAttribute("name", "unit"),
                                                            new XAttribute("type", "enum"),
                                                            new XAttribute("subtype", "ECommonUnit"),
                                                            new XAttribute("reflection", "eCommonUnit_Ohm")
                                                        )
                                                    )
                                                )),
                                                new XElement("item", new XElement("record",
                                                    new XAttribute("type", "ToolBoxValues"),
                                                    new XElement("param-list",
                                                        new XElement("param",
                                                            "Pt1000, 100 °C",
                                                            new XAttribute("name", "resistor_designation"),
                                                            new XAttribute("type", "string")
                                                        ),
                                                        new XElement("param",
                                                            "0",
                                                            new XAttribute("name", "temperature_type"),
                                                            new XAttribute("type", "userenum"),
                                                            new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"),
                                                            new XAttribute("reflection", "eServiceTemperatureType_PT1000")
                                                        ),
                                                        new XElement("param",
                                                            "1385.06",
                                                            new XAttribute("name", "nominal_value"),
                                                            new XAttribute("type", "decfloat")
                                                        ),
                                                        new XElement("param",
                                                            "XXXXX_1385.21",
                                                            new XAttribute("name", "certified_value"),
                                                            new XAttribute("type", "decfloat")
                                                        ),
                                                        new XElement("param",
                                                            "27",
                                                            new XAttribute("name", "unit"),
                                                            new XAttribute("type", "enum"),
                                                            new XAttribute("subtype", "ECommonUnit"),
                                                            new XAttribute("reflection", "eCommonUnit_Ohm")
                                                        )
                                                    )
                                                ))
                                            )
                                        )
                                    )
                                ),
                                new XElement("param",
                                    new XAttribute("name", "sequence_adjust_parameters"),
                                    new XAttribute("type", "sequence")
                                )
                            )
                        )
                    )
                )
            );
        }

        /// <summary>
        /// Returns a LarsAdjustmVRecord template with method_id SpHADBAJpMV for a module whose
        /// module_typ is SB DES pH Redox. It has the same dvm block and the same module serial
        /// number as GetAmmCondPhMvXml. It also has the same seven-point sequence, with nominal
        /// values running from 1900.0 down to -1900.0 mV in the same order and all measured fields
        /// starting at 0.0. Every param constructor here is written attribute-first, with the text
        /// value last.
        /// </summary>
        public XDocument GetSbDesPhRedoxMvXml()
        {
            // Each LarsAdjustmVParameters item lists its nine params in a fixed order: test,
            // nominal_value, nominal_value_unit, dmm_value, dmm_value_unit, measured_value,
            // measured_value_unit, slope, offset. Each value field is directly followed by its
            // unit enum, so an added point needs the same layout to match its neighbours. The dvm
            // record's info param is built with attributes only and serializes as an empty
            // element, while connection, snr and model carry text.
            return new XDocument(
                new XElement("pdk-db",
                    new XElement("resources",
                        new XElement("record",
                            new XAttribute("type", "LarsAdjustmVRecord"),
                            new XElement("param-list",
                                new XElement("param",
                                    new XAttribute("name", "method_id"),
                                    new XAttribute("type", "string"),
                                    "SpHADBAJpMV"
                                ),
                                new XElement("param",
                                    new XAttribute("name", "overall_status"),
                                    new XAttribute("type", "enum"),
                                    new XAttribute("subtype", "EStatus"),
                                    new XAttribute("reflection", "kLarsStatusFailed"),
                                    "0"
                                ),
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
                                                "0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "snr"),
                                                new XAttribute("type", "string"),
                                                "XXXXX_MY64009081"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "model"),
                                                new XAttribute("type", "string"),
                                                "XXXXX_MODEL DMM6500"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "info"),
                                                new XAttribute("type", "string")
                                            )
                                        )
                                    )
                                ),
                                new XElement("param",
                                    new XAttribute("name", "module_info"),
                                    new XAttribute("type", "record"),
                                    new XElement("record",
                                        new XAttribute("type", "LarsModule"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "snr"),
                                                new XAttribute("type", "string"),
                                                "XXXXX_B222222222"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "module_typ"),
                                                new XAttribute("type", "string"),
                                                "SB DES pH Redox"
                                            )
                                        )
                                    )
                                ),

                                new XElement("param",
                                    new XAttribute("name", "sequence_adjust_parameters"),
                                    new XAttribute("type", "sequence"),
                                    new XAttribute("sequenceType", "record"),
                                    new XElement("item", new XElement("record",
                                        new XAttribute("type", "LarsAdjustmVParameters"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "test"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "EStatus"),
                                                new XAttribute("reflection", "kLarsStatusFailed"),
                                                "0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "nominal_value"),
                                                new XAttribute("type", "decfloat"),
                                                "1900.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "nominal_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "dmm_value"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "dmm_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "measured_value"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "measured_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "slope"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "offset"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            )
                                        )
                                    )),
                                    new XElement("item", new XElement("record",
                                        new XAttribute("type", "LarsAdjustmVParameters"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "test"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "EStatus"),
                                                new XAttribute("reflection", "kLarsStatusFailed"),
                                                "0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "nominal_value"),
                                                new XAttribute("type", "decfloat"),
                                                "1000.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "nominal_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "dmm_value"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "dmm_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "measured_value"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "measured_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "slope"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "offset"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            )
                                        )
                                    )),
                                    new XElement("item", new XElement("record",
                                        new XAttribute("type", "LarsAdjustmVParameters"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "test"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "EStatus"),
                                                new XAttribute("reflection", "kLarsStatusFailed"),
                                                "0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "nominal_value"),
                                                new XAttribute("type", "decfloat"),
                                                "500.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "nominal_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "dmm_value"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "dmm_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "measured_value"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "measured_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "slope"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "offset"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            )
                                        )
                                    )),
                                    new XElement("item", new XElement("record",
                                        new XAttribute("type", "LarsAdjustmVParameters"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "test"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "EStatus"),
                                                new XAttribute("reflection", "kLarsStatusFailed"),
                                                "0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "nominal_value"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "nominal_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "dmm_value"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "dmm_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "measured_value"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "measured_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "slope"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "offset"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            )
                                        )
                                    )),
                                    new XElement("item", new XElement("record",
                                        new XAttribute("type", "LarsAdjustmVParameters"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "test"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "EStatus"),
                                                new XAttribute("reflection", "kLarsStatusFailed"),
                                                "0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "nominal_value"),
                                                new XAttribute("type", "decfloat"),
                                                "-500.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "nominal_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "dmm_value"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "dmm_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "measured_value"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "measured_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "slope"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "offset"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            )
                                        )
                                    )),
                                    new XElement("item", new XElement("record",
                                        new XAttribute("type", "LarsAdjustmVParameters"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "test"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "EStatus"),
                                                new XAttribute("reflection", "kLarsStatusFailed"),
                                                "0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "nominal_value"),
                                                new XAttribute("type", "decfloat"),
                                                "-1000.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "nominal_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "dmm_value"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "dmm_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "measured_value"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "measured_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "slope"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "offset"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            )
                                        )
                                    )),
                                    new XElement("item", new XElement("record",
                                        new XAttribute("type", "LarsAdjustmVParameters"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "test"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "EStatus"),
                                                new XAttribute("reflection", "kLarsStatusFailed"),
                                                "0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "nominal_value"),
                                                new XAttribute("type", "decfloat"),
                                                "-1900.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "nominal_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "dmm_value"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "dmm_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "measured_value"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "measured_value_unit"),
                                                new XAttribute("type", "enum"),
                                                new XAttribute("subtype", "ECommonUnit"),
                                                new XAttribute("reflection", "eCommonUnit_mV"),
                                                "2"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "slope"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "offset"),
                                                new XAttribute("type", "decfloat"),
                                                "0.0"
                                            )
                                        )
                                    ))
                                )
                            )
                        )
                    )
                )
            );
        }

        /// <summary>
        /// Returns a LarsTempAdjustRecord template with method_id SpHADBAJpNTC for a module whose
        /// module_typ is SB DES pH Redox, the same module type as GetSbDesPhRedoxMvXml. The module
        /// serial number matches the one in that mV template. The toolbox_info block and its two
        /// NTC 30 kΩ points are the same as in the other two NTC templates. The
        /// sequence_adjust_parameters param again starts empty, without a sequenceType attribute.
        /// </summary>
        public XDocument GetSbDesPhRedoxNtcXml()
        {
            // The datetime params certificate_date and expired_date and the decfloat params
            // nominal_value and certified_value are all written as strings. Their text is kept
            // exactly as given, and nothing here converts it to a date or number. temperature_type
            // is a userenum whose subtype attribute holds the qualified name
            // lars3::LarsServiceEnums::EServiceTemperatureType. By contrast, overall_status and
            // unit are plain enum params whose subtype attributes hold the short names EStatus and
            // ECommonUnit.
            return new XDocument(
                new XElement("pdk-db",
                    new XElement("resources",
                        new XElement("record",
                            new XAttribute("type", "LarsTempAdjustRecord"),
                            new XElement("param-list",
                                new XElement("param",
                                    new XAttribute("name", "method_id"),
                                    new XAttribute("type", "string"),
                                    "SpHADBAJpNTC"
                                ),
                                new XElement("param",
                                    new XAttribute("name", "overall_status"),
                                    new XAttribute("type", "enum"),
                                    new XAttribute("subtype", "EStatus"),
                                    new XAttribute("reflection", "kLarsStatusFailed"),
                                    "0"
                                ),
                                new XElement("param",
                                    new XAttribute("name", "module_info"),
                                    new XAttribute("type", "record"),
                                    new XElement("record",
                                        new XAttribute("type", "LarsModule"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "snr"),
                                                new XAttribute("type", "string"),
                                                "XXXXX_B222222222"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "module_typ"),
                                                new XAttribute("type", "string"),
                                                "SB DES pH Redox"
                                            )
                                        )
                                    )
                                ),
                                new XElement("param",
                                    new XAttribute("name", "toolbox_info"),
                                    new XAttribute("type", "record"),
                                    new XElement("record",
                                        new XAttribute("type", "LarsToolBox"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "pk"),
                                                new XAttribute("type", "string"),
                                                "Servicetool_kit_temperature"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "manufacturer"),
                                                new XAttribute("type", "string"),
                                                "XXXXX_Synerex Alnolor"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "manufacture_type"),
                                                new XAttribute("type", "string"),
                                                "Meter calibration kit"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "serial_number"),
                                                new XAttribute("type", "string"),
                                                "XXXXX_123456789"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "certificate_number"),
                                                new XAttribute("type", "string"),
                                                "XXXXX_SCS 41258"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "certificate_date"),
                                                new XAttribute("type", "datetime"),
                                                "XXXXX_2025-02-06T00:00:00.000"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "expired_date"),
                                                new XAttribute("type", "datetime"),
                                                "XXXXX_2027-02-05T00:00:00.000"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "toolbox_values"),
                                                new XAttribute("type", "sequence"),
                                                new XAttribute("sequenceType", "record"),
                                                new XElement("item", new XElement("record",
                                                    new XAttribute("type", "ToolBoxValues"),
                                                    new XElement("param-list",
                                                        new XElement("param",
                                                            new XAttribute("name", "resistor_designation"),
                                                            new XAttribute("type", "string"),
                                                            "NTC 30 kΩ, 0 °C"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "temperature_type"),
                                                            new XAttribute("type", "userenum"),
                                                            new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"),
                                                            new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"),
                                                            "1"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "nominal_value"),
                                                            new XAttribute("type", "decfloat"),
                                                            "94980.0"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "certified_value"),
                                                            new XAttribute("type", "decfloat"),
                                                            "XXXXX_94966.5"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "unit"),
                                                            new XAttribute("type", "enum"),
                                                            new XAttribute("subtype", "ECommonUnit"),
                                                            new XAttribute("reflection", "eCommonUnit_Ohm"),
                                                            "27"
                                                        )
                                                    )
                                                )),
                                                new XElement("item", new XElement("record",
                                                    new XAttribute("type", "ToolBoxValues"),
                                                    new XElement("param-list",
                                                        new XElement("param",
                                                            new XAttribute("name", "resistor_designation"),
                                                            new XAttribute("type", "string"),
                                                            "NTC 30 kΩ, 100 °C"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "temperature_type"),
                                                            new XAttribute("type", "userenum"),
                                                            new XAttribute("subtype", "lars3::LarsServiceEnums::EServiceTemperatureType"),
                                                            new XAttribute("reflection", "eServiceTemperatureType_NTC30KOM"),
                                                            "1"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "nominal_value"),
                                                            new XAttribute("type", "decfloat"),
                                                            "2070.00"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "certified_value"),
                                                            new XAttribute("type", "decfloat"),
                                                            "XXXXX_2069.48"
                                                        ),
                                                        new XElement("param",
                                                            new XAttribute("name", "unit"),
                                                            new XAttribute("type", "enum"),
                                                            new XAttribute("subtype", "ECommonUnit"),
                                                            new XAttribute("reflection", "eCommonUnit_Ohm"),
                                                            "27"
                                                        )
                                                    )
                                                ))
                                            )
                                        )
                                    )
                                ),
                                new XElement("param",
                                    new XAttribute("name", "sequence_adjust_parameters"),
                                    new XAttribute("type", "sequence")
                                )
                            )
                        )
                    )
                )
            );
        }

        /// <summary>
        /// Returns a LarsCondAdjustRecord template with method_id SpHADBAJcRNT for a module whose
        /// module_typ is SB DES Cond. It has the same shape as GetAmmCondInclNtc30KΩXml: method_id,
        /// overall_status 0, module_info, and the two empty sequences
        /// cond_sequence_adjust_parameters and temp_sequence_adjust_parameters, with no
        /// toolbox_info or dvm block. Only the method_id, the module serial number and the
        /// module_typ text differ between the two methods.
        /// </summary>
        public XDocument GetSbDesCondNtcXml()
        {
            // The two sequences are listed cond first, then temp, and both serialize as empty
            // elements carrying only name and type. As in every template in this class,
            // overall_status is created as 0 with reflection kLarsStatusFailed. A returned record
            // therefore reads as failed until some caller overwrites both the text and the
            // reflection attribute of that param.
            return new XDocument(
                new XElement("pdk-db",
                    new XElement("resources",
                        new XElement("record",
                            new XAttribute("type", "LarsCondAdjustRecord"),
                            new XElement("param-list",
                                new XElement("param",
                                    new XAttribute("name", "method_id"),
                                    new XAttribute("type", "string"),
                                    "SpHADBAJcRNT"
                                ),
                                new XElement("param",
                                    new XAttribute("name", "overall_status"),
                                    new XAttribute("type", "enum"),
                                    new XAttribute("subtype", "EStatus"),
                                    new XAttribute("reflection", "kLarsStatusFailed"),
                                    "0"
                                ),
                                new XElement("param",
                                    new XAttribute("name", "module_info"),
                                    new XAttribute("type", "record"),
                                    new XElement("record",
                                        new XAttribute("type", "LarsModule"),
                                        new XElement("param-list",
                                            new XElement("param",
                                                new XAttribute("name", "snr"),
                                                new XAttribute("type", "string"),
                                                "XXXXX_5432171000"
                                            ),
                                            new XElement("param",
                                                new XAttribute("name", "module_typ"),
                                                new XAttribute("type", "string"),
                                                "SB DES Cond"
                                            )
                                        )
                                    )
                                ),

                                new XElement("param",
                                    new XAttribute("name", "cond_sequence_adjust_parameters"),
                                    new XAttribute("type", "sequence")
                                ),
                                new XElement("param",
                                    new XAttribute("name", "temp_sequence_adjust_parameters"),
                                    new XAttribute("type", "sequence")
                                )
                            )
                        )
                    )
                )
            );
        }
    }
}
