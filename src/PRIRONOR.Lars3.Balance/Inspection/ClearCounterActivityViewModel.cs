/*
 * Adapts ClearCounterActivity for the view: it forwards the activity's name and counters, maps its
 * State to instruction text, button label and selectability, and drives one ProceedCommand. The
 * view model listens to the activity and to every Counter. A State change refreshes the
 * state-derived properties, a new Counters collection rehooks the counter handlers, and any
 * counter change re-evaluates AllSelected and whether the command can run. Proceed starts a
 * download in Ready or Error and finishes the activity in ReadyToFinish.
 */
namespace PRIRONOR.Lars3.Balance.Inspection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Connector;
    using Logging;
    using Prism.Commands;
    using Properties;
    using Style.Controls;
    using Text = Properties.Text;

    public class ClearCounterActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();
        private readonly ClearCounterActivity _activity;
        private readonly IEventNotifier _eventNotifier;

        public ClearCounterActivityViewModel(ClearCounterActivity activity, IEventNotifier eventNotifier)
        {
            this._activity = activity;
            this._eventNotifier = eventNotifier;

            this._activity.PropertyChanged += this._activity_PropertyChanged;

            // Handlers are attached to the counters present at construction; counters created
            // by a later Update are attached when the activity reports a new Counters collection.
            foreach (Counter counter in this.Counters)
            {
                counter.PropertyChanged += this.Counter_PropertyChanged;
            }

            this.ProceedCommand = new DelegateCommand(this.Proceed, this.CanProceed);
        }

        /// <summary>
        /// Any property change on a counter, not only Clear, triggers these refreshes.
        /// </summary>
        private void Counter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(nameof(this.AllSelected));
            this.ProceedCommand.RaiseCanExecuteChanged();
        }

        private void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ClearCounterActivity.State))
            {
                this.ProceedCommand.RaiseCanExecuteChanged();
                this.RaisePropertyChanged(nameof(ClearCounterActivityViewModel.Instruction));
                this.RaisePropertyChanged(nameof(ClearCounterActivityViewModel.CanSelect));
                this.RaisePropertyChanged(nameof(ClearCounterActivityViewModel.AllSelected));
                this.RaisePropertyChanged(nameof(ClearCounterActivityViewModel.ProceedLabel));
            }

            if (e.PropertyName == nameof(ClearCounterActivity.Counters))
            {
                foreach (Counter counter in this.Counters)
                {
                    // Removing the handler before adding it leaves each counter with exactly one
                    // handler even if it was already hooked; removing a handler that is not
                    // attached does nothing.
                    counter.PropertyChanged -= this.Counter_PropertyChanged;
                    counter.PropertyChanged += this.Counter_PropertyChanged;
                }

                this.RaisePropertyChanged(nameof(ClearCounterActivityViewModel.Counters));
                this.RaisePropertyChanged(nameof(ClearCounterActivityViewModel.AllSelected));
                this.ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        public string Name => this._activity.Name;

        public IEnumerable<Counter> Counters => this._activity.Counters;

        public DelegateCommand ProceedCommand { get; }

        public Instruction Instruction
        {
            get
            {
                switch (this._activity.State)
                {
                    case ClearCounterState.Ready:
                        return new Instruction(Text.ClearCounterInstruction);

                    case ClearCounterState.Downloading:
                        return new Instruction(Text.DownloadingDataInstruction);

                    case ClearCounterState.ReadyToFinish:
                        return new Instruction(Text.CountersClearedInstruction, InstructionCharacter.Good);

                    case ClearCounterState.Error:
                        return new Instruction(Text.DataDownloadFailedIntruction, InstructionCharacter.Error);

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// True when every counter is flagged, and also when there are no counters, because All on
        /// an empty sequence returns true. Setting it writes the same flag to each counter.
        /// </summary>
        public bool AllSelected
        {
            get => this.Counters.All(counter => counter.Clear);
            set
            {
                foreach (Counter counter in this.Counters)
                {
                    counter.Clear = value;
                }
            }
        }

        /// <summary>
        /// Declared async void because it is the command's execute delegate. Every exception is
        /// caught here, because one escaping an async void method would be raised on the
        /// synchronization context instead of reaching a caller. In Downloading nothing happens.
        /// </summary>
        private async void Proceed()
        {
            try
            {
                switch (this._activity.State)
                {
                    case ClearCounterState.Ready:
                    case ClearCounterState.Error:
                        await this._activity.Download();
                        break;

                    case ClearCounterState.ReadyToFinish:
                        this._activity.Finish();
                        break;
                }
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

        private bool CanProceed()
        {
            // && binds tighter than ||, so Ready or Error needs at least one flagged counter,
            // ReadyToFinish always allows proceeding and Downloading never does. For example, in
            // Ready with no counter flagged the command stays disabled.
            return (this._activity.State == ClearCounterState.Ready
             || this._activity.State == ClearCounterState.Error)
             && this.Counters.Any(counter => counter.Clear)
             || this._activity.State == ClearCounterState.ReadyToFinish;
        }

        /// <summary>
        /// Counters can be ticked only before a download and after a failed one, the same states in
        /// which Proceed starts a download.
        /// </summary>
        public bool CanSelect => this._activity.State == ClearCounterState.Ready
                              || this._activity.State == ClearCounterState.Error;

        public string ProceedLabel
        {
            get
            {
                if (this._activity.State == ClearCounterState.ReadyToFinish)
                    return PRIRONOR.Lars3.Properties.Text.Finish;

                return PRIRONOR.Lars3.Properties.Text.Next;
            }
        }
    }
}
