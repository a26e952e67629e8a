using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Calibration;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Logging;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.ToleranceProfile
{
    /// <summary>
    /// View model of the tolerance profile steps: a profile is chosen or created, its calibration,
    /// weighing setting and units are set, and Proceed takes each step; at the loading step it
    /// saves the profile into the balance (without min weigh data). Back returns to the step
    /// before.
    /// </summary>
    public class ToleranceProfileActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly ToleranceProfileActivity _activity;

        public ToleranceProfileActivityViewModel(ToleranceProfileActivity activity)
        {
            _activity = activity ?? throw new ArgumentNullException(nameof(activity));
            ProceedCommand = new DelegateCommand(() => Run(Proceed));
            BackCommand = new DelegateCommand(() => Run(() => _activity.Back(_activity.State)), () => _activity.CanUndo());
            NewToleranceProfileCommand = new DelegateCommand(() => SelectedToleranceProfile = _activity.CreateNewToleranceProfileExtended());
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        public string Name => _activity.Name;

        public ToleranceProfileState State => _activity.State;

        public IEnumerable<IToleranceProfileExtended> ToleranceProfiles => _activity.ToleranceProfilesExtended;

        public IEnumerable<ICalibration> Calibrations => _activity.ActivityCalibrations;

        private IToleranceProfileExtended _selectedToleranceProfile;

        public IToleranceProfileExtended SelectedToleranceProfile
        {
            get { return _selectedToleranceProfile; }
            set
            {
                _selectedToleranceProfile = value;
                RaisePropertyChanged();
            }
        }

        public ICalibration SelectedCalibration { get; set; }

        public WeighingSetting WeighingSetting { get; } = new WeighingSetting();

        public List<Unit> SelectedUnits { get; } = new List<Unit>();

        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand BackCommand { get; }

        public DelegateCommand NewToleranceProfileCommand { get; }

        private Task Proceed()
        {
            if (_activity.State == ToleranceProfileState.AwaitingLoadingToleranceProfileToBalanceConfirmation)
            {
                return _activity.SaveToleranceProfileAsync(SelectedToleranceProfile, SelectedCalibration, WeighingSetting, SelectedUnits,
                    new List<GuiMinWeighData>(), 0, false, _activity.ActIsDefault);
            }

            if (_activity.State == ToleranceProfileState.TestMinWeighInternalConfirmantion)
            {
                // No min weigh data are generated on this screen: the profile goes on without.
                _activity.SetState(ToleranceProfileState.AwaitingWithoutMinweighConfirmation);
                return Task.CompletedTask;
            }

            return _activity.Proceed(_activity.State);
        }

        private static async void Run(Func<Task> step)
        {
            try
            {
                await step();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ToleranceProfileActivity.State))
            {
                RaisePropertyChanged(nameof(State));
                BackCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
