using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Core.Record
{
    /// <summary>
    /// Keeps the open records of the loaded device. A record started while another is open is a
    /// sub-record of it; when the outermost record is finished it is written as XML to the records
    /// folder of the file store and a "LARS" service event naming the file is sent to the device
    /// database, so the device history lists it.
    /// </summary>
    public class RecordService : IRecordService
    {
        /// <summary>
        /// Event name of records in the service history; the history shows only these events.
        /// </summary>
        public const string ServiceEventName = "LARS";

        private const string RecordSchemaVersion = "1.0";
        private const string RecordsCategory = "Records";

        private static readonly ILogger Logger = new Logging.Logger();

        private readonly ICore _core;
        private readonly IExecutor _executor;
        private readonly IFileStore _fileStore;
        private readonly IArmService _armService;

        private readonly object _lock = new object();
        private readonly Stack<Record> _openRecords = new Stack<Record>();
        private readonly List<Task> _pendingUploads = new List<Task>();
        private readonly ConditionalWeakTable<IExecutable, string> _contextIds = new ConditionalWeakTable<IExecutable, string>();

        public RecordService(ICore core, IExecutor executor, IFileStore fileStore, IArmService armService)
        {
            if (core == null)
                throw new ArgumentNullException(nameof(core));
            if (executor == null)
                throw new ArgumentNullException(nameof(executor));
            if (fileStore == null)
                throw new ArgumentNullException(nameof(fileStore));
            if (armService == null)
                throw new ArgumentNullException(nameof(armService));

            _core = core;
            _executor = executor;
            _fileStore = fileStore;
            _armService = armService;
        }

        /// <summary>
        /// Full path of the last record written; null before the first one.
        /// </summary>
        public string LastRecordFile { get; private set; }

        public void StartRecord(string type)
        {
            var record = new Record(type)
            {
                Type = type,
                StartTime = DateTime.Now,
                RecordVersion = RecordSchemaVersion,
                Lars3Version = typeof(RecordService).Assembly.GetName().Version.ToString(),
                DsmVersion = _core.Session?.DsmVersion,
                TechnicianId = _core.Session?.User?.TechnicianId,
                ModelType = _core.Context?.DsmDevice?.ModelType,
                Model = _core.Context?.DsmDevice?.ModelName,
                SerialNumber = _core.Context?.DsmDevice?.SerialNumber,
                ActivityName = GetCurrentActivityName()
            };

            // The running executable is the context that groups the records of its activities.
            var executable = _executor.CurrentExecutable;
            if (executable != null)
            {
                record.ContextType = executable.GetType().FullName;
                record.ContextId = _contextIds.GetValue(executable, e => Guid.NewGuid().ToString());
            }
            else
            {
                record.ContextType = type;
                record.ContextId = record.Id;
            }

            lock (_lock)
            {
                if (_openRecords.Count > 0)
                    _openRecords.Peek().SubRecords.Add(record);

                _openRecords.Push(record);
            }
        }

        public void AppendPart(FormattedResult formattedResult)
        {
            if (formattedResult == null)
                throw new ArgumentNullException(nameof(formattedResult));

            lock (_lock)
                OpenRecord().FormattedResult.AppendItems(formattedResult);
        }

        public void AppendPart(NamedRecordPart part)
        {
            if (part == null)
                throw new ArgumentNullException(nameof(part));

            lock (_lock)
                OpenRecord().AddPart(part);
        }

        public void AddConversionDictionary(IDictionary<string, string> conversionDictionary)
        {
            if (conversionDictionary == null)
                throw new ArgumentNullException(nameof(conversionDictionary));

            lock (_lock)
            {
                var record = OpenRecord();
                foreach (var entry in conversionDictionary)
                    record.ConversionDictionary[entry.Key] = entry.Value;
            }
        }

        public void FinishRecord(string taskName = null)
        {
            Finish(null, taskName);
        }

        public void FinishRecord<TDevice>(TDevice device, string taskName = null) where TDevice : Device
        {
            Finish(device, taskName);
        }

        /// <summary>
        /// Finishes the records still open and waits until the service events of the written
        /// records are handed to the device database.
        /// </summary>
        public async Task Shutdown()
        {
            while (true)
            {
                lock (_lock)
                {
                    if (_openRecords.Count == 0)
                        break;
                }
                Finish(null, null);
            }

            Task[] pending;
            lock (_lock)
            {
                pending = _pendingUploads.ToArray();
                _pendingUploads.Clear();
            }

            await Task.WhenAll(pending);
        }

        private Record OpenRecord()
        {
            if (_openRecords.Count == 0)
                throw new InvalidOperationException("No record is open; StartRecord must be called first.");

            return _openRecords.Peek();
        }

        private void Finish(Device device, string taskName)
        {
            Record record;
            bool isOutermost;
            lock (_lock)
            {
                record = OpenRecord();
                _openRecords.Pop();
                isOutermost = _openRecords.Count == 0;
            }

            record.EndTime = DateTime.Now;
            record.TaskName = taskName;

            // A record finished for another device (e.g. a module) is filed with that device.
            if (device != null)
            {
                record.ModelType = device.ModelType;
                record.Model = device.ModelName;
                record.SerialNumber = device.SerialNumber;
            }

            if (!isOutermost)
                return;

            var fileName = Save(record);

            var dsmDevice = _core.Context?.DsmDevice;
            if (dsmDevice == null)
                return;

            var serviceEvent = new ServiceEvent
            {
                CustomerId = !string.IsNullOrEmpty(device?.CustomerId) ? device.CustomerId : dsmDevice.DsmCustomer?.Id,
                SerialNumber = record.SerialNumber ?? dsmDevice.SerialNumber,
                EventName = ServiceEventName,
                File = fileName,
                DocumentLocation = string.Empty,
                Result = true,
                TechnicianId = record.TechnicianId,
                TimeStamp = record.EndTime
            };

            var upload = UploadAsync(Path.Combine(_fileStore.GetBasePath(FileStorePartition.Records), fileName), serviceEvent);
            lock (_lock)
            {
                _pendingUploads.RemoveAll(task => task.IsCompleted);
                _pendingUploads.Add(upload);
            }
        }

        private async Task UploadAsync(string file, ServiceEvent serviceEvent)
        {
            try
            {
                await _armService.AddFileToUploadQueueAsync(ServiceTools.Lars, file, RecordsCategory);
                await _armService.AddServiceEventAsync(serviceEvent.CustomerId, serviceEvent.SerialNumber, serviceEvent, true);
            }
            catch (Exception exception)
            {
                // The record stays in the local records folder; only its service event is missing.
                Logger.Error("The record " + file + " could not be handed to DSM.", exception);
            }
        }

        /// <summary>
        /// Writes the record to the records folder and returns its file name, which is relative to
        /// that folder.
        /// </summary>
        private string Save(Record record)
        {
            var directory = _fileStore.GetBasePath(FileStorePartition.Records);
            Directory.CreateDirectory(directory);

            var fileName = record.StartTime.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + "_" + record.Id + ".xml";
            var path = Path.Combine(directory, fileName);

            // Indented output keeps whitespace between the elements, which the history reader
            // relies on when it steps from one element to the next.
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (var writer = XmlWriter.Create(path, settings))
            {
                writer.WriteStartDocument();
                WriteRecord(writer, record);
                writer.WriteEndDocument();
            }

            LastRecordFile = path;
            Logger.Info("Record written to " + path);
            return fileName;
        }

        /// <summary>
        /// Sub-records come first, so that the Header and FormattedResult elements that a reader
        /// meets last are the ones of this record.
        /// </summary>
        private static void WriteRecord(XmlWriter writer, Record record)
        {
            writer.WriteStartElement("Record");

            if (record.SubRecords.Any())
            {
                writer.WriteStartElement("SubRecords");
                foreach (var subRecord in record.SubRecords)
                    WriteRecord(writer, subRecord);
                writer.WriteEndElement();
            }

            writer.WriteStartElement("Header");
            WriteElement(writer, "Id", record.Id);
            WriteElement(writer, "Type", record.Type);
            WriteElement(writer, "Task", record.TaskName);
            WriteElement(writer, "ContextId", record.ContextId);
            WriteElement(writer, "ContextType", record.ContextType);
            WriteElement(writer, "ActivityName", record.ActivityName);
            WriteElement(writer, "StartTime", record.StartTime.ToString("o", CultureInfo.InvariantCulture));
            WriteElement(writer, "EndTime", record.EndTime.ToString("o", CultureInfo.InvariantCulture));
            WriteElement(writer, "RecordVersion", record.RecordVersion);
            WriteElement(writer, "Lars3Version", record.Lars3Version);
            WriteElement(writer, "DsmVersion", record.DsmVersion);
            WriteElement(writer, "TechnicianId", record.TechnicianId);
            WriteElement(writer, "ModelType", record.ModelType);
            WriteElement(writer, "Model", record.Model);
            WriteElement(writer, "SerialNumber", record.SerialNumber);
            writer.WriteEndElement();

            writer.WriteStartElement("FormattedResult");
            record.FormattedResult.WriteItems(writer);
            writer.WriteEndElement();

            if (record.Values.Any() || record.Parts.Any())
            {
                writer.WriteStartElement("Parts");
                record.WriteContent(writer);
                writer.WriteEndElement();
            }

            if (record.ConversionDictionary.Any())
            {
                writer.WriteStartElement("ConversionDictionary");
                foreach (var entry in record.ConversionDictionary)
                {
                    writer.WriteStartElement("Entry");
                    writer.WriteAttributeString("Key", entry.Key);
                    writer.WriteAttributeString("Value", entry.Value ?? string.Empty);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Values that are null are left out, so the reader finds no element for them.
        /// </summary>
        private static void WriteElement(XmlWriter writer, string name, string value)
        {
            if (value != null)
                writer.WriteElementString(name, value);
        }

        private string GetCurrentActivityName()
        {
            try
            {
                return _executor.CurrentActivity?.Name;
            }
            catch (Exception exception)
            {
                Logger.Debug("The name of the current activity could not be read.", exception);
                return null;
            }
        }
    }
}
