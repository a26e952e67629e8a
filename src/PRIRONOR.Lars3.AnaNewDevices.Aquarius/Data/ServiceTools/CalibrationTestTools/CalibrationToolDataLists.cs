using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools
{
    /// <summary>
    /// The stored tools of one kind, kept in one PDK file under the configuration folder, and the
    /// tool selected for the next calibration.
    /// </summary>
    /// <typeparam name="T">The kind of tool.</typeparam>
    public abstract class CalibrationToolDataList<T> : ObservableObject where T : CalibrationToolData
    {
        private T _selectedItem;

        /// <summary>
        /// Gets the stored tools.
        /// </summary>
        public ObservableCollection<T> List { get; } = new ObservableCollection<T>();

        /// <summary>
        /// Gets or sets the selected tool; null when none is selected.
        /// </summary>
        public T SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (!ReferenceEquals(value, _selectedItem))
                {
                    _selectedItem = value;
                    RaisePropertyChanged(nameof(SelectedItem));
                }
            }
        }

        /// <summary>
        /// Gets the name of the file the tools are stored in.
        /// </summary>
        protected abstract string FileName { get; }

        /// <summary>
        /// Gets the full path of the file the tools are stored in.
        /// </summary>
        public string FullPath
        {
            get { return Path.Combine(CommonBaseConstants.ConfigDataPath, FileName); }
        }

        /// <summary>
        /// Creates a tool from a stored record; null when the record is of another kind.
        /// </summary>
        protected abstract T CreateFromRecord(GenericRecord record);

        /// <summary>
        /// Reads the stored tools; the selection is cleared.
        /// </summary>
        public void Load()
        {
            List.Clear();
            SelectedItem = null;
            if (!File.Exists(FullPath))
            {
                return;
            }
            foreach (var record in PdkDbUtility.LoadPdkDb(FullPath).resources.OfType<GenericRecord>())
            {
                var item = CreateFromRecord(record);
                if (item != null)
                {
                    List.Add(item);
                }
            }
        }

        /// <summary>
        /// Stores all tools of the list.
        /// </summary>
        public void Save()
        {
            PdkDbUtility.SavePdkDb(new pdkdb { resources = List.Select(item => (object)item.GetDataRecord()).ToArray() }, FullPath);
            foreach (var item in List)
            {
                item.MarkSaved();
            }
        }

        /// <summary>
        /// Gets whether another stored tool has the serial number of the given one.
        /// </summary>
        public bool HasOtherWithSerialNumber(T item)
        {
            return item != null && List.Any(other => !ReferenceEquals(other, item) && other.SerialNumber == item.SerialNumber);
        }
    }

    /// <summary>
    /// The stored digital multimeters.
    /// </summary>
    public class MultiMeterDataList : CalibrationToolDataList<MultiMeterData>
    {
        /// <summary>Gets whether a multimeter is selected.</summary>
        public bool IsMultiMeterSelected
        {
            get { return SelectedItem != null; }
        }

        /// <summary>Gets the selected multimeter; null when none is selected.</summary>
        public MultiMeterData GetSelectedMultiMeter()
        {
            return SelectedItem;
        }

        /// <inheritdoc/>
        protected override string FileName
        {
            get { return AquariusConstants.CalibrationToolMultiMeterInputFileName; }
        }

        /// <inheritdoc/>
        protected override MultiMeterData CreateFromRecord(GenericRecord record)
        {
            return record is MultiMeterDataRecord data ? new MultiMeterData(data) : null;
        }
    }

    /// <summary>
    /// The stored micrometers.
    /// </summary>
    public class MicrometerDataList : CalibrationToolDataList<MicrometerData>
    {
        /// <summary>Gets whether a micrometer is selected.</summary>
        public bool IsMicrometerSelected
        {
            get { return SelectedItem != null; }
        }

        /// <summary>Gets the selected micrometer; null when none is selected.</summary>
        public MicrometerData GetSelectedMicrometer()
        {
            return SelectedItem;
        }

        /// <inheritdoc/>
        protected override string FileName
        {
            get { return AquariusConstants.CalibrationToolMicrometerInputFileName; }
        }

        /// <inheritdoc/>
        protected override MicrometerData CreateFromRecord(GenericRecord record)
        {
            return record is MicrometerDataRecord data ? new MicrometerData(data) : null;
        }
    }

    /// <summary>
    /// The stored micrometer adaptors.
    /// </summary>
    public class MicrometerAdaptorDataList : CalibrationToolDataList<MicrometerAdaptorData>
    {
        /// <summary>Gets whether an adaptor is selected.</summary>
        public bool IsMicrometerAdaptorSelected
        {
            get { return SelectedItem != null; }
        }

        /// <summary>Gets the selected adaptor; null when none is selected.</summary>
        public MicrometerAdaptorData GetSelectedMicrometerAdaptor()
        {
            return SelectedItem;
        }

        /// <inheritdoc/>
        protected override string FileName
        {
            get { return AquariusConstants.CalibrationToolMicrometerAdaptorInputFileName; }
        }

        /// <inheritdoc/>
        protected override MicrometerAdaptorData CreateFromRecord(GenericRecord record)
        {
            return record is MicrometerAdaptorDataRecord data ? new MicrometerAdaptorData(data) : null;
        }
    }

    /// <summary>
    /// The stored resistor adapter boxes.
    /// </summary>
    public class ResistorBoxDataList : CalibrationToolDataList<ResistorBoxData>
    {
        /// <summary>Gets whether a resistor box is selected.</summary>
        public bool IsResistorBoxSelected
        {
            get { return SelectedItem != null; }
        }

        /// <summary>Gets the selected resistor box; null when none is selected.</summary>
        public ResistorBoxData GetSelectedResistorBox()
        {
            return SelectedItem;
        }

        /// <inheritdoc/>
        protected override string FileName
        {
            get { return AquariusConstants.CalibrationToolResistorBoxInputFileName; }
        }

        /// <inheritdoc/>
        protected override ResistorBoxData CreateFromRecord(GenericRecord record)
        {
            return record is ResistorBoxDataRecord data ? new ResistorBoxData(data) : null;
        }
    }

    /// <summary>
    /// The stored reference burettes. One reference burette is selected per volume (10, 5 and 2 mL).
    /// </summary>
    public class BuretteDataList : CalibrationToolDataList<BuretteData>
    {
        private readonly Dictionary<CalibrationToolType, BuretteData> _selected = new Dictionary<CalibrationToolType, BuretteData>();

        /// <summary>
        /// Gets the stored reference burettes of a volume.
        /// </summary>
        public IEnumerable<BuretteData> GetBurettes(CalibrationToolType toolType)
        {
            return List.Where(item => item.ToolType == toolType);
        }

        /// <summary>
        /// Selects the reference burette for its volume.
        /// </summary>
        public void SelectBurette(BuretteData burette)
        {
            if (burette != null)
            {
                _selected[burette.ToolType] = burette;
                SelectedItem = burette;
                RaisePropertyChanged(nameof(IsBuretteSelected));
            }
        }

        /// <summary>Gets whether a reference burette of the volume is selected.</summary>
        public bool IsBuretteSelected(CalibrationToolType toolType)
        {
            return GetSelectedBurette(toolType) != null;
        }

        /// <summary>Gets the selected reference burette of the volume; null when none is selected.</summary>
        public BuretteData GetSelectedBurette(CalibrationToolType toolType)
        {
            BuretteData burette;
            return _selected.TryGetValue(toolType, out burette) && List.Contains(burette) ? burette : null;
        }

        /// <inheritdoc/>
        protected override string FileName
        {
            get { return AquariusConstants.CalibrationToolBuretteInputFileName; }
        }

        /// <inheritdoc/>
        protected override BuretteData CreateFromRecord(GenericRecord record)
        {
            return record is BuretteDataRecord data ? new BuretteData(data) : null;
        }
    }
}
