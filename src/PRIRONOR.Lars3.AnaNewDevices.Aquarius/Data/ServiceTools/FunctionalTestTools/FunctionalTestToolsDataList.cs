using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.FunctionalTestTools
{
    /// <summary>
    /// The serial numbers of the service tools the functional tests use (piston force tool,
    /// micrometer and its adapter, home position tool, resistor adapter box, multimeter). They are
    /// stored in one FunctionalTestToolDataInputRecord in the export folder, where the test
    /// settings read them.
    /// </summary>
    public class FunctionalTestToolsDataList : ObservableObject, IFunctionalTestToolsDataList
    {
        private static readonly string[][] Tools =
        {
            new[] { "Aquarius:PistonForceTool", "PistonForceTool" },
            new[] { "Aquarius:Micrometer", "Micrometer" },
            new[] { "Aquarius:MicrometerName", "MicrometerName" },
            new[] { "Aquarius:MicrometerAdapter", "MicrometerAdapter" },
            new[] { "Aquarius:HomePositionAdjustmentTool", "HomePositionAdjustmentTool" },
            new[] { "Aquarius:ResistorAdapterBox", "ResistorAdapterBox" },
            new[] { "Aquarius:DigitalMultimeter", "DigitalMultimeter" },
            new[] { "Aquarius:DigitalMultimeterName", "DigitalMultimeterName" }
        };

        private List<IMultipleValidatableProperty> _propertiesList = new List<IMultipleValidatableProperty>();

        /// <summary>
        /// Gets the full path of the file the serial numbers are stored in.
        /// </summary>
        public static string FullPath
        {
            get { return Path.Combine(CommonBaseConstants.CertificateExportStoragePath, AquariusConstants.FunctionalTestsServiceToolsFileName); }
        }

        /// <summary>
        /// Gets one entry per service tool, each holding its serial number.
        /// </summary>
        public IReadOnlyList<IMultipleValidatableProperty> PropertiesList
        {
            get { return _propertiesList; }
        }

        /// <summary>
        /// Gets whether a serial number is not valid.
        /// </summary>
        public bool HasErrors
        {
            get { return _propertiesList.Any(p => p.HasErrors); }
        }

        /// <summary>
        /// Gets whether a serial number was changed and not saved.
        /// </summary>
        public bool HasUnsavedData
        {
            get { return _propertiesList.Any(p => p.HasUnsavedData); }
        }

        /// <summary>
        /// Builds the entries from the stored serial numbers; empty when none are stored.
        /// </summary>
        public void InitializeData()
        {
            var stored = ReadStoredRecord();
            var list = new List<IMultipleValidatableProperty>();
            foreach (var tool in Tools)
            {
                var value = typeof(FunctionalTestToolDataInputRecord).GetProperty(tool[1]).GetValue(stored) as string ?? string.Empty;
                var property = new CalibrationToolSingleStringProperty(new CalibrationToolStringProperty(tool[0], tool[1], false, value, 20));
                var entry = new MultipleValidatableProperty(property.PropertyName, new IValidatableDataProperty[] { property });
                entry.PropertyChanged += Entry_PropertyChanged;
                list.Add(entry);
            }
            _propertiesList = list;
            RaisePropertyChanged(nameof(PropertiesList));
        }

        /// <summary>
        /// Gets the serial numbers as entered; before InitializeData, the stored ones.
        /// </summary>
        public FunctionalTestToolDataInputRecord GetFunctionalTestToolDataInputRecord()
        {
            if (_propertiesList.Count == 0)
            {
                return ReadStoredRecord();
            }
            var record = new FunctionalTestToolDataInputRecord();
            foreach (var property in _propertiesList.SelectMany(p => p.Properties).OfType<CalibrationToolSingleStringProperty>())
            {
                typeof(FunctionalTestToolDataInputRecord).GetProperty(((CalibrationToolBaseStringProperty)property.Property).XmlAttributeName)
                    ?.SetValue(record, property.NewValue ?? string.Empty);
            }
            return record;
        }

        /// <summary>
        /// Stores the serial numbers as entered.
        /// </summary>
        public void Save()
        {
            PdkDbUtility.SavePdkDb(new pdkdb { resources = new object[] { GetFunctionalTestToolDataInputRecord() } }, FullPath);
            InitializeData();
        }

        /// <summary>
        /// Removes the stored serial numbers.
        /// </summary>
        public void Delete()
        {
            if (File.Exists(FullPath))
            {
                File.Delete(FullPath);
            }
            InitializeData();
        }

        private static FunctionalTestToolDataInputRecord ReadStoredRecord()
        {
            var empty = new FunctionalTestToolDataInputRecord
            {
                PistonForceTool = string.Empty,
                Micrometer = string.Empty,
                MicrometerAdapter = string.Empty,
                HomePositionAdjustmentTool = string.Empty,
                ResistorAdapterBox = string.Empty,
                DigitalMultimeter = string.Empty,
                MicrometerName = string.Empty,
                DigitalMultimeterName = string.Empty
            };
            if (!File.Exists(FullPath))
            {
                return empty;
            }
            return PdkDbUtility.LoadPdkDb(FullPath).resources.OfType<FunctionalTestToolDataInputRecord>().FirstOrDefault() ?? empty;
        }

        private void Entry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(PropertiesList));
        }
    }
}
