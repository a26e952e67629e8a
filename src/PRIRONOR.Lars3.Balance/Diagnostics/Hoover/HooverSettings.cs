using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace PRIRONOR.Lars3.Balance.Diagnostics.Hoover
{
    /// <summary>
    /// The settings of one Hoover run. Changes of the settings the user chooses count as
    /// modifications; the values read from the balance do not.
    /// </summary>
    public class HooverSettings : ObservableObject, IHooverSettings
    {
        private HooverMode _hooverModeValue = HooverMode.UserDefined;
        private HooverStartWeight _hooverStartWeightValue = HooverStartWeight.FirstInternalWeight;
        private DoorMode _doorModeValue = DoorMode.OpenClose;
        private DialWeights _dialWeightsValue = DialWeights.DialWeights;
        private int _draftShieldOpenDuration = 0;
        private int _waitTime = 0;
        private int _startDelayInMinutes = 0;
        private int _durationInMinutes = 10;
        private int _repetitions = 1;
        private int _weightOffPanTime = 60;
        private int _weightOnPanTime = 60;
        private int _infoSignalVolume = 50;
        private string _balanceName = string.Empty;
        private string _serialNumber = string.Empty;
        private string _tdnr = string.Empty;
        private string _room = string.Empty;
        private string _floor = string.Empty;
        private string _building = string.Empty;
        private string _city = string.Empty;
        private string _country = string.Empty;
        private string _remark = string.Empty;
        private string _comment = string.Empty;
        private int _channels = 7;
        private int _frequency = 0;
        private int _rampLength = 0;
        private int _rampsToSum = 0;
        private int _scaleFactor = 0;
        private double _samplesPerSecond = 0;
        private string _dataFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "Hoover");
        private bool _hasModifications;

        public HooverSettings()
        {
            HooverModeList = new ObservableCollection<HooverMode>((HooverMode[])Enum.GetValues(typeof(HooverMode)));
        }

        public ObservableCollection<HooverMode> HooverModeList { get; }

        public HooverMode HooverModeValue
        {
            get { return _hooverModeValue; }
            set { Set(ref _hooverModeValue, value, true); }
        }

        public HooverStartWeight HooverStartWeightValue
        {
            get { return _hooverStartWeightValue; }
            set { Set(ref _hooverStartWeightValue, value, true); }
        }

        public DoorMode DoorModeValue
        {
            get { return _doorModeValue; }
            set { Set(ref _doorModeValue, value, true); }
        }

        public DialWeights DialWeightsValue
        {
            get { return _dialWeightsValue; }
            set { Set(ref _dialWeightsValue, value, true); }
        }

        public int DraftShieldOpenDuration
        {
            get { return _draftShieldOpenDuration; }
            set { Set(ref _draftShieldOpenDuration, value, true); }
        }

        public int WaitTime
        {
            get { return _waitTime; }
            set { Set(ref _waitTime, value, true); }
        }

        public int StartDelayInMinutes
        {
            get { return _startDelayInMinutes; }
            set { Set(ref _startDelayInMinutes, value, true); }
        }

        public int DurationInMinutes
        {
            get { return _durationInMinutes; }
            set { Set(ref _durationInMinutes, value, true); }
        }

        public int Repetitions
        {
            get { return _repetitions; }
            set { Set(ref _repetitions, value, true); }
        }

        public int WeightOffPanTime
        {
            get { return _weightOffPanTime; }
            set { Set(ref _weightOffPanTime, value, true); }
        }

        public int WeightOnPanTime
        {
            get { return _weightOnPanTime; }
            set { Set(ref _weightOnPanTime, value, true); }
        }

        public int InfoSignalVolume
        {
            get { return _infoSignalVolume; }
            set { Set(ref _infoSignalVolume, value, true); }
        }

        public string BalanceName
        {
            get { return _balanceName; }
            set { Set(ref _balanceName, value, false); }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set { Set(ref _serialNumber, value, false); }
        }

        public string Tdnr
        {
            get { return _tdnr; }
            set { Set(ref _tdnr, value, false); }
        }

        public string Room
        {
            get { return _room; }
            set { Set(ref _room, value, true); }
        }

        public string Floor
        {
            get { return _floor; }
            set { Set(ref _floor, value, true); }
        }

        public string Building
        {
            get { return _building; }
            set { Set(ref _building, value, true); }
        }

        public string City
        {
            get { return _city; }
            set { Set(ref _city, value, true); }
        }

        public string Country
        {
            get { return _country; }
            set { Set(ref _country, value, true); }
        }

        public string Remark
        {
            get { return _remark; }
            set { Set(ref _remark, value, true); }
        }

        public string Comment
        {
            get { return _comment; }
            set { Set(ref _comment, value, true); }
        }

        public int Channels
        {
            get { return _channels; }
            set { Set(ref _channels, value, false); }
        }

        public int Frequency
        {
            get { return _frequency; }
            set { Set(ref _frequency, value, false); }
        }

        public int RampLength
        {
            get { return _rampLength; }
            set { Set(ref _rampLength, value, false); }
        }

        public int RampsToSum
        {
            get { return _rampsToSum; }
            set { Set(ref _rampsToSum, value, false); }
        }

        public int ScaleFactor
        {
            get { return _scaleFactor; }
            set { Set(ref _scaleFactor, value, false); }
        }

        public double SamplesPerSecond
        {
            get { return _samplesPerSecond; }
            set { Set(ref _samplesPerSecond, value, false); }
        }

        public string DataFolder
        {
            get { return _dataFolder; }
            set { Set(ref _dataFolder, value, false); }
        }

        public bool HasModifications
        {
            get { return _hasModifications; }
        }

        private void Set<T>(ref T field, T value, bool byUser, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            RaisePropertyChanged(propertyName);
            if (byUser && !_hasModifications)
            {
                _hasModifications = true;
                RaisePropertyChanged(nameof(HasModifications));
            }
        }
    }
}
