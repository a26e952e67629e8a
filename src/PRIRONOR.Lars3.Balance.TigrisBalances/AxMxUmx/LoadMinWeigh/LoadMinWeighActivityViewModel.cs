using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using Prism.Commands;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Logging;
using Readability = PRIRONOR.Lars3.Balance.Weighing.Readability;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.LoadMinWeigh
{
    /// <summary>
    /// View model of <see cref="LoadMinWeighActivity"/>: the method slots read from the balance, the
    /// weighing settings and the ranges of the selected method; which part shows follows the state of
    /// the activity (select a method, enter the weighing settings, enter the min-weigh values). The view
    /// picks a slot and marks one for deletion; Proceed takes the activity to its next step.
    /// </summary>
    public class LoadMinWeighActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly LoadMinWeighActivity _activity;
        private MinWeighData _observedMinWeighData;
        private int? _minWeighIdToDelete;
        private Readability _selectedReadability;

        public LoadMinWeighActivityViewModel(LoadMinWeighActivity activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            _activity = activity;
            MethodNameCercaTrova = new MethodNameValue(this);
            WeighingSettings = new MethodWeighingSettings(this);
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            _activity.PropertyChanged += Activity_PropertyChanged;
            Settings.PropertyChanged += Settings_PropertyChanged;
            ObserveSelectedMinWeighData();
        }

        private LoadMinWeighDataSettings Settings => _activity.LoadMinWeighDataSettings;

        public string Name => _activity.Name;

        public DelegateCommand ProceedCommand { get; }

        #region Method selection

        public ObservableCollection<MinWeighData> MinWeighDataList => Settings.MinWeighDataList;

        /// <summary>
        /// The slot being edited; setting it lets the activity decide between a new and an existing method.
        /// </summary>
        public MinWeighData SelectedMinWeighData
        {
            get => Settings.SelectedMinWeighData;
            set => Settings.SelectedMinWeighData = value;
        }

        /// <summary>
        /// True while an existing method is chosen; clearing it takes the first free slot for a new method.
        /// </summary>
        public bool SelectExistingMinWeighState
        {
            get => _activity.State != LoadMinWeighState.CreateMinWeighSelected;
            set
            {
                if (value || _activity.State == LoadMinWeighState.CreateMinWeighSelected)
                {
                    return;
                }

                try
                {
                    _activity.CreateNewMinWeigh();
                }
                catch (InvalidOperationException e)
                {
                    // Every slot of the balance holds a method.
                    Logger.Error(e);
                }
            }
        }

        public Visibility SelectExistingMinWeighVisibility => IsIn(LoadMinWeighState.InInitState, LoadMinWeighState.CreateMinWeighSelected, LoadMinWeighState.ExistingMinWeighSelected);

        /// <summary>Method number of the selected slot (the delete button's parameter).</summary>
        public int Id => SelectedMinWeighData?.Id ?? 0;

        /// <summary>1 when the selected slot holds a method that can be deleted, else 0.</summary>
        public int CanDelete => SelectedMinWeighData != null && SelectedMinWeighData.ShowData ? 1 : 0;

        /// <summary>
        /// Setting the Id of a slot deletes that method on the balance.
        /// </summary>
        public int? MinWeighIdToDelete
        {
            get => _minWeighIdToDelete;
            set
            {
                _minWeighIdToDelete = value;
                RaisePropertyChanged();
                DeleteMinWeighAsync(value);
            }
        }

        #endregion

        #region Weighing settings

        public Visibility WeighingModeSettingsVisibility => IsIn(LoadMinWeighState.EnterWeighingSettings, LoadMinWeighState.LoadingWeighingSettings);

        public bool WeighingSettingsActive => _activity.State == LoadMinWeighState.EnterWeighingSettings;

        /// <summary>
        /// The weighing settings of the selected method, which the activity writes to the balance.
        /// </summary>
        public MethodWeighingSettings WeighingSettings { get; }

        public IList<WeighingMode> WeighingModeList => Settings.WeighingModeList;

        public IList<EnvironmentMode> EnvironmentModeList => Settings.EnvironmentModeList;

        public IList<ValueRelease> ValueReleaseList => Settings.ValueReleaseList;

        public IList<Readability> ReadabilityList => Settings.ReadabilityList;

        /// <summary>The unit the values are entered in; the first of the list until one is chosen.</summary>
        public Readability SelectedReadability
        {
            get => ReadabilityList != null && !ReadabilityList.Contains(_selectedReadability) ? ReadabilityList.FirstOrDefault() : _selectedReadability;
            set
            {
                _selectedReadability = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Min-weigh values of the selected method

        public Visibility MinWeighDataVisibility => IsIn(LoadMinWeighState.EnterMinWeighValues, LoadMinWeighState.LoadingMinWeighValues);

        public Visibility MinWeighTitlesVisibility => MinWeighDataVisibility;

        /// <summary>
        /// The name of the selected method, edited through its Value.
        /// </summary>
        public MethodNameValue MethodNameCercaTrova { get; }

        public bool RangeCountButtonEnabled => _activity.State == LoadMinWeighState.EnterMinWeighValues;

        public bool ShowData
        {
            get => RangeCount == 1;
            set => SetRangeCount(value, 1);
        }

        public bool ShowDataTwoRanges
        {
            get => RangeCount == 2;
            set => SetRangeCount(value, 2);
        }

        public bool ShowDataThreeRanges
        {
            get => RangeCount == 3;
            set => SetRangeCount(value, 3);
        }

        public Visibility RangeTwoVisibility => RangeCount >= 2 ? Visibility.Visible : Visibility.Collapsed;

        public Visibility RangeThreeVisibility => RangeCount >= 3 ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// A method has one weighing tolerance for all its ranges (<see cref="SharedTolerance"/>), so
        /// the fields of a tolerance per range stay hidden.
        /// </summary>
        public Visibility ToleranceDataVisibility => Visibility.Collapsed;

        public Visibility ToleranceDataTwoRangesVisibility => Visibility.Collapsed;

        public Visibility ToleranceDataThreeRangesVisibility => Visibility.Collapsed;

        /// <summary>Weighing tolerance in percent.</summary>
        public decimal SharedTolerance
        {
            get => ToDecimal(SelectedMinWeighData?.WeighingTolerance);
            set => Edit(data => data.WeighingTolerance = ToText(value));
        }

        /// <summary>
        /// The (hidden) tolerance of a range is the method's one weighing tolerance.
        /// </summary>
        public decimal Tolerance1
        {
            get => SharedTolerance;
            set => SharedTolerance = value;
        }

        public decimal Tolerance2
        {
            get => SharedTolerance;
            set => SharedTolerance = value;
        }

        public decimal Tolerance3
        {
            get => SharedTolerance;
            set => SharedTolerance = value;
        }

        public Visibility ExpansionFactorDataVisibility => Visibility.Visible;

        public bool IsOneSelected
        {
            get => SelectedMinWeighData?.SelectedExpansionFactor == ExpansionFactor.OneS;
            set => SelectExpansionFactor(value, ExpansionFactor.OneS);
        }

        public bool IsTwoSelected
        {
            get => SelectedMinWeighData?.SelectedExpansionFactor == ExpansionFactor.TwoS;
            set => SelectExpansionFactor(value, ExpansionFactor.TwoS);
        }

        public bool IsThreeSelected
        {
            get => SelectedMinWeighData?.SelectedExpansionFactor == ExpansionFactor.ThreeS;
            set => SelectExpansionFactor(value, ExpansionFactor.ThreeS);
        }

        /// <summary>
        /// The first range starts at zero, so its (disabled) box changes nothing; a further range
        /// starts where the range before ends, so its start is that range's tare limit.
        /// </summary>
        public string FromValue1
        {
            get => SelectedMinWeighData?.FromValue1;
            set { }
        }

        public string FromValue2
        {
            get => SelectedMinWeighData?.FromValue2;
            set => Edit(data => data.Tare1 = value);
        }

        public string FromValue3
        {
            get => SelectedMinWeighData?.FromValue3;
            set => Edit(data => data.Tare2 = value);
        }

        /// <summary>Each range ends at most at the capacity and starts where the range before ends.</summary>
        public decimal RangeOneEnd => SelectedMinWeighData?.MaxCapacity ?? 0m;

        public decimal RangeTwoStart => ToDecimal(FromValue2);

        public decimal RangeTwoEnd => RangeOneEnd;

        public decimal RangeThreeStart => ToDecimal(FromValue3);

        public decimal RangeThreeEnd => RangeOneEnd;

        public decimal TareEdited1
        {
            get => ToDecimal(SelectedMinWeighData?.Tare1);
            set => Edit(data => data.Tare1 = ToText(value));
        }

        public decimal TareEdited2
        {
            get => ToDecimal(SelectedMinWeighData?.Tare2);
            set => Edit(data => data.Tare2 = ToText(value));
        }

        public decimal TareEdited3
        {
            get => ToDecimal(SelectedMinWeighData?.Tare3);
            set => Edit(data => data.Tare3 = ToText(value));
        }

        public decimal MinNetWeightEdited1
        {
            get => ToDecimal(SelectedMinWeighData?.SmallestNetWeight1);
            set => Edit(data => data.SmallestNetWeight1 = ToText(value));
        }

        public decimal MinNetWeightEdited2
        {
            get => ToDecimal(SelectedMinWeighData?.SmallestNetWeight2);
            set => Edit(data => data.SmallestNetWeight2 = ToText(value));
        }

        public decimal MinNetWeightEdited3
        {
            get => ToDecimal(SelectedMinWeighData?.SmallestNetWeight3);
            set => Edit(data => data.SmallestNetWeight3 = ToText(value));
        }

        #endregion

        private int RangeCount => SelectedMinWeighData?.RangeCount ?? 0;

        private Visibility IsIn(params LoadMinWeighState[] states)
        {
            return states.Contains(_activity.State) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SetRangeCount(bool isChecked, int rangeCount)
        {
            if (isChecked)
            {
                Edit(data => data.RangeCount = rangeCount);
            }
        }

        private void SelectExpansionFactor(bool isChecked, ExpansionFactor expansionFactor)
        {
            if (isChecked)
            {
                Edit(data => data.SelectedExpansionFactor = expansionFactor);
            }
        }

        private void Edit(Action<MinWeighData> edit)
        {
            if (SelectedMinWeighData != null)
            {
                edit(SelectedMinWeighData);
            }
        }

        private decimal ToDecimal(string value)
        {
            return SelectedMinWeighData?.GetDecimalValue(value) ?? 0m;
        }

        private static string ToText(decimal value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The activity proceeds from the method selection and from the two input steps.
        /// </summary>
        private bool CanProceed()
        {
            return new[]
            {
                LoadMinWeighState.InInitState, LoadMinWeighState.CreateMinWeighSelected, LoadMinWeighState.ExistingMinWeighSelected,
                LoadMinWeighState.EnterWeighingSettings, LoadMinWeighState.EnterMinWeighValues
            }.Contains(_activity.State);
        }

        private async void Proceed()
        {
            try
            {
                await _activity.Proceed();
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        private async void DeleteMinWeighAsync(int? id)
        {
            try
            {
                await _activity.DeleteMinWeigh(id);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// A new selection, a new list or a change of the selected method or of the state may change
        /// every member, so all of them are announced. The list marks the selected slot (IsSelected).
        /// </summary>
        private void ObserveSelectedMinWeighData()
        {
            if (_observedMinWeighData != null)
            {
                _observedMinWeighData.PropertyChanged -= SelectedMinWeighData_PropertyChanged;
            }

            _observedMinWeighData = SelectedMinWeighData;
            if (_observedMinWeighData != null)
            {
                _observedMinWeighData.PropertyChanged += SelectedMinWeighData_PropertyChanged;
            }

            foreach (var data in MinWeighDataList ?? Enumerable.Empty<MinWeighData>())
            {
                data.PropertyChanged -= MinWeighData_PropertyChanged;
                data.PropertyChanged += MinWeighData_PropertyChanged;
                data.IsSelected = ReferenceEquals(data, SelectedMinWeighData);
            }
        }

        /// <summary>
        /// A slot picked in the list becomes the activity's selected method.
        /// </summary>
        private void MinWeighData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var data = (MinWeighData)sender;
            if (e.PropertyName == nameof(MinWeighData.IsSelected) && data.IsSelected && !ReferenceEquals(data, SelectedMinWeighData))
            {
                SelectedMinWeighData = data;
            }
        }

        private void RaiseAllChanged()
        {
            RaiseAllPropertiesChanged();
            MethodNameCercaTrova.RaiseAllPropertiesChanged();
            WeighingSettings.RaiseAllPropertiesChanged();
        }

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ObserveSelectedMinWeighData();
            RaiseAllChanged();
        }

        private void SelectedMinWeighData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseAllChanged();
        }

        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LoadMinWeighActivity.State))
            {
                RaiseAllChanged();
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The method name box's value: the name of the selected method.
        /// </summary>
        public class MethodNameValue : ObservableObject
        {
            private readonly LoadMinWeighActivityViewModel _viewModel;

            public MethodNameValue(LoadMinWeighActivityViewModel viewModel)
            {
                _viewModel = viewModel;
            }

            public string Value
            {
                get => _viewModel.SelectedMinWeighData?.MethodName;
                set => _viewModel.Edit(data => data.MethodName = value);
            }
        }

        /// <summary>
        /// The weighing settings of the selected method as the view edits them: weighing mode,
        /// environment and value release are the method's own, which the activity writes to the
        /// balance (XP0353, XP0357). The calibration and repeatability switches, flick ignore, digital
        /// filter, range start and minimum tare are kept here only: the balance takes none of them with
        /// a method.
        /// </summary>
        public class MethodWeighingSettings : ObservableObject
        {
            private readonly LoadMinWeighActivityViewModel _viewModel;

            public MethodWeighingSettings(LoadMinWeighActivityViewModel viewModel)
            {
                _viewModel = viewModel;
            }

            private WeighingSetting Setting => _viewModel.SelectedMinWeighData?.WeighingSettings;

            public WeighingMode SelectedWeighingMode
            {
                get => Setting?.WeighingMode ?? default(WeighingMode);
                set => _viewModel.Edit(data => data.WeighingSettings.WeighingMode = value);
            }

            public EnvironmentMode SelectedEnvironmentMode
            {
                get => Setting?.EnvironmentMode ?? default(EnvironmentMode);
                set => _viewModel.Edit(data => data.WeighingSettings.EnvironmentMode = value);
            }

            public ValueRelease SelectedValueRelease
            {
                get => Setting?.ValueRelease ?? default(ValueRelease);
                set => _viewModel.Edit(data => data.WeighingSettings.ValueRelease = value);
            }

            public bool StartInternalCalibration { get; set; }

            public bool StartCalibrationOnCorners { get; set; }

            public bool StartRepeatability { get; set; }

            public decimal FlickIgnoreWidthAfterZero { get; set; }

            public decimal DigitalFilter { get; set; }

            public decimal RangeStart { get; set; }

            public decimal MinimumMethodTare { get; set; }
        }
    }
}
