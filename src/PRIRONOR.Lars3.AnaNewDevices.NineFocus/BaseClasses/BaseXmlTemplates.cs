/*
 * Builds fixed pdk-db/resources/record/param-list documents, one per record type, pre-filled with
 * sample parameter values. Each param has a name and type, and enum-like params also carry a
 * subtype and a reflection name beside their numeric text. Every call builds a new XDocument, so a
 * caller can edit the returned tree without changing what later calls return. The two records
 * share method_id, overall_status and channel_id, while only the digital-input record adds
 * serial_number.
 */
using System.Xml.Linq;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses
{
    public class BaseXmlTemplates
    {
        /// <summary>
        /// Prefix of the sample values in the templates that the tool file or the module must
        /// replace, so that a value left unfilled stands out in the record.
        /// </summary>
        protected readonly string _errorMessageFake = "NOT_SET";

        /// <summary>
        /// The text argument here comes before the attributes, unlike the second template. XElement
        /// keeps attributes and content apart whatever the argument order, so both templates end up
        /// with the same shape. This record is preset to channel value "4" and status "0".
        /// </summary>
        public XDocument GetEasyMixChannelIdXml()
        {
            return
                new XDocument(new XElement("pdk-db",
                    new XElement("resources",
                        new XElement("record", new XAttribute("type", "LarsEasyMixStirrerRecord"),
                            new XElement("param-list",
                                new XElement("param", "SpHNFFTmSTR", new XAttribute("name", "method_id"),
                                    new XAttribute("type", "string")),
                                new XElement("param", "0", new XAttribute("name", "overall_status"),
                                    new XAttribute("type", "enum"),
                                    new XAttribute("subtype", "EStatus"), new XAttribute("reflection", "kLarsStatusFailed")),
                                new XElement("param", "4", new XAttribute("name", "channel_id"),
                                    new XAttribute("type", "userenum"),
                                    new XAttribute("subtype", "device::DeviceEnums::EChannelId"),
                                    new XAttribute("reflection", "eChannelId_4"))
                            )
                        )
                    )
                ));
        }

        /// <summary>
        /// Preset to channel value "2" with an empty serial_number text, and overall_status "0"
        /// with the same reflection as the stirrer record.
        /// </summary>
        public XDocument GetDigitalInputChannelIdXml()
        {
            return new XDocument(new XElement("pdk-db",
                new XElement("resources",
                    new XElement("record", new XAttribute("type", "LarsDigitalInputRecord"),
                        new XElement("param-list",
                            new XElement("param", new XAttribute("name", "method_id"), new XAttribute("type", "string"),  "SpHNFFTmDIN"),
                            new XElement("param", new XAttribute("name", "overall_status"), new XAttribute("type", "enum"),
                                new XAttribute("subtype", "EStatus"),
                                new XAttribute("reflection", "kLarsStatusFailed"),  "0"),
                            new XElement("param", new XAttribute("name", "serial_number"), new XAttribute("type", "string"),  string.Empty),
                            new XElement("param", new XAttribute("name", "channel_id"), new XAttribute("type", "userenum"),
                                new XAttribute("subtype", "device::DeviceEnums::EChannelId"),
                                new XAttribute("reflection", "eChannelId_2"),  "2")
                        )
                    )
                )
            ));
        }


    }
}
