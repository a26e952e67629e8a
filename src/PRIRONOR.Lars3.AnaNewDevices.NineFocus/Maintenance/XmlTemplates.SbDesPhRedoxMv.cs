/*
 * Builds a fixed XML document as an XDocument whose pdk-db root holds one
 * LarsFunctionalTestmVRecord record. GetSbDesPhRedoxMvXml first turns a table of ten nominal
 * millivolt values into a sequence of per-point parameter records. It then nests that sequence as
 * the last entry of the outer record, after fixed method, status, dvm and module entries. No state
 * is shared between calls, and every value is a literal, so each call builds a new, equal tree.
 * The method belongs to the partial XmlTemplates class, which derives from BaseXmlTemplates.
 */
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance
{
    public partial class XmlTemplates : BaseXmlTemplates
    {
        /// <summary>
        /// Takes no input, so its output never varies, and changing the template means editing the
        /// literals below. The tree is built inside-out: the point records come first, then the
        /// outer record that wraps them.
        /// </summary>
        public XDocument GetSbDesPhRedoxMvXml()
        {
            // Each tuple is one test point: Item1 is the nominal value as text and Item2 says
            // whether it is a high-impedance point. List order becomes the document order of the
            // records. -1900.0 appears twice, once with false and once with true, so two records
            // share that nominal value and differ only in is_high_impedence_point. The values are
            // strings, so they are written exactly as typed, such as "180.0", with no
            // culture-dependent number formatting.
            var lMeasValues = new List<Tuple<string, bool>>()
            {
                Tuple.Create("0.0", false),
                Tuple.Create("180.0", false),
                Tuple.Create("-180.0", false),
                Tuple.Create("500.0", false),
                Tuple.Create("-500.0", false),
                Tuple.Create("1000.0", false),
                Tuple.Create("-1000.0", false),
                Tuple.Create("1900.0", false),
                Tuple.Create("-1900.0", false),
                Tuple.Create("-1900.0", true)
            };

            // Container for the point records; it is created without a parent and filled by the
            // loop before the outer tree is built around it.
            var measuredValues = new XElement("param",
                        new XAttribute("name", "sequence_func_test_parameters"),
                        new XAttribute("type", "sequence"),
                        new XAttribute("sequenceType", "record"));

            // One item element is added per tuple, ten in all for the current list; an empty list
            // would leave this param with no children.
            foreach (var item in lMeasValues)
            {
                // Every point record carries the same fixed fields; only is_high_impedence_point
                // and nominal_value come from the tuple. Enum params hold both a reflection name
                // attribute and a numeric text value side by side, for example kLarsStatusFailed
                // with 0 and eCommonUnit_mV with 2. bool.ToString gives "True" or "False", so
                // ToLower yields "true" or "false". Integer contents such as 1 and 10 are written
                // through XmlConvert as plain invariant text. The empty-string content on
                // measured_values makes it serialize with separate start and end tags, not as a
                // self-closing element.
                XElement recordParam = new XElement("item",
                                                     new XElement("record",
                                                        new XAttribute("type", "LarsFunctionalTestmVParameters"),
                                                        new XElement("param-list",
                                                             new XElement("param",
                                                                                    new XAttribute("name", "test"),
                                                                                    new XAttribute("type", "enum"),
                                                                                    new XAttribute("subtype", "EStatus"),
                                                                                    new XAttribute("reflection", "kLarsStatusFailed"), 0),
                                                             new XElement("param",
                                                                                    new XAttribute("name", "is_high_impedence_point"),
                                                                                    new XAttribute("type", "boolean"), item.Item2.ToString().ToLower()),
                                                             new XElement("param",
                                                                                    new XAttribute("name", "nominal_value"),
                                                                                    new XAttribute("type", "decfloat"), item.Item1),
                                                             new XElement("param",
                                                                                    new XAttribute("name", "nominal_value_unit"),
                                                                                    new XAttribute("type", "enum"),
                                                                                    new XAttribute("subtype", "ECommonUnit"),
                                                                                    new XAttribute("reflection", "eCommonUnit_mV"), 2),
                                                             new XElement("param",
                                                                                    new XAttribute("name", "number_of_replicates"),
                                                                                    new XAttribute("type", "int"), 1),
                                                             new XElement("param",
                                                                                    new XAttribute("name", "delay"),
                                                                                    new XAttribute("type", "int"), 10),
                                                             new XElement("param",
                                                                                    new XAttribute("name", "measured_values"),
                                                                                    new XAttribute("type", "sequence"),
                                                                                    new XAttribute("sequenceType", "record"),
                                                                                    string.Empty))));
                // Appends in list order, so the first tuple ("0.0", false) becomes the first item.
                measuredValues.Add(recordParam);
            }

            // Wraps the filled sequence as the last param of the outer record, after method_id,
            // overall_status (kLarsStatusNoImportFile with 3), dvm and module_info. Because
            // measuredValues has no parent at this point, it is attached itself rather than
            // copied. The dvm and module_info records hold only fixed string values.
            XElement xml = new XElement("pdk-db",
                                 new XElement("resources",
                                      new XElement("record",
                                               new XAttribute("type", "LarsFunctionalTestmVRecord"),
                                               new XElement("param-list",
                                                         new XElement("param",
                                                                      new XAttribute("name", "method_id"),
                                                                      new XAttribute("type", "string"),
                                                                      "SpHADBITpMV"),
                                                         new XElement("param",
                                                                      new XAttribute("name", "overall_status"),
                                                                      new XAttribute("type", "enum"),
                                                                      new XAttribute("subtype", "EStatus"),
                                                                      new XAttribute("reflection", "kLarsStatusNoImportFile"), 3),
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
                                                                                                            new XAttribute("reflection", "kLarsStatusFailed"), 0),
                                                                                               new XElement("param",
                                                                                                            new XAttribute("name", "snr"),
                                                                                                            new XAttribute("type", "string"), "XXXXX_12345678"),
                                                                                               new XElement("param",
                                                                                                            new XAttribute("name", "model"),
                                                                                                            new XAttribute("type", "string"), "XXXXX_MODEL DMM6500"),
                                                                                               new XElement("param",
                                                                                                            new XAttribute("name", "info"),
                                                                                                            new XAttribute("type", "string"),
                                                                                                            string.Empty)))),
                                                         // module_info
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
                                                                                                                    "SB DES pH Redox")))),
                                                        // measured_values
                                                        measuredValues))));

            // The declaration gives version 1.0, utf-8 and standalone="yes". It appears when the
            // document is saved through XDocument.Save or an XmlWriter, while XDocument.ToString
            // leaves it out.
            return new XDocument(new XDeclaration("1.0", "utf-8", "yes"), xml);
        }
    }
}
