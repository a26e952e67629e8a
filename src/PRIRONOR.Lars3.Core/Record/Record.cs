using System;
using System.Collections.Generic;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Core.Record
{
    /// <summary>
    /// Holds the data of one service record; sub-records nest to form a tree.
    /// </summary>
    public class Record :RecordNode
    {
        // Unique id of record instance.
        public string Id { get; } = Guid.NewGuid().ToString();

        // Sub-records by order of appearance.
        public IList<Record> SubRecords { get; } = new List<Record>();

        // Type id of record.
        public string Type { get; internal set; }

        // Unique id of result context.
        public string ContextId { get; internal set; }

        // Type id of result context.
        public string ContextType { get; internal set; }

        // Local time when record was opened.
        public DateTime StartTime { get; internal set; }

        // Local time when record was closed.
        public DateTime EndTime { get; internal set; }

        // Version of record schema.
        public string RecordVersion { get; internal set; }

        // Version of LARS 3.
        public string Lars3Version { get; internal set; }

        // Version of DSM.
        public string DsmVersion { get; internal set; }

        // Technician id within this context.
        public string TechnicianId { get; internal set; }

        // Units model type.
        public string ModelType { get; internal set; }

        // Units model.
        public string Model { get; internal set; }

        // Units serial number.
        public string SerialNumber { get; internal set; }

        // When opening an openable, the activity's name is given here.
        public string ActivityName { get; internal set; }

        // Task named when the record was finished; null when none was given.
        public string TaskName { get; internal set; }

        // Items appended by the activity, in order of appearance.
        public FormattedResult FormattedResult { get; } = new FormattedResult();

        // Key conversions added while the record was open.
        public IDictionary<string, string> ConversionDictionary { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Internal so that only this assembly creates records and sets their internal properties;
        /// the identifier is passed to the base node and is separate from Id.
        /// </summary>
        internal Record(string identifier)
            :base(identifier)
        {
        }
    }
}
