using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh
{
    /// <summary>
    /// View model of <see cref="LoadMinWeighActivity"/>: shows the method slots read from the
    /// balance and the selected one; the view picks a slot and marks one for deletion.
    /// </summary>
    public class LoadMinWeighActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly LoadMinWeighActivity _activity;
        private int? _minWeighIdToDelete;

        public LoadMinWeighActivityViewModel(LoadMinWeighActivity activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            _activity = activity;
            _activity.LoadMinWeighDataSettings.PropertyChanged += Settings_PropertyChanged;
        }

        public string Name => _activity.Name;

        public ObservableCollection<MinWeighData> MinWeighDataList => _activity.LoadMinWeighDataSettings.MinWeighDataList;

        public IList<WeighingMode> WeighingModeList => _activity.LoadMinWeighDataSettings.WeighingModeList;

        /// <summary>
        /// The slot being edited; setting it lets the activity decide between a new and an existing method.
        /// </summary>
        public MinWeighData SelectedMinWeighData
        {
            get => _activity.LoadMinWeighDataSettings.SelectedMinWeighData;
            set => _activity.LoadMinWeighDataSettings.SelectedMinWeighData = value;
        }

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

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }
    }
}
