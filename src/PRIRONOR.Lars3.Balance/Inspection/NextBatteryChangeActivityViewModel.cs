/*
 * Exposes NextBatteryChangeActivity to the view with validation support. The new date is held in a
 * property registered against the activity's NewBatteryChangeDate, the instruction follows the
 * activity's State, and ProceedCommand runs Finish. The command is enabled whenever HasErrors is
 * false and re-checks this after each write of the date.
 */
namespace PRIRONOR.Lars3.Balance.Inspection
{
    using System;
    using Connector;
    using Logging;
    using Prism.Commands;
    using Properties;
    using Style.Controls;
    using Text = Properties.Text;

    public class NextBatteryChangeActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        protected readonly NextBatteryChangeActivity _activity;
        private readonly IEventNotifier _eventNotifier;
        public string Name => this._activity.Name;

        /// <summary>
        /// Editing and Finished share the same instruction, and any other unlisted State value
        /// throws. The property is virtual, so derived view models can replace the text.
        /// </summary>
        public virtual Instruction Instruction
        {
            get
            {
                switch (this._activity.State)
                {
                    case NextBatteryChangeState.Editing:
                    case NextBatteryChangeState.Finished:
                        return new Instruction(Text.NextBatteryChangeInstruction);

                    case NextBatteryChangeState.Downloading:
                        return new Instruction(Text.DownloadingDataInstruction);

                    case NextBatteryChangeState.Error:
                        return new Instruction(Text.ArgumentExceptionDateTooFarInTheFuture, InstructionCharacter.Error);

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public DateTime? CurrentBatteryChangeDate => this._activity.CurrentBatteryChangeDate;

        public DelegateCommand ProceedCommand { get; }

        /// <summary>
        /// Reads and writes go through the base class's property store under this name. After each
        /// write the command re-checks CanProceed, so its enabled state follows HasErrors.
        /// </summary>
        public DateTime NewBatteryChangeDate
        {
            get => this.GetProperty<DateTime>(nameof(this.NewBatteryChangeDate));
            set
            {
                this.SetProperty(nameof(this.NewBatteryChangeDate), value);
                this.ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        public NextBatteryChangeActivityViewModel(NextBatteryChangeActivity activity, IEventNotifier eventNotifier)
        {
            this._activity = activity;
            this._eventNotifier = eventNotifier;
            this.ProceedCommand = new DelegateCommand(this.Proceed, this.CanProceed);
            this.RegisterProperty<DateTime>(this._activity, nameof(this._activity.NewBatteryChangeDate));
            this._activity.PropertyChanged += this.Activity_PropertyChanged;
        }

        private void Activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(NextBatteryChangeActivity.State))
            {
                this.RaisePropertyChanged(nameof(NextBatteryChangeActivityViewModel.Activity_PropertyChanged));
                this.RaisePropertyChanged(nameof(this.Instruction));
            }
        }

        /// <summary>
        /// Exceptions from Finish are handled here: connector failures publish
        /// ConnectionRequiredEvent and anything else is logged, since none can reach a caller from
        /// an async void command handler.
        /// </summary>
        public async void Proceed()
        {
            try
            {
                await this._activity.Finish();
            }
            catch (ConnectorException)
            {
                this._eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Only validation errors block proceeding; the activity's State is not checked.
        /// </summary>
        public virtual bool CanProceed()
        {
            return !this.HasErrors;
        }
    }
}
