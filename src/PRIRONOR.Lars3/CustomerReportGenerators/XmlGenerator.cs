using System.Collections.Generic;
using System.IO;
using System.Text;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.CustomerReportGenerators
{
    /// <summary>
    /// Writes a customer report into an XML file: the prologue, the root element and, inside it,
    /// every part of the report, each item written by the serializer registered for its class name
    /// or else by the default serializer.
    /// </summary>
    public class XmlGenerator
    {
        private readonly string _filename;
        private readonly ICustomerReport _report;
        private readonly IReportItemSerializer _defaultSerializer;
        private readonly Dictionary<string, IReportItemSerializer> _serializers = new Dictionary<string, IReportItemSerializer>();

        /// <summary>
        /// The file being written, while generateReport runs.
        /// </summary>
        protected StreamWriter m_StreamWriter;

        public XmlGenerator(string filename, ICustomerReport inReport, IReportItemSerializer inSerializer)
        {
            _filename = filename;
            _report = inReport;
            _defaultSerializer = inSerializer;
        }

        public string XMLPrologue { get; set; } = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";

        public string XMLRootNoteStart { get; set; } = "<Report>";

        public string XMLRootNoteEnd { get; set; } = "</Report>";

        public string XMLEpilogue { get; set; }

        public void AddSerializer(string itemClassName, IReportItemSerializer serializer)
        {
            _serializers[itemClassName] = serializer;
        }

        /// <summary>
        /// Gives every item of the report the serializer of its class name, or the default one.
        /// </summary>
        public void AssignDefaultSerializers()
        {
            AssignSerializer(_report);
        }

        /// <summary>
        /// Writes the file; returns whether every item was written.
        /// </summary>
        public virtual bool generateReport()
        {
            var directory = Path.GetDirectoryName(_filename);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            m_StreamWriter = new StreamWriter(_filename, false, new UTF8Encoding(false));
            try
            {
                insertReportPrologue();
                bool result = true;
                for (int i = 0; i < _report.getNoOfChildren(); i++)
                {
                    result &= _report.getChild(i).serialize("  ", "", ref m_StreamWriter);
                }
                insertReportEpilogue();
                return result;
            }
            finally
            {
                m_StreamWriter.Dispose();
                m_StreamWriter = null;
            }
        }

        /// <summary>
        /// Writes the prologue and opens the root element.
        /// </summary>
        protected virtual void insertReportPrologue()
        {
            if (XMLPrologue != null)
            {
                m_StreamWriter.WriteLine(XMLPrologue);
            }
            if (XMLRootNoteStart != null)
            {
                m_StreamWriter.WriteLine(XMLRootNoteStart);
            }
        }

        /// <summary>
        /// Closes the root element and writes the epilogue.
        /// </summary>
        protected virtual void insertReportEpilogue()
        {
            if (XMLRootNoteEnd != null)
            {
                m_StreamWriter.WriteLine(XMLRootNoteEnd);
            }
            if (XMLEpilogue != null)
            {
                m_StreamWriter.WriteLine(XMLEpilogue);
            }
        }

        private void AssignSerializer(ICustomerReportItem item)
        {
            IReportItemSerializer serializer;
            item.setSerializer(_serializers.TryGetValue(item.getClassName(), out serializer) ? serializer : _defaultSerializer);
            for (int i = 0; i < item.getNoOfChildren(); i++)
            {
                AssignSerializer(item.getChild(i));
            }
        }
    }
}
