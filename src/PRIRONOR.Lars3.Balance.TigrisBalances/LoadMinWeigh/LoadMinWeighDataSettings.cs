using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh
{
    /// <summary>
    /// What the load min-weigh activity shows and edits: the method slots read from the balance,
    /// the selected one, the choices for the weighing settings and the next min-weigh test date.
    /// </summary>
    /// <typeparam name="TMinWeighData">The method slot type of the family.</typeparam>
    public class LoadMinWeighDataSettings<TMinWeighData> : ObservableObject where TMinWeighData : class, new()
    {
        private TMinWeighData _selectedMinWeighData = new TMinWeighData();
        private ObservableCollection<TMinWeighData> _minWeighDataList;
        private DateTime _nextMinWeighTestDate;
        private string _currentNextMinWeighTestDate;
        private WeighingSetting _weighingSettings;
        private IList<WeighingMode> _weighingModeList;
        private IList<EnvironmentMode> _environmentModeList;
        private IList<ValueRelease> _valueReleaseList;

        public IList<Readability> ReadabilityList { get; set; }

        /// <summary>
        /// The slot being edited; an empty slot (Id 0) until one is chosen.
        /// </summary>
        public TMinWeighData SelectedMinWeighData
        {
            get => _selectedMinWeighData;
            set { _selectedMinWeighData = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// The slots read from the balance; null until they are read.
        /// </summary>
        public ObservableCollection<TMinWeighData> MinWeighDataList
        {
            get => _minWeighDataList;
            set { _minWeighDataList = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// The next min-weigh test date to write.
        /// </summary>
        public DateTime NextMinWeighTestDate
        {
            get => _nextMinWeighTestDate;
            set { _nextMinWeighTestDate = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// The next min-weigh test date the balance holds now, as text.
        /// </summary>
        public string CurrentNextMinWeighTestDate
        {
            get => _currentNextMinWeighTestDate;
            set { _currentNextMinWeighTestDate = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// The weighing settings the balance uses now.
        /// </summary>
        public WeighingSetting WeighingSettings
        {
            get => _weighingSettings;
            set { _weighingSettings = value; RaisePropertyChanged(); }
        }

        public IList<WeighingMode> WeighingModeList
        {
            get => _weighingModeList;
            set { _weighingModeList = value; RaisePropertyChanged(); }
        }

        public IList<EnvironmentMode> EnvironmentModeList
        {
            get => _environmentModeList;
            set { _environmentModeList = value; RaisePropertyChanged(); }
        }

        public IList<ValueRelease> ValueReleaseList
        {
            get => _valueReleaseList;
            set { _valueReleaseList = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Makes the given slot the selected one.
        /// </summary>
        public void UpdateSelectedMinWeighData(TMinWeighData minWeighData)
        {
            SelectedMinWeighData = minWeighData;
        }
    }

    /// <summary>
    /// Load min-weigh settings over <see cref="MinWeighData"/> slots.
    /// </summary>
    public class LoadMinWeighDataSettings : LoadMinWeighDataSettings<MinWeighData>
    {
    }
}
