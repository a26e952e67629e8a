using System;
using System.ComponentModel;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.Style;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Tools.PasswordReset
{
    public class PasswordResetActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private readonly PasswordResetActivity _activity;

        public string Name => _activity.Name;
        public string ServiceCode
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }
        public string TemporaryPassword => _activity.TemporaryPassword;

        public DelegateCommand ProceedCommand { get; }

        public Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case PasswordResetState.EnterRequestCode:
                        return new Instruction(CellulaText.PasswordResetInstruction);
                    case PasswordResetState.ReadyToFinish:
                    case PasswordResetState.Finished:
                        return new Instruction(CellulaText.PasswordResetResultInstruction);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string ProceedLabel => _activity.State == PasswordResetState.ReadyToFinish ? PRIRONOR.Lars3.Properties.Text.Close : PRIRONOR.Lars3.Properties.Text.Next;

        public PasswordResetActivityViewModel(PasswordResetActivity activity)
        {
            _activity = activity;
            RegisterProperty<string>(_activity, nameof(_activity.ServiceCode));
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            _activity.PropertyChanged += _activity_PropertyChanged;
            ErrorsChanged += PasswordResetActivityViewModel_ErrorsChanged;
        }

        private void PasswordResetActivityViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Propagate changes in subordinated object
            RaisePropertyChanged(nameof(TemporaryPassword));
            RaisePropertyChanged(nameof(TemporaryPasswordAvailable));
            RaisePropertyChanged(nameof(CanEdit));
            RaisePropertyChanged(nameof(ProceedLabel));
            RaisePropertyChanged(nameof(Instruction));
        }

        private void Proceed()
        {
            switch (_activity.State)
            {
                case PasswordResetState.EnterRequestCode:
                    _activity.GenerateReplyCode();
                    break;
                case PasswordResetState.ReadyToFinish:
                    _activity.Finish();
                    break;
                case PasswordResetState.Finished:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private bool CanProceed()
        {
            return !HasErrors;
        }

        public bool TemporaryPasswordAvailable => _activity.State == PasswordResetState.ReadyToFinish;
        public bool CanEdit => _activity.State == PasswordResetState.EnterRequestCode;
    }
}
