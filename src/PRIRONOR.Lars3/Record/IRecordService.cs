using System.Collections.Generic;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.Record
{
    /// <summary>
    /// Writes the service records of the loaded device. A record is opened by StartRecord, filled
    /// by AppendPart and closed and stored by FinishRecord. A record started while another is open
    /// becomes a sub-record of it.
    /// </summary>
    public interface IRecordService
    {
        /// <summary>
        /// Opens a record; type names what wrote it, usually the full type name of the activity.
        /// </summary>
        void StartRecord(string type);

        /// <summary>
        /// Appends the items of a formatted result to the open record.
        /// </summary>
        void AppendPart(FormattedResult formattedResult);

        /// <summary>
        /// Appends a named block of entries to the open record.
        /// </summary>
        void AppendPart(NamedRecordPart part);

        /// <summary>
        /// Adds a table of key conversions to the open record; it is stored with the record so
        /// that the keys of its entries can be converted when the record is read.
        /// </summary>
        void AddConversionDictionary(IDictionary<string, string> conversionDictionary);

        /// <summary>
        /// Closes the open record for the loaded device; taskName, when given, names the task shown
        /// in the history instead of the record's type.
        /// </summary>
        void FinishRecord(string taskName = null);

        /// <summary>
        /// Closes the open record for another device than the loaded one, e.g. a module of it.
        /// Generic so that FinishRecord(null) keeps meaning the overload without a device.
        /// </summary>
        void FinishRecord<TDevice>(TDevice device, string taskName = null) where TDevice : Device;
    }
}
