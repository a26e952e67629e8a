using System.ComponentModel;
using System.Linq;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools
{
    /// <summary>
    /// The calibration tools stored on this PC (reference burettes, multimeters, micrometers,
    /// micrometer adaptors and resistor boxes), each kind in its own file under the configuration
    /// folder. A calibration selects its tools here; the tool management creates, edits and
    /// deletes them.
    /// </summary>
    public class CalibrationToolsDataList : ObservableObject, ICalibrationToolsDataList
    {
        private CalibrationToolType _selectedToolType = CalibrationToolType.None;

        /// <inheritdoc/>
        public BuretteDataList BuretteDataList { get; } = new BuretteDataList();

        /// <inheritdoc/>
        public MultiMeterDataList MultiMeterDataList { get; } = new MultiMeterDataList();

        /// <inheritdoc/>
        public MicrometerDataList MicrometerDataList { get; } = new MicrometerDataList();

        /// <inheritdoc/>
        public MicrometerAdaptorDataList MicrometerAdaptorDataList { get; } = new MicrometerAdaptorDataList();

        /// <inheritdoc/>
        public ResistorBoxDataList ResistorBoxDataList { get; } = new ResistorBoxDataList();

        /// <summary>
        /// Gets or sets the kind of tool the tool management works on.
        /// </summary>
        public CalibrationToolType SelectedToolType
        {
            get { return _selectedToolType; }
            set
            {
                if (value != _selectedToolType)
                {
                    _selectedToolType = value;
                    RaisePropertyChanged(nameof(SelectedToolType));
                }
            }
        }

        /// <summary>
        /// Gets whether another stored tool of the selected kind has the serial number of the
        /// selected tool.
        /// </summary>
        public bool SelectedItemHasSameExistingSerialNumber
        {
            get
            {
                switch (SelectedToolType)
                {
                    case CalibrationToolType.ReferenceBurette10ML:
                    case CalibrationToolType.ReferenceBurette5ML:
                    case CalibrationToolType.ReferenceBurette2ML:
                        return BuretteDataList.HasOtherWithSerialNumber(BuretteDataList.SelectedItem);
                    case CalibrationToolType.MultiMeter:
                        return MultiMeterDataList.HasOtherWithSerialNumber(MultiMeterDataList.SelectedItem);
                    case CalibrationToolType.Micrometer:
                        return MicrometerDataList.HasOtherWithSerialNumber(MicrometerDataList.SelectedItem);
                    case CalibrationToolType.MicrometerAdaptor:
                        return MicrometerAdaptorDataList.HasOtherWithSerialNumber(MicrometerAdaptorDataList.SelectedItem);
                    case CalibrationToolType.ResistorBox:
                        return ResistorBoxDataList.HasOtherWithSerialNumber(ResistorBoxDataList.SelectedItem);
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Gets whether the selected tool of the selected kind has a value that is not valid.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                var item = GetSelectedItem();
                return item != null && item.HasErrors;
            }
        }

        /// <summary>
        /// Gets whether a stored tool was changed and not saved.
        /// </summary>
        public bool HasUnsavedData
        {
            get
            {
                return BuretteDataList.List.Any(x => x.HasUnsavedData) || MultiMeterDataList.List.Any(x => x.HasUnsavedData)
                    || MicrometerDataList.List.Any(x => x.HasUnsavedData) || MicrometerAdaptorDataList.List.Any(x => x.HasUnsavedData)
                    || ResistorBoxDataList.List.Any(x => x.HasUnsavedData);
            }
        }

        /// <summary>
        /// Reads the stored tools of every kind.
        /// </summary>
        public void InitializeData()
        {
            BuretteDataList.Load();
            MultiMeterDataList.Load();
            MicrometerDataList.Load();
            MicrometerAdaptorDataList.Load();
            ResistorBoxDataList.Load();
            Watch(BuretteDataList);
            Watch(MultiMeterDataList);
            Watch(MicrometerDataList);
            Watch(MicrometerAdaptorDataList);
            Watch(ResistorBoxDataList);
            RaisePropertyChanged(nameof(InitializeData));
        }

        /// <summary>
        /// Gets whether at least one tool of the kind is stored.
        /// </summary>
        public bool HasCalibrationToolType(CalibrationToolType toolType)
        {
            switch (toolType)
            {
                case CalibrationToolType.ReferenceBurette10ML:
                case CalibrationToolType.ReferenceBurette5ML:
                case CalibrationToolType.ReferenceBurette2ML:
                    return BuretteDataList.GetBurettes(toolType).Any();
                case CalibrationToolType.MultiMeter:
                    return MultiMeterDataList.List.Any();
                case CalibrationToolType.Micrometer:
                    return MicrometerDataList.List.Any();
                case CalibrationToolType.MicrometerAdaptor:
                    return MicrometerAdaptorDataList.List.Any();
                case CalibrationToolType.ResistorBox:
                    return ResistorBoxDataList.List.Any();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Starts work on a tool of a kind: CreateNew adds an empty tool and selects it, Edit keeps
        /// the selected tool, Delete removes the selected tool; None only selects the kind.
        /// </summary>
        public void UpdateSelectedItem(CalibrationToolManagmentDataFunction function, CalibrationToolType toolType)
        {
            SelectedToolType = toolType;
            if (function == CalibrationToolManagmentDataFunction.CreateNew)
            {
                switch (toolType)
                {
                    case CalibrationToolType.ReferenceBurette10ML:
                    case CalibrationToolType.ReferenceBurette5ML:
                    case CalibrationToolType.ReferenceBurette2ML:
                        var burette = new BuretteData(toolType);
                        BuretteDataList.List.Add(burette);
                        BuretteDataList.SelectBurette(burette);
                        break;
                    case CalibrationToolType.MultiMeter:
                        Add(MultiMeterDataList, new MultiMeterData());
                        break;
                    case CalibrationToolType.Micrometer:
                        Add(MicrometerDataList, new MicrometerData());
                        break;
                    case CalibrationToolType.MicrometerAdaptor:
                        Add(MicrometerAdaptorDataList, new MicrometerAdaptorData());
                        break;
                    case CalibrationToolType.ResistorBox:
                        Add(ResistorBoxDataList, new ResistorBoxData());
                        break;
                }
            }
            else if (function == CalibrationToolManagmentDataFunction.Delete)
            {
                Delete();
            }
            RaisePropertyChanged(nameof(SelectedToolType));
        }

        /// <summary>
        /// Stores the tools of the selected kind.
        /// </summary>
        public void Save()
        {
            switch (SelectedToolType)
            {
                case CalibrationToolType.ReferenceBurette10ML:
                case CalibrationToolType.ReferenceBurette5ML:
                case CalibrationToolType.ReferenceBurette2ML:
                    BuretteDataList.Save();
                    break;
                case CalibrationToolType.MultiMeter:
                    MultiMeterDataList.Save();
                    break;
                case CalibrationToolType.Micrometer:
                    MicrometerDataList.Save();
                    break;
                case CalibrationToolType.MicrometerAdaptor:
                    MicrometerAdaptorDataList.Save();
                    break;
                case CalibrationToolType.ResistorBox:
                    ResistorBoxDataList.Save();
                    break;
            }
            RaisePropertyChanged(nameof(HasUnsavedData));
        }

        /// <summary>
        /// Removes the selected tool of the selected kind and stores the rest.
        /// </summary>
        public void Delete()
        {
            switch (SelectedToolType)
            {
                case CalibrationToolType.ReferenceBurette10ML:
                case CalibrationToolType.ReferenceBurette5ML:
                case CalibrationToolType.ReferenceBurette2ML:
                    Remove(BuretteDataList);
                    break;
                case CalibrationToolType.MultiMeter:
                    Remove(MultiMeterDataList);
                    break;
                case CalibrationToolType.Micrometer:
                    Remove(MicrometerDataList);
                    break;
                case CalibrationToolType.MicrometerAdaptor:
                    Remove(MicrometerAdaptorDataList);
                    break;
                case CalibrationToolType.ResistorBox:
                    Remove(ResistorBoxDataList);
                    break;
            }
        }

        private CalibrationToolData GetSelectedItem()
        {
            switch (SelectedToolType)
            {
                case CalibrationToolType.ReferenceBurette10ML:
                case CalibrationToolType.ReferenceBurette5ML:
                case CalibrationToolType.ReferenceBurette2ML:
                    return BuretteDataList.SelectedItem;
                case CalibrationToolType.MultiMeter:
                    return MultiMeterDataList.SelectedItem;
                case CalibrationToolType.Micrometer:
                    return MicrometerDataList.SelectedItem;
                case CalibrationToolType.MicrometerAdaptor:
                    return MicrometerAdaptorDataList.SelectedItem;
                case CalibrationToolType.ResistorBox:
                    return ResistorBoxDataList.SelectedItem;
                default:
                    return null;
            }
        }

        private static void Add<T>(CalibrationToolDataList<T> list, T item) where T : CalibrationToolData
        {
            list.List.Add(item);
            list.SelectedItem = item;
        }

        private static void Remove<T>(CalibrationToolDataList<T> list) where T : CalibrationToolData
        {
            if (list.SelectedItem != null)
            {
                list.List.Remove(list.SelectedItem);
                list.SelectedItem = null;
                list.Save();
            }
        }

        private void Watch(INotifyPropertyChanged list)
        {
            list.PropertyChanged -= List_PropertyChanged;
            list.PropertyChanged += List_PropertyChanged;
        }

        private void List_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }
    }
}
