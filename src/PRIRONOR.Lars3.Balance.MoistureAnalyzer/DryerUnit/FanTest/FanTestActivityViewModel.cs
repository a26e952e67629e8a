/*
 * Adapts a FanTestActivity for display. Five commands either open a reference document through the
 * media manager or forward a fan speed request to the activity. The activity's Checklist change
 * notifications are relayed so the view re-reads IsDefaultButtonSelected. The instruction text is
 * the same in every state the view accepts.
 */
using System;
using System.ComponentModel;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.FanTest
{
    public class FanTestActivityViewModel : ChecklistActivityViewModel
    {
        private readonly FanTestActivity _activity;
        private readonly IMediaManager _mediaManager;
        private readonly IEventNotifier _eventNotifier;

        public string IsDefaultButtonSelected
        {
            // Always "True". The change notification below only makes the binding re-read it when
            // the checklist changes.
            get { return "True"; }
        }

        public DelegateCommand OpenServiceManualCommand { get; }
        public DelegateCommand OpenMaintenanceSopCommand { get; }
        public DelegateCommand TurnOffCommand { get; }
        public DelegateCommand TurnHalfPowerCommand { get; }
        public DelegateCommand TurnFullPowerCommand { get; }

        public FanTestActivityViewModel(FanTestActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier)
            : base(activity)
        {
            // These checks run only after the base constructor has already been given the
            // activity, so they guard the fields assigned below rather than the base call.
            if (activity == null)
                throw new ArgumentNullException("activity");
            if (mediaManager == null)
                throw new ArgumentNullException("mediaManager");
            if (eventNotifier == null)
                throw new ArgumentNullException("eventNotifier");

            this._activity = activity;
            // The handler ties this view model to the activity's PropertyChanged event for as long
            // as the activity raises it.
            this._activity.PropertyChanged += this._activity_PropertyChanged;
            this._mediaManager = mediaManager;
            this._eventNotifier = eventNotifier;

            // No CanExecute predicate is supplied to any command, so all five buttons stay enabled
            // whatever state the activity is in.
            this.OpenServiceManualCommand = new DelegateCommand(this.OpenServiceManual);
            this.OpenMaintenanceSopCommand = new DelegateCommand(this.OpenMaintenanceSop);
            this.TurnOffCommand = new DelegateCommand(this.TurnOffFan);
            this.TurnHalfPowerCommand = new DelegateCommand(this.TurnHalfPowerFan);
            this.TurnFullPowerCommand = new DelegateCommand(this.TurnFullPowerFan);
        }

        void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e) 
        {
            // Only the Checklist property is relayed, so other activity changes do not refresh any
            // property of this view model.
            if (e.PropertyName == nameof(FanTestActivity.Checklist))
                this.RaisePropertyChanged(nameof(this.IsDefaultButtonSelected));
        }

        public override Instruction Instruction
        {
            get
            {
                // Only the instruction states are expected while this view is shown. Any other
                // state throws.
                switch (this._activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                        return new Instruction(MoistureAnalyzerText.FanTestActivityInstruction);

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void OpenServiceManual()
        {
            // HasOpenServiceManual asks about the same key string, so the availability flag and
            // the open action refer to one document only while both strings match.
            this._mediaManager.OpenDocument("ServiceManualDocumentNumber");
        }

        public bool HasOpenServiceManual
        {
            get { return this._mediaManager.IsDocumentAvailable("ServiceManualDocumentNumber"); }
        }

        private void OpenMaintenanceSop()
        {
            // This key is paired with HasOpenMaintenanceSop in the same way as the service manual
            // key above.
            this._mediaManager.OpenDocument("MaintenanceSopDocumentNumber");
        }

        public bool HasOpenMaintenanceSop
        {
            get { return this._mediaManager.IsDocumentAvailable("MaintenanceSopDocumentNumber"); }
        }


        /// <summary>
        /// async void command handlers: connection loss goes to the notifier, and any other error
        /// is only logged.
        /// </summary>
        private async void TurnOffFan()
        {
            try
            {
                // The activity stores this task as CurrentTask before returning it, so awaiting it
                // here observes the same command the activity tracks for reset and cancellation.
                await this._activity.TurnOffFan();
            }
            catch (ConnectorException)
            {
                // ConnectorException is caught before the general Exception clause, so a lost
                // connection is published instead of being logged.
                this._eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception e)
            {
                new Logger().Error(e);
            }
        }

        private async void TurnHalfPowerFan()
        {
            try
            {
                // This handler has the same error handling as TurnOffFan; only the activity method
                // it awaits differs.
                await this._activity.TurnHalfPowerFan();
            }
            catch (ConnectorException)
            {
                this._eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception e)
            {
                new Logger().Error(e);
            }
        }
        private async void TurnFullPowerFan()
        {
            try
            {
                // This handler follows the same pattern, so a failure at full power is reported
                // the same way as at the other speeds.
                await this._activity.TurnFullPowerFan();
            }
            catch (ConnectorException)
            {
                this._eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception e)
            {
                new Logger().Error(e);
            }
        }
    }
}
