/*
 * Presents a password reset activity to the view, exposing flags and an instruction derived from
 * the activity's State and Settings, plus two commands. It subscribes to the activity's
 * PropertyChanged and re-raises the dependent properties and command states whenever State or
 * Settings changes. A reset first goes through a warning confirmation; only on acceptance does it
 * await the activity's ResetPassword and then call ResetToModelValues. The Proceed command
 * finishes the activity.
 */
using System;
using PRIRONOR.Lars3.Localization;
using Prism.Interactivity.InteractionRequest;
using Prism.Regions;
using System.ComponentModel;
using Prism.Commands;
using System.Security;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Activity;


namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.PasswordReset
{
    public class PasswordResetActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private readonly PasswordResetActivity _activity;

        #region Binding Properties


        public string Name => _activity.Name;


        protected PasswordResetSettings Settings => _activity.Settings;

        /// <summary>
        /// Raised by ResetPasswordCommand; the view shows the confirmation and calls back with the
        /// user's answer.
        /// </summary>
        public Prism.Interactivity.InteractionRequest.InteractionRequest<Prism.Interactivity.InteractionRequest.IConfirmation> ResetConfirmationRequest { get; }
        /// <summary>
        /// Read and written through GetProperty and SetProperty, and registered in the constructor
        /// against Settings.IsAdminSelected.
        /// </summary>
        public bool IsAdminSelected
        {
            get { return GetProperty<bool>(); }
            set { SetProperty(value); }
        }

        public string ResetAdminStatusString
        {
            get
            {
                // Shows the cleared text when Settings.ResetAdminStatus is set, and the NAbig text
                // otherwise.
                return Settings.ResetAdminStatus
                    ? LocalizationManager.Translate(Text.PasswordProtectionIsCleared)
                    : LocalizationManager.Translate(Text.NAbig);
            }
        }

        /// <summary>
        /// Reads IsAdminSelected from Settings, not this view model's property, and also needs the
        /// activity to be Ready.
        /// </summary>
        public bool CanReset => Settings.IsAdminSelected && _activity.State == PasswordResetState.Ready;

        /// <summary>
        /// False only in ReadyToFinish and Finished.
        /// </summary>
        public bool CanSelectPasswords => (_activity.State != PasswordResetState.ReadyToFinish && _activity.State != PasswordResetState.Finished);

        public bool CanResetPasswords()
        {
            return CanReset;
        }

        /// <summary>
        /// Hidden while the activity is Initial, SwitchingMode or AwaitingApprovedModeSwitch.
        /// </summary>
        public bool ResetScreenVisible => _activity.State != PasswordResetState.Initial && _activity.State != PasswordResetState.SwitchingMode && _activity.State != PasswordResetState.AwaitingApprovedModeSwitch;

        #endregion


        public PasswordResetActivityViewModel(PasswordResetActivity activity)
        {
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            // Passwort Reset Button
            ResetButtonCommand = new DelegateCommand(ResetPasswordCommand, CanResetPasswords);

            // Must be assigned before RegisterProperty, because Settings reads through _activity.
            _activity = activity;
            _activity.PropertyChanged += _activity_PropertyChanged;
            RegisterProperty<bool>(Settings, nameof(Settings.IsAdminSelected));
            ResetConfirmationRequest = new InteractionRequest<IConfirmation>();
        }

        /// <summary>
        /// Only State and Settings changes are relayed; CanReset depends on both, so it is raised
        /// in each branch.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_activity.State))
            {
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(ResetScreenVisible));
                RaisePropertyChanged(nameof(CanSelectPasswords));
                RaisePropertyChanged(nameof(CanReset));
                ProceedCommand.RaiseCanExecuteChanged();
                ResetButtonCommand.RaiseCanExecuteChanged();
            }

            if (e.PropertyName == nameof(_activity.Settings))
            {
                RaisePropertyChanged(nameof(CanReset));
                RaisePropertyChanged(nameof(ResetAdminStatusString));
                ResetButtonCommand.RaiseCanExecuteChanged();
            }
        }

        public DelegateCommand ProceedCommand { get; }
        public DelegateCommand ResetButtonCommand { get; }

        public Instruction Instruction => GetInstruction();

        /// <summary>
        /// Maps State to an instruction. ReadyToFinish gives a caution when the result is Failed,
        /// otherwise a success message only when ResetAdminStatus is set, else null. A state not
        /// listed throws ArgumentOutOfRangeException.
        /// </summary>
        private Instruction GetInstruction()
        {
            switch (_activity.State)
            {
                case PasswordResetState.SwitchingMode:
                    return new Instruction(Text.SwitchingToServiceModeInstruction);
                case PasswordResetState.AwaitingApprovedModeSwitch:
                    return new Instruction(Text.AwaitingModeSwitchInstruction);
                case PasswordResetState.Ready:
                    return new Instruction(Text.SelectThePasswordYouWantToReset);
                case PasswordResetState.Resetting:
                    return new Instruction(Text.PleaseWait);
                case PasswordResetState.ReadyToFinish:
                    if (_activity.Result == ExecutorResult.Failed)
                    {
                        return new Instruction(Text.MakeSureTheInstrumentIsReady, InstructionCharacter.Caution);
                    }
                    return Settings.ResetAdminStatus 
                        ? new Instruction(Text.PasswordSuccessfullyResetClickFinish, InstructionCharacter.Information) : null;
                case PasswordResetState.Initial:
                case PasswordResetState.Finished:
                    return null;
                case PasswordResetState.Error:
                    return new Instruction(Text.MakeSureTheInstrumentIsReady, InstructionCharacter.Caution);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void Proceed()
        {
            try
            {
                // Any exception from Finish is ignored, so the command never throws to the view.
                _activity.Finish();
            }
            catch (Exception)
            {
            }
        }

        private bool CanProceed()
        {
            // Allowed in Ready as well as ReadyToFinish.
            return _activity.State == PasswordResetState.Ready || _activity.State == PasswordResetState.ReadyToFinish;
        }





        /// <summary>
        /// Only shows the confirmation; a cancelled dialog does nothing.
        /// </summary>
        public void ResetPasswordCommand()
        {
            ResetConfirmationRequest.Raise(
                new Confirmation(Confirmation.ConfirmationMode.Warning)
                {
                    Title = Text.ResetPassword_s,
                    Content = Text.AreYouSureResetPasswords,
                    AcceptLabel = Text.Reset,
                    CancelLabel = Text.Cancel
                }, async r =>
                {
                    if (r.Confirmed)
                    {
                        await _activity.ResetPassword();
                        // Runs only after ResetPassword has completed.
                        ResetToModelValues();
                    }

                });
        }


    }
}
