/*
 * Runs the closing step of a maintenance as a two-press state machine. Initialization loads the
 * checklist from the injected closing steps list. The first Proceed marks the activity Started and
 * disconnects the instrument if the core reports a connection. The second Proceed sets a Passed
 * result and signals completion. State changes go out as property change notifications, so a view
 * model can switch its prompt, button label and checklist visibility.
 */
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.ClosingSteps
{
    public abstract class ClosingStepsBaseActivity : BaseActivity
    {
        private readonly IClosingStepsList _closingStepsList;
        private readonly ICore _core;
        private readonly IDeviceCommunication _deviceCommunication;

        private IEnumerable<IChecklistItem> _items;
        /// <summary>
        /// Starts at Initialize, and OnInitializeAsync moves it to Initialized; Proceed does
        /// nothing while the state is still Initialize.
        /// </summary>
        private ClosingStepsActivityState _state = ClosingStepsActivityState.Initialize;

        public override string Name
        {
            get
            {
                return AquariusText.ClosingStepsTitle;
            }
        }

        /// <summary>
        /// Null until OnInitializeAsync has run, because _items is assigned only there.
        /// </summary>
        public IEnumerable<IChecklistItem> ItemList
        {
            get
            {
                return this._items;
            }
        }

        public ClosingStepsActivityState State
        {
            get
            {
                return this._state;
            }

            set
            {
                // Only a real change raises PropertyChanged, so setting the same state twice sends
                // one notification.
                if (value != this._state)
                {
                    this._state = value;
                    this.RaisePropertyChanged(nameof(this.State));
                }
            }
        }

        public ClosingStepsBaseActivity(IClosingStepsList closingStepsList, ICore core, IDeviceCommunication deviceCommunication)
        {
            if (closingStepsList == null)
            {
                throw new ArgumentNullException(nameof(closingStepsList));
            }

            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            if (deviceCommunication == null)
            {
                throw new ArgumentNullException(nameof(deviceCommunication));
            }

            this._closingStepsList = closingStepsList;
            this._core = core;
            this._deviceCommunication = deviceCommunication;
        }

        protected override Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            this.State = ClosingStepsActivityState.Initialize;

            // Read once per initialization; with an implementation such as ClosingStepsList, which
            // builds new items on each read, a re-initialized activity gets fresh, unanswered
            // items.
            this._items = this._closingStepsList.Checklist;

            this.State = ClosingStepsActivityState.Initialized;

            return base.OnInitializeAsync(cancellationToken);
        }

        public virtual async void Proceed()
        {
            switch (this.State)
            {
                case ClosingStepsActivityState.Initialized:
                    // Set before the disconnect is awaited, so listeners switch to the finishing
                    // prompt at once, and a Proceed that arrives during the disconnect already
                    // takes the Started branch.
                    this.State = ClosingStepsActivityState.Started;

                    try
                    {
                        // Disconnect is attempted only for a connected core; if it fails, the
                        // state still stays Started and the next Proceed still passes.
                        if (this._core.CoreState == PRIRONOR.Lars3.CoreState.Connected)
                        {
                            await this._deviceCommunication.DisconnectAsync(this.CancellationTokenSource.Token);
                        }
                    }
                    catch
                    {
                        //Ignore Any Exceptions 
                    }
                    break;

                case ClosingStepsActivityState.Started:
                    this.Result = ExecutorResult.Passed;

                    this.RaiseCompleted();
                    break;
            }
        }
    }
}
