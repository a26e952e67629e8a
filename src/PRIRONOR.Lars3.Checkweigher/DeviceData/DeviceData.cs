/*
 * Maps the device information XML document, rooted at LarsIIIDeviceInfo, onto plain classes
 * through XmlSerializer. A DeviceData holds identification and version fields, a list of Lane
 * entries each with its load cell details, and Lifetime counters. Every value is kept as the raw
 * element text, without parsing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Checkweigher.DeviceData
{
    [XmlRoot("LarsIIIDeviceInfo")]
    public class DeviceData
    {
        [XmlElement("SerialNumber")]
        public string SerialNumber { get; set; }

        [XmlElement("Model")]
        public string Model { get; set; }

        [XmlElement("SoftwareRevision")]
        public string SoftwareRevision { get; set; }

        [XmlElement("OSVersion")]
        public string OSVersion { get; set; }

        [XmlElement("MainVersion")]
        public string MainVersion { get; set; }

        [XmlElement("ControllerVersion")]
        public string ControllerVersion { get; set; }

        [XmlElement("PhysicalLanes")]
        public string PhysicalLanes { get; set; }

        /// <summary>
        /// IsNullable lets a null list be written as an xsi:nil element. Each entry is read from a
        /// Lane child element.
        /// </summary>
        [XmlArray(ElementName = "Lanes", IsNullable = true)]
        [XmlArrayItem(ElementName = "Lane")]
        public List<Lane> Lanes { get; set; }

        [XmlElement("Lifetime")]
        public Lifetime Lifetime { get; set; }

        /// <summary>
        /// Opens the file read-only and hands the stream to the overload below, which closes it.
        /// </summary>
        public static DeviceData LoadFromFile(string file) => LoadFromFile(new FileStream(file, FileMode.Open, FileAccess.Read));

        /// <summary>
        /// Takes ownership of the stream: it is disposed once deserializing ends, whether that
        /// succeeds or throws. Invalid XML makes XmlSerializer throw InvalidOperationException.
        /// </summary>
        public static DeviceData LoadFromFile(Stream stream)
        {
            using (stream)
            {
                var ser = new XmlSerializer(typeof(DeviceData));
                return (DeviceData)ser.Deserialize(stream);
            }
        }
    }

    /// <summary>
    /// XmlRoot applies only when a Lane is the document root. Inside DeviceData, its element name
    /// comes from the XmlArrayItem above.
    /// </summary>
    [XmlRoot("Lane")]
    public class Lane
    {
        [XmlElement("Index")]
        public string Index { get; set; }

        [XmlElement("Text")]
        public string Text { get; set; }

        [XmlElement("WeightUnit")]
        public string WeightUnit { get; set; }

        [XmlElement("InformationFromLoadcell")]
        public LoadcellDetails LoadcellDetails { get; set; }
    }

    public class Lifetime
    {
        [XmlElement("PowerOn")]
        public string PowerOn { get; set; }

        [XmlElement("MotorOn")]
        public string MotorOn { get; set; }

        [XmlElement("Now")]
        public string Now { get; set; }
    }

    [XmlRoot("InformationFromLoadcell")]
    public class LoadcellDetails
    {
        [XmlElement("LoadcellType")]
        public string LoadcellType { get; set; }

        [XmlElement("LoadcellTypeText")]
        public string LoadcellTypeText { get; set; }

        [XmlElement("LoadcellSerialNumber")]
        public string LoadcellSerialNumber { get; set; }

        [XmlElement("LoadcellSoftwareVersion")]
        public string LoadcellSoftwareVersion { get; set; }

        /// <summary>
        /// Range entries are plain strings, and without XmlArrayItem each one is read from an
        /// element named string.
        /// </summary>
        [XmlArray(ElementName = "Ranges", IsNullable = true)]
        public List<string> Ranges { get; set; }
    }
}
