/*
 * Presents FactoryLanguageActivity to the view: the languages, the selection, an instruction
 * derived from the activity state and a Proceed command. Every property change on the activity
 * re-evaluates the command and re-raises CanEdit and Instruction, so the view follows state
 * transitions. Proceed runs Finish, publishes a ConnectionRequiredEvent on connector errors and
 * logs any other error.
 */
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using System;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.Balance.Inspection
{
    public class FactoryLanguageActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();

        protected readonly FactoryLanguageActivity _activity;
        private readonly IEventNotifier _eventNotifier;

        public string Name => _activity.Name;

        /// <summary>
        /// Editing and Finished share the normal prompt, Downloading shows the progress text and
        /// Error shows the failure text in red. Any other state throws ArgumentOutOfRangeException
        /// from the getter.
        /// </summary>
        public virtual Instruction Instruction =>
            _activity.State == FactoryLanguageState.Editing || _activity.State == FactoryLanguageState.Finished
                ? new Instruction(Text.FactoryLanguageInstruction)
                : _activity.State == FactoryLanguageState.Downloading
                    ? new Instruction(Text.DownloadingDataInstruction)
                    : _activity.State == FactoryLanguageState.Error ? new Instruction(Text.DataDownloadFailedIntruction, InstructionCharacter.BalanceRed) : throw new ArgumentOutOfRangeException();

        public IEnumerable<Language> SupportedLanguages => _activity.SupportedLanguages;

        public DelegateCommand ProceedCommand { get; }

        public FactoryLanguageActivityViewModel(FactoryLanguageActivity activity, IEventNotifier eventNotifier)
        {
            _activity = activity;
            _eventNotifier = eventNotifier;

            ProceedCommand = new DelegateCommand(Proceed, CanProceed);

            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        /// <summary>
        /// Reacts to every property name, not just State, because CanEdit and Instruction both
        /// derive from State and the handler does not filter.
        /// </summary>
        protected virtual void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(CanEdit));
            RaisePropertyChanged(nameof(Instruction));
        }

        public Language SelectedLanguage
        {
            get { return _activity.SelectedLanguage; }
            set { _activity.SelectedLanguage = value; }
        }

        /// <summary>
        /// This is async void, so exceptions from Finish are caught here; a ConnectorException
        /// becomes an event, and everything else is only logged.
        /// </summary>
        private async void Proceed()
        {
            try
            {
                await _activity.Finish();
            }
            catch (ConnectorException)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Editing and Error allow input, so a failed write can be retried; Downloading and
        /// Finished lock the form and disable Proceed.
        /// </summary>
        public bool CanEdit => _activity.State == FactoryLanguageState.Editing || _activity.State == FactoryLanguageState.Error;

        private bool CanProceed()
        {
            return CanEdit;
        }
    }
}
