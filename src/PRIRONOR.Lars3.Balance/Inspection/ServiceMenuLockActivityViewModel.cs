/*
 * View model that presents ServiceMenuLockActivity. It turns the activity's State into an
 * instruction, editability, content visibility and the proceed command's availability. It maps the
 * lock setting to an index into a two-entry localized option list. It listens to the activity's
 * PropertyChanged and re-raises the derived properties, and Proceed runs the activity's Finish.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Prism.Commands;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.Inspection
{
    public class ServiceMenuLockActivityViewModel : ObservableObject, IViewModel
    {
        public string Name
        {
            get { return _activity.Name; }
        }

        private readonly ServiceMenuLockActivity _activity;

        /// <summary>
        /// Order must match ServiceMenuLockOptions: index 0 is Unlocked and 1 is Locked.
        /// SelectedIndex converts through this list.
        /// </summary>
        private readonly IList<ServiceMenuLock> _serviceMenuLockOptions = new[]
        {
            ServiceMenuLock.Unlocked,
            ServiceMenuLock.Locked
        };

        public ServiceMenuLockActivityViewModel(ServiceMenuLockActivity activity)
        {
            // CanProceed is re-checked through RaiseCanExecuteChanged whenever the activity's
            // State changes.
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            _activity = activity;
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        private void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A State change affects every state-derived property and the command's CanExecute.
            if (e.PropertyName == nameof(_activity.State))
            {
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(CanEdit));
                RaisePropertyChanged(nameof(ShowContent));
                ProceedCommand.RaiseCanExecuteChanged();
            }

            // nameof(ServiceMenuLock) gives the enum type's name, which equals the activity
            // property's name. It therefore matches the notification raised after the deferred
            // read in OnActivatedAsync.
            if (e.PropertyName == nameof(ServiceMenuLock))
            {
                RaisePropertyChanged(nameof(CurrentServiceMenuLock));
                RaisePropertyChanged(nameof(SelectedIndex));
            }
        }

        public string CurrentServiceMenuLock
        {
            // Localized text of the current selection, looked up through its translatable key.
            get { return LocalizationManager.Translate(EnumToTranslatableKey.GetKey(_activity.ServiceMenuLock)); }
        }

        public bool ShowContent
        {
            get
            {
                // Content stays visible during download, mode switching and errors, but not before
                // the lock has been read.
                switch (_activity.State)
                {
                    case ServiceMenuLockState.Ready:
                    case ServiceMenuLockState.Downloading:
                    case ServiceMenuLockState.SwitchingMode:
                    case ServiceMenuLockState.Error:
                        return true;

                    case ServiceMenuLockState.Initialized:
                    case ServiceMenuLockState.AwaitingApprovedModeSwitch:
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Rebuilt on each enumeration with the current localization; its order must stay in step
        /// with _serviceMenuLockOptions.
        /// </summary>
        public IEnumerable<string> ServiceMenuLockOptions
        {
            get
            {
                yield return
                    LocalizationManager.Translate(EnumToTranslatableKey.GetKey(ServiceMenuLock.Unlocked));
                yield return
                    LocalizationManager.Translate(EnumToTranslatableKey.GetKey(ServiceMenuLock.Locked));
            }
        }

        public int SelectedIndex
        {
            // Gives -1 when the activity's lock is neither of the two options.
            get { return _serviceMenuLockOptions.IndexOf(_activity.ServiceMenuLock); }
            // Writes straight into the activity, which makes HasUnsavedData true when it differs
            // from the loaded value. An index outside 0 to 1 throws.
            set { _activity.ServiceMenuLock = _serviceMenuLockOptions[value]; }
        }


        public bool CanEdit
        {
            // Editing is allowed only in Ready, the same condition as CanProceed.
            get { return _activity.State == ServiceMenuLockState.Ready; }
        }


        public DelegateCommand ProceedCommand { get; }

        public Instruction Instruction
        {
            get
            {
                // Initialized gives no instruction; any state not listed throws
                // ArgumentOutOfRangeException.
                switch (_activity.State)
                {
                    case ServiceMenuLockState.Initialized:
                        return null;

                    case ServiceMenuLockState.SwitchingMode:
                        return new Instruction(Properties.Text.SwitchingToServiceModeInstruction);

                    case ServiceMenuLockState.AwaitingApprovedModeSwitch:
                        return new Instruction(Properties.Text.AwaitingModeSwitchInstruction);

                    case ServiceMenuLockState.Ready:
                        return new Instruction(Properties.Text.ServiceMenuLockInstruction);

                    case ServiceMenuLockState.Downloading:
                        return new Instruction(Properties.Text.DownloadingDataInstruction);

                    case ServiceMenuLockState.Error:
                        return new Instruction(Properties.Text.DataDownloadFailedIntruction,
                            InstructionCharacter.PersonWithProblem);

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private async void Proceed()
        {
            try
            {
                // Exceptions from Finish are swallowed here. Finish has already set State to
                // Error, which Instruction turns into the failure text.
                await _activity.Finish();
            }
            catch (Exception)
            {
                //do nothing
            }
        }

        private bool CanProceed()
        {
            return _activity.State == ServiceMenuLockState.Ready;
        }
    }
}
