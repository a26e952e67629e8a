using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools
{
    /// <summary>
    /// Identity and certificate of a digital multimeter (MultiMeterRecord).
    /// </summary>
    public class DigitalMultiMeterData : CalibrationToolPropertyGroup
    {
        /// <summary>
        /// Initializes a new instance with empty values.
        /// </summary>
        public DigitalMultiMeterData()
        {
            AddText("Aquarius:SerialNumber", "SerialNumber", 20);
            AddText("Aquarius:Model", "Model");
            AddText("Aquarius:Supplier", "Supplier");
            AddText("Aquarius:CertificateNumber", "CertificateNumber");
            AddDate("Aquarius:CertificateIssueDate", "LastCertificationDate");
            MarkSaved();
        }

        /// <summary>
        /// Builds the record of the multimeter.
        /// </summary>
        public MultiMeterRecord GetMultiMeterRecord()
        {
            return GetRecord<MultiMeterRecord>();
        }
    }

    /// <summary>
    /// The certified DC voltage accuracy of a digital multimeter (DcVoltageAccuracyRecord).
    /// </summary>
    public class DCVoltageAccuracyData : CalibrationToolPropertyGroup
    {
        /// <summary>
        /// Initializes a new instance with an empty value.
        /// </summary>
        public DCVoltageAccuracyData()
        {
            AddText("Aquarius:DcVoltageAccuracy", "Accuracy", 20);
            MarkSaved();
        }

        /// <summary>
        /// Builds the record of the accuracy.
        /// </summary>
        public DcVoltageAccuracyRecord GetDcVoltageAccuracyRecord()
        {
            return GetRecord<DcVoltageAccuracyRecord>();
        }
    }

    /// <summary>
    /// Identity and certificate of a micrometer (MicrometerRecord).
    /// </summary>
    public class MicrometerMainData : CalibrationToolPropertyGroup
    {
        /// <summary>
        /// Initializes a new instance with empty values.
        /// </summary>
        public MicrometerMainData()
        {
            AddText("Aquarius:SerialNumber", "SerialNumber", 20);
            AddText("Aquarius:Model", "Model");
            AddText("Aquarius:Supplier", "Supplier");
            AddText("Aquarius:CertificateNumber", "CertificateNumber");
            AddDate("Aquarius:CertificateIssueDate", "LastCertificationDate");
            MarkSaved();
        }

        /// <summary>
        /// Builds the record of the micrometer.
        /// </summary>
        public MicrometerRecord GetMicrometerRecord()
        {
            return GetRecord<MicrometerRecord>();
        }
    }

    /// <summary>
    /// The certified reference data of a micrometer: span of error, repeatability and resolution in µm.
    /// </summary>
    public class MicrometerReferenceData : CalibrationToolPropertyGroup
    {
        /// <summary>
        /// Initializes a new instance with empty values.
        /// </summary>
        public MicrometerReferenceData()
        {
            AddText("Aquarius:SpanOfErrorUM", "SpanOfError", 20);
            AddText("Aquarius:RepeatabilityUM", "Repeatability", 20);
            AddText("Aquarius:ResolutionUM", "Resolution", 20);
            MarkSaved();
        }

        /// <summary>
        /// Builds the record of the reference data.
        /// </summary>
        public MicrometerReferenceRecord GetMicrometerReferenceRecord()
        {
            return GetRecord<MicrometerReferenceRecord>();
        }
    }

    /// <summary>
    /// Identity of a micrometer adaptor (MicrometerAdaptorRecord).
    /// </summary>
    public class MicrometerAdaptorMainData : CalibrationToolPropertyGroup
    {
        /// <summary>
        /// Initializes a new instance with empty values.
        /// </summary>
        public MicrometerAdaptorMainData()
        {
            AddText("Aquarius:SerialNumber", "SerialNumber", 20);
            AddText("Aquarius:Supplier", "Supplier");
            MarkSaved();
        }

        /// <summary>
        /// Builds the record of the adaptor.
        /// </summary>
        public MicrometerAdaptorRecord GetMicrometerAdaptorRecord()
        {
            return GetRecord<MicrometerAdaptorRecord>();
        }
    }

    /// <summary>
    /// Identity, certificate and certified values of a resistor adapter box (ResistorBoxRecord).
    /// </summary>
    public class ResistorBoxMainData : CalibrationToolPropertyGroup
    {
        /// <summary>
        /// Initializes a new instance with empty values.
        /// </summary>
        public ResistorBoxMainData()
        {
            AddText("Aquarius:SerialNumber", "SerialNumber", 20);
            AddText("Aquarius:Supplier", "Supplier");
            AddText("Aquarius:CertificateNumber", "CertificateNumber");
            AddDate("Aquarius:CertificateIssueDate", "LastCertificationDate");
            AddText("Aquarius:ResistorBox", "CertifiedValue", 20);
            AddText("Aquarius:TemperatureCoefficientPPMC", "TemperatureCoefficient", 20);
            AddText("Aquarius:UncertaintyResistorMOhm", "UncertaintyResistor", 20);
            MarkSaved();
        }

        /// <summary>
        /// Builds the record of the resistor box.
        /// </summary>
        public ResistorBoxRecord GetResistorBoxRecord()
        {
            return GetRecord<ResistorBoxRecord>();
        }
    }

    /// <summary>
    /// Identity and certificate of a reference burette (ReferenceBuretteRecord).
    /// </summary>
    public class ReferenceBuretteData : CalibrationToolPropertyGroup
    {
        /// <summary>
        /// Initializes a new instance with empty values.
        /// </summary>
        public ReferenceBuretteData()
        {
            AddText("Aquarius:SerialNumber", "SerialNumber", 20);
            AddText("Aquarius:SerialNumberOfGlassCylinder", "SerialNumberOfGlassCylinder", 20);
            AddText("Aquarius:CertificateNumber", "CertificateNumber");
            AddText("Aquarius:BuretteType", "BuretteType");
            AddText("Aquarius:VolumeMl", "Volume", 10);
            AddDate("Aquarius:CertificateIssueDate", "LastCertificationDate");
            MarkSaved();
        }

        /// <summary>
        /// Builds the record of the reference burette.
        /// </summary>
        public ReferenceBuretteRecord GetReferenceBuretteRecord()
        {
            return GetRecord<ReferenceBuretteRecord>();
        }
    }

    /// <summary>
    /// The certified volumes of a reference burette at 10, 50 and 100 % of its volume.
    /// </summary>
    public class BuretteCertificateDataList : ObservableObject
    {
        private readonly List<BuretteCertificateRecord> _records;

        /// <summary>
        /// Initializes a new instance with one empty entry per partial volume.
        /// </summary>
        public BuretteCertificateDataList()
        {
            _records = new List<BuretteCertificateRecord>
            {
                new BuretteCertificateRecord { PartialVolume = "10" },
                new BuretteCertificateRecord { PartialVolume = "50" },
                new BuretteCertificateRecord { PartialVolume = "100" }
            };
        }

        /// <summary>
        /// Gets the entry of a partial volume.
        /// </summary>
        public BuretteCertificateRecord this[PartialVolume partialVolume]
        {
            get { return _records[(int)partialVolume]; }
        }

        /// <summary>
        /// Gets the certificate entries, 10 % first.
        /// </summary>
        public BuretteCertificateRecord[] GetBuretteCertificateRecords()
        {
            return _records.ToArray();
        }

        /// <summary>
        /// Takes stored entries; entries beyond the three partial volumes are ignored.
        /// </summary>
        public void Load(IEnumerable<BuretteCertificateRecord> records)
        {
            var i = 0;
            foreach (var record in (records ?? Enumerable.Empty<BuretteCertificateRecord>()).Take(_records.Count))
            {
                if (record != null)
                {
                    _records[i] = record;
                }
                i++;
            }
            RaisePropertyChanged(nameof(GetBuretteCertificateRecords));
        }
    }
}
