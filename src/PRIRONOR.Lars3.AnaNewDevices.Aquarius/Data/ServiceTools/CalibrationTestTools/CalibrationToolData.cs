using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools
{
    /// <summary>
    /// One calibration tool: its groups of values, the serial number that identifies it and the
    /// record it is stored as.
    /// </summary>
    public abstract class CalibrationToolData : ObservableObject
    {
        /// <summary>
        /// Gets the groups of values of the tool.
        /// </summary>
        protected abstract IEnumerable<CalibrationToolPropertyGroup> Groups { get; }

        /// <summary>
        /// Gets the serial number of the tool.
        /// </summary>
        public abstract string SerialNumber { get; }

        /// <summary>
        /// Gets whether a value of the tool is not valid or the serial number is empty.
        /// </summary>
        public bool HasErrors
        {
            get { return string.IsNullOrWhiteSpace(SerialNumber) || Groups.Any(g => g.HasErrors); }
        }

        /// <summary>
        /// Gets whether a value of the tool was changed and not saved.
        /// </summary>
        public virtual bool HasUnsavedData
        {
            get { return Groups.Any(g => g.HasUnsavedData); }
        }

        /// <summary>
        /// Builds the record the tool is stored as.
        /// </summary>
        public abstract GenericRecord GetDataRecord();

        /// <summary>
        /// Takes the current values as the saved ones.
        /// </summary>
        public void MarkSaved()
        {
            foreach (var group in Groups)
            {
                group.MarkSaved();
            }
        }

        /// <summary>
        /// Forwards a change of a value of the tool.
        /// </summary>
        protected void Watch(INotifyPropertyChanged group)
        {
            group.PropertyChanged += (sender, e) => RaisePropertyChanged(nameof(SerialNumber));
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return SerialNumber;
        }
    }

    /// <summary>
    /// A digital multimeter with its certified DC voltage accuracy.
    /// </summary>
    public class MultiMeterData : CalibrationToolData
    {
        /// <summary>Gets the identity and certificate of the multimeter.</summary>
        public DigitalMultiMeterData DigitalMultiMeterData { get; } = new DigitalMultiMeterData();

        /// <summary>Gets the certified DC voltage accuracy.</summary>
        public DCVoltageAccuracyData DCVoltageAccuracyData { get; } = new DCVoltageAccuracyData();

        /// <summary>Initializes a new instance with empty values.</summary>
        public MultiMeterData()
        {
            Watch(DigitalMultiMeterData);
            Watch(DCVoltageAccuracyData);
        }

        /// <summary>Initializes a new instance from a stored record.</summary>
        public MultiMeterData(MultiMeterDataRecord record) : this()
        {
            DigitalMultiMeterData.Load(record.MultiMeterRecord);
            DCVoltageAccuracyData.Load(record.DcVoltageAccuracyRecord);
        }

        /// <inheritdoc/>
        protected override IEnumerable<CalibrationToolPropertyGroup> Groups
        {
            get { return new CalibrationToolPropertyGroup[] { DigitalMultiMeterData, DCVoltageAccuracyData }; }
        }

        /// <inheritdoc/>
        public override string SerialNumber
        {
            get { return DigitalMultiMeterData.GetText("SerialNumber"); }
        }

        /// <summary>Builds the record of the multimeter.</summary>
        public MultiMeterDataRecord GetMultiMeterDataRecord()
        {
            return new MultiMeterDataRecord
            {
                MultiMeterRecord = DigitalMultiMeterData.GetMultiMeterRecord(),
                DcVoltageAccuracyRecord = DCVoltageAccuracyData.GetDcVoltageAccuracyRecord()
            };
        }

        /// <inheritdoc/>
        public override GenericRecord GetDataRecord()
        {
            return GetMultiMeterDataRecord();
        }
    }

    /// <summary>
    /// A micrometer with its certified reference data.
    /// </summary>
    public class MicrometerData : CalibrationToolData
    {
        /// <summary>Gets the identity and certificate of the micrometer.</summary>
        public MicrometerMainData MicrometerMainData { get; } = new MicrometerMainData();

        /// <summary>Gets the certified reference data.</summary>
        public MicrometerReferenceData MicrometerReferenceData { get; } = new MicrometerReferenceData();

        /// <summary>Initializes a new instance with empty values.</summary>
        public MicrometerData()
        {
            Watch(MicrometerMainData);
            Watch(MicrometerReferenceData);
        }

        /// <summary>Initializes a new instance from a stored record.</summary>
        public MicrometerData(MicrometerDataRecord record) : this()
        {
            MicrometerMainData.Load(record.MicrometerRecord);
            MicrometerReferenceData.Load(record.MicrometerReferenceRecord);
        }

        /// <inheritdoc/>
        protected override IEnumerable<CalibrationToolPropertyGroup> Groups
        {
            get { return new CalibrationToolPropertyGroup[] { MicrometerMainData, MicrometerReferenceData }; }
        }

        /// <inheritdoc/>
        public override string SerialNumber
        {
            get { return MicrometerMainData.GetText("SerialNumber"); }
        }

        /// <summary>Builds the record of the micrometer.</summary>
        public MicrometerDataRecord GetMicrometerDataRecord()
        {
            return new MicrometerDataRecord
            {
                MicrometerRecord = MicrometerMainData.GetMicrometerRecord(),
                MicrometerReferenceRecord = MicrometerReferenceData.GetMicrometerReferenceRecord()
            };
        }

        /// <inheritdoc/>
        public override GenericRecord GetDataRecord()
        {
            return GetMicrometerDataRecord();
        }
    }

    /// <summary>
    /// A micrometer adaptor.
    /// </summary>
    public class MicrometerAdaptorData : CalibrationToolData
    {
        /// <summary>Gets the identity of the adaptor.</summary>
        public MicrometerAdaptorMainData MicrometerAdaptorMainData { get; } = new MicrometerAdaptorMainData();

        /// <summary>Initializes a new instance with empty values.</summary>
        public MicrometerAdaptorData()
        {
            Watch(MicrometerAdaptorMainData);
        }

        /// <summary>Initializes a new instance from a stored record.</summary>
        public MicrometerAdaptorData(MicrometerAdaptorDataRecord record) : this()
        {
            MicrometerAdaptorMainData.Load(record.MicrometerAdapterRecord);
        }

        /// <inheritdoc/>
        protected override IEnumerable<CalibrationToolPropertyGroup> Groups
        {
            get { return new CalibrationToolPropertyGroup[] { MicrometerAdaptorMainData }; }
        }

        /// <inheritdoc/>
        public override string SerialNumber
        {
            get { return MicrometerAdaptorMainData.GetText("SerialNumber"); }
        }

        /// <summary>Builds the record of the adaptor.</summary>
        public MicrometerAdaptorDataRecord GetMicrometerAdaptorDataRecord()
        {
            return new MicrometerAdaptorDataRecord { MicrometerAdapterRecord = MicrometerAdaptorMainData.GetMicrometerAdaptorRecord() };
        }

        /// <inheritdoc/>
        public override GenericRecord GetDataRecord()
        {
            return GetMicrometerAdaptorDataRecord();
        }
    }

    /// <summary>
    /// A resistor adapter box.
    /// </summary>
    public class ResistorBoxData : CalibrationToolData
    {
        /// <summary>Gets the identity, certificate and certified values of the box.</summary>
        public ResistorBoxMainData ResistorBoxMainData { get; } = new ResistorBoxMainData();

        /// <summary>Initializes a new instance with empty values.</summary>
        public ResistorBoxData()
        {
            Watch(ResistorBoxMainData);
        }

        /// <summary>Initializes a new instance from a stored record.</summary>
        public ResistorBoxData(ResistorBoxDataRecord record) : this()
        {
            ResistorBoxMainData.Load(record.ResistorBoxRecord);
        }

        /// <inheritdoc/>
        protected override IEnumerable<CalibrationToolPropertyGroup> Groups
        {
            get { return new CalibrationToolPropertyGroup[] { ResistorBoxMainData }; }
        }

        /// <inheritdoc/>
        public override string SerialNumber
        {
            get { return ResistorBoxMainData.GetText("SerialNumber"); }
        }

        /// <summary>Builds the record of the resistor box.</summary>
        public ResistorBoxDataRecord GetResistorBoxDataRecord()
        {
            return new ResistorBoxDataRecord { ResistorBoxRecord = ResistorBoxMainData.GetResistorBoxRecord() };
        }

        /// <inheritdoc/>
        public override GenericRecord GetDataRecord()
        {
            return GetResistorBoxDataRecord();
        }
    }

    /// <summary>
    /// A reference burette with its certified partial volumes. Its volume (10, 5 or 2 mL) decides
    /// which calibrations it serves.
    /// </summary>
    public class BuretteData : CalibrationToolData
    {
        /// <summary>Gets the identity and certificate of the reference burette.</summary>
        public ReferenceBuretteData ReferenceBuretteData { get; } = new ReferenceBuretteData();

        /// <summary>Gets the certified partial volumes.</summary>
        public BuretteCertificateDataList BuretteCertificateDataList { get; } = new BuretteCertificateDataList();

        /// <summary>Initializes a new instance with empty values.</summary>
        public BuretteData()
        {
            Watch(ReferenceBuretteData);
        }

        /// <summary>Initializes a new instance of a given volume.</summary>
        public BuretteData(CalibrationToolType toolType) : this()
        {
            ReferenceBuretteData.SetText("Volume", GetVolume(toolType));
            ReferenceBuretteData.MarkSaved();
        }

        /// <summary>Initializes a new instance from a stored record.</summary>
        public BuretteData(BuretteDataRecord record) : this()
        {
            ReferenceBuretteData.Load(record.ReferenceBuretteRecord);
            BuretteCertificateDataList.Load(record.BuretteCertificateRecord);
        }

        /// <summary>
        /// Gets the reference burette type of the volume: 10, 5 or 2 mL; None for another volume.
        /// </summary>
        public CalibrationToolType ToolType
        {
            get
            {
                switch (ReferenceBuretteData.GetText("Volume").Trim())
                {
                    case "10": return CalibrationToolType.ReferenceBurette10ML;
                    case "5": return CalibrationToolType.ReferenceBurette5ML;
                    case "2": return CalibrationToolType.ReferenceBurette2ML;
                    default: return CalibrationToolType.None;
                }
            }
        }

        /// <summary>
        /// Gets the volume text of a reference burette type ("10", "5" or "2").
        /// </summary>
        public static string GetVolume(CalibrationToolType toolType)
        {
            switch (toolType)
            {
                case CalibrationToolType.ReferenceBurette10ML: return "10";
                case CalibrationToolType.ReferenceBurette5ML: return "5";
                case CalibrationToolType.ReferenceBurette2ML: return "2";
                default: return string.Empty;
            }
        }

        /// <inheritdoc/>
        protected override IEnumerable<CalibrationToolPropertyGroup> Groups
        {
            get { return new CalibrationToolPropertyGroup[] { ReferenceBuretteData }; }
        }

        /// <inheritdoc/>
        public override string SerialNumber
        {
            get { return ReferenceBuretteData.GetText("SerialNumber"); }
        }

        /// <summary>Builds the record of the reference burette.</summary>
        public BuretteDataRecord GetBuretteDataRecord()
        {
            return new BuretteDataRecord
            {
                ReferenceBuretteRecord = ReferenceBuretteData.GetReferenceBuretteRecord(),
                BuretteCertificateRecord = BuretteCertificateDataList.GetBuretteCertificateRecords()
            };
        }

        /// <inheritdoc/>
        public override GenericRecord GetDataRecord()
        {
            return GetBuretteDataRecord();
        }
    }
}
