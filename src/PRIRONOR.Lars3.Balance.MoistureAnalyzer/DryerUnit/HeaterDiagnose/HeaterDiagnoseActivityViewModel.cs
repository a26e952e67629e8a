/*
 * Connects the heater-diagnose activity to a view. The activity's decimal HeaterTemperature and
 * slider are registered as string properties with invariant-culture parse and format delegates.
 * The activity's property changes are turned into notifications for the derived properties and
 * into command re-evaluation. Editing and setting the heater are allowed only in the NoError
 * state, while Proceed waits until monitoring has ended Deactivated or Stopped. Setting the heater
 * awaits the activity; connector failures are published as a connection-required event, and other
 * failures are logged.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.HeaterDiagnose
{
    public class HeaterDiagnoseActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private readonly HeaterDiagnoseActivity _activity;
        private readonly IEventNotifier _eventNotifier;

        public string Name
        {
            get { return this._activity.Name; }
        }
        
        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand SetHeaterCommand { get; }

        /// <summary>
        /// Converts the activity's int limits to double for the view.
        /// </summary>
        public double MinHeaterTemperature
        {
            get { return this._activity.MinHeaterTemperature; }
        }

        public double MaxHeaterTemperature
        {
            get { return this._activity.MaxHeaterTemperature; }
        }

        /// <summary>
        /// An empty string replaces any existing error with the not-empty message, so that message
        /// is the only one shown.
        /// </summary>
        public string HeaterTemperature
        {
            get { return this.GetProperty<string>(nameof(this.HeaterTemperature)); }
            set
            {
                this.SetProperty(nameof(this.HeaterTemperature), value);
                this.SetHeaterCommand.RaiseCanExecuteChanged();
                if (value == string.Empty)
                {
                    this.ClearError(nameof(this.HeaterTemperature));
                    this.SetError(nameof(this.HeaterTemperature), Text.ArgumentExceptionNotEmptyOrSpace);
                }
            }
        }

        public string HeaterTemperatureSlider
        {
            get { return this.GetProperty<string>(nameof(this.HeaterTemperatureSlider)); }
            set
            {
                this.SetProperty(nameof(this.HeaterTemperatureSlider), value);
                this.SetHeaterCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Depends only on ErrorState, so it changes when the activity raises ErrorState.
        /// </summary>
        public bool CanEditControls
        {
            get { return this._activity.ErrorState == ErrorState.NoError; }
        }

        /// <summary>
        /// Stays false until monitoring has reached a decision and left the Awaiting state.
        /// </summary>
        public bool CanProceed()
        {
            return this._activity.ManualDoorMonitoring == ClosedManualDoorDetection.Deactivated || this._activity.ManualDoorMonitoring == ClosedManualDoorDetection.Stopped;
        }

        /// <summary>
        /// HasErrors includes validation errors on both text properties, such as the empty-input
        /// error.
        /// </summary>
        public bool CanSetTemperature()
        {
            return !this.HasErrors && this.CanEditControls;
        }

        public string CurrentTemperature
        {
            // Uses the current culture, unlike the invariant-culture input properties; a null
            // reading yields only a space and the symbol.
            get { return this._activity.CurrentTemperature?.ToString(CultureInfo.CurrentCulture) + " " + Text.CentigradeSymbol; }
        }
        public HeaterDiagnoseActivityViewModel(HeaterDiagnoseActivity activity, IEventNotifier eventNotifier)
        {
            if (activity == null)
                throw new ArgumentNullException("activity");
            if (eventNotifier == null)
                throw new ArgumentNullException("eventNotifier");

            this._activity = activity;
            this._activity.PropertyChanged += this._activity_PropertyChanged;
            this._eventNotifier = eventNotifier;
            this.ProceedCommand = new DelegateCommand(this.Proceed, this.CanProceed);
            this.SetHeaterCommand = new DelegateCommand(this.SetHeaterTemperature, this.CanSetTemperature);
            // Both strings map to the same activity field, so editing either one updates the other
            // through the activity's notifications.
            this.RegisterProperty<decimal, string>(this._activity, nameof(this._activity.HeaterTemperature), d => decimal.Parse(d, CultureInfo.InvariantCulture), d => d.ToString(CultureInfo.InvariantCulture));
            this.RegisterProperty<decimal, string>(this._activity, nameof(this._activity.HeaterTemperatureSlider), d => decimal.Parse(d, CultureInfo.InvariantCulture), d => d.ToString(CultureInfo.InvariantCulture));
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this._activity.CurrentTemperature))
                this.RaisePropertyChanged(nameof(this.CurrentTemperature));

            // A slider change means the activity accepted a value, so any earlier input error on
            // the text field is cleared.
            if(e.PropertyName == nameof(this._activity.HeaterTemperatureSlider))
                this.ClearError(nameof(this.HeaterTemperature));

            // Monitoring changes affect the Awaiting instruction and Proceed's availability.
            if (e.PropertyName == nameof(this._activity.ManualDoorMonitoring))
            {
                this.RaisePropertyChanged(nameof(this.Instruction));    
                this.ProceedCommand.RaiseCanExecuteChanged();
            }

            if (e.PropertyName == nameof(this._activity.ErrorState))
            {
                this.RaisePropertyChanged(nameof(this.CanEditControls));
                this.RaisePropertyChanged(nameof(this.Instruction));
                this.RaisePropertyChanged(nameof(this.ProceedLabel));
                this.SetHeaterCommand.RaiseCanExecuteChanged();
                this.ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The Awaiting state takes precedence over every ErrorState and shows a wait message;
        /// unknown states show empty text.
        /// </summary>
        public Instruction Instruction
        {
            get
            {
                if (this._activity.ManualDoorMonitoring == ClosedManualDoorDetection.Awaiting)
                    return new Instruction(Text.PleaseWait);

                switch (this._activity.ErrorState)
                {
                    case ErrorState.NoError:
                        return new Instruction(MoistureAnalyzerText.HeaterDiagnoseStartInstruction);
                    case ErrorState.NoErrorWithInstruction:
                        return new Instruction(MoistureAnalyzerText.HeaterDiagnoseCoverInstruction);
                    case ErrorState.HeaterUnitNotClosed:
                        return new Instruction(MoistureAnalyzerText.HeaterDiagnoseCoverInstruction, InstructionCharacter.ActionRequired);

                    default:
                        return new Instruction(string.Empty);
                }
            }
        }

        public string ProceedLabel
        {
            // Shows Finish when Proceed will complete the activity (NoError), and Next when it
            // will start heater monitoring.
            get { return this.CanEditControls ? PRIRONOR.Lars3.Properties.Text.Finish : PRIRONOR.Lars3.Properties.Text.Next; }
        }

        private void Proceed()
        {
            this._activity.Proceed();
        }

        /// <summary>
        /// As async void, it must handle its own exceptions: connection loss is published, and
        /// anything else is logged.
        /// </summary>
        private async void SetHeaterTemperature()
        {
            try
            {
                await this._activity.SetHeaterTemperature();
            }
            catch (ConnectorException)
            {
                this._eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch(Exception e)
            {
                new Logger().Error(e);
            }
        }
    }
}
