using System;
using System.ComponentModel;
using PRIRONOR.Lars3.Balance.DaVinci.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using Prism.Commands;
using CommonText = PRIRONOR.Lars3.Properties.Text;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.DaVinci.Analytical.McpToleranceProfile
{
    /// <summary>
    /// Represents a view model of <see cref="LoadMcpToleranceProfileSettingsActivityView" />.
    /// </summary>
    public class LoadMcpToleranceProfileSettingsActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private readonly LoadMcpToleranceProfileSettingsActivity _activity;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadMcpToleranceProfileSettingsActivityViewModel" /> class.
        /// </summary>
        /// <param name="activity">Load MCP tolerance profile settings activity supporting the view model.</param>
        /// <exception cref="ArgumentNullException"><paramref name="activity" /> is null.</exception>
        public LoadMcpToleranceProfileSettingsActivityViewModel(LoadMcpToleranceProfileSettingsActivity activity)
        {
            if (activity == null)
                throw new ArgumentNullException("activity");

            _activity = activity;

            // ObservesProperty re-evaluates CanProceed whenever Instruction changes, so the
            // Proceed button follows the activity state via the State-to-Instruction notification.
            this.ProceedCommand = new DelegateCommand(Proceed, CanProceed)
                .ObservesProperty(() => Instruction);

            // The view model holds onto the activity's event for its lifetime; the handler is
            // never detached here.
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only State changes matter because both Instruction and ProceedLabel are derived
            // solely from the activity's State.
            if (e.PropertyName == "State")
            {
                RaisePropertyChanged("Instruction");
                RaisePropertyChanged("ProceedLabel");
            }
        }

        /// <summary>
        /// Gets the activity name.
        /// </summary>
        public string Name
        {
            get { return _activity.Name; }
        }

        /// <summary>
        /// Gets Proceed command.
        /// </summary>
        public DelegateCommand ProceedCommand
        {
            get;
        }

        private void Proceed()
        {
            _activity.Proceed();
        }

        /// <summary>
        /// Proceeding is allowed at Start, LoadingFail and ReadyToFinish; in LoadingFail the
        /// Finish command closes the activity.
        /// </summary>
        private bool CanProceed()
        {
            return _activity.State == LoadMcpToleranceProfileSettingsState.Start ||
                    _activity.State == LoadMcpToleranceProfileSettingsState.LoadingFail ||
                    _activity.State == LoadMcpToleranceProfileSettingsState.ReadyToFinish;
        }

        /// <summary>
        /// Gets the instruction.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The instruction display mode is not one of the listed.
        /// </exception>
        public Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case LoadMcpToleranceProfileSettingsState.Start:
                        return new Instruction(
                            DaVinciText.LoadMcpToleraceProfilesInstruction);

                    // LoadingFail only tells the user how to close the activity.
                    case LoadMcpToleranceProfileSettingsState.LoadingFail:
                        return new Instruction(
                            Text.ClickFinishToCloseTheActivity);

                    case LoadMcpToleranceProfileSettingsState.ReadyToFinish:
                        return new Instruction(
                            DaVinciText.ToleraceProfilesLoaded,
                            Text.ClickFinishToCloseTheActivity);

                    // Any state not listed, including ones added later, makes this getter throw,
                    // so new states must be handled here and in ProceedLabel.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Gets the proceed label.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The instruction display mode is not one of the listed.
        /// </exception>
        public string ProceedLabel
        {
            get
            {
                switch (_activity.State)
                {
                    case LoadMcpToleranceProfileSettingsState.Start:
                        return CommonText.Next;

                    case LoadMcpToleranceProfileSettingsState.LoadingFail:
                    case LoadMcpToleranceProfileSettingsState.ReadyToFinish:
                        return CommonText.Finish;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
