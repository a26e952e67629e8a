/*
 * Presents a SetToShippingModeActivity to the view: the instruction, button label and mode-picker
 * visibility are computed on each read from the activity's State, and ProceedCommand forwards to
 * the activity's Proceed. Any property change on the activity re-raises all five state-derived
 * properties, so bindings re-read them after each step. The chosen mode is registered against the
 * activity under the name ShippingMode, which the activity reads at Start to choose between the
 * activation path and the exit path. For example, Start with Activate moves to AwaitingActivation,
 * after which the label reads Finish and the picker hides.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Data.SetToShippingMode
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using PRIRONOR.Lars3.Style.Controls;
    using Prism.Commands;
    using Prism.Interactivity.InteractionRequest;
    using Properties = PRIRONOR.Lars3.Properties;

    /// <summary>
    /// Defines the <see cref="SetToShippingModeActivityViewModel" />.
    /// </summary>
    public class SetToShippingModeActivityViewModel : ValidatableObservableObject, IViewModel
    {
        /// <summary>
        /// Set once in the constructor; every state-derived property below reads its State on each
        /// access rather than caching it.
        /// </summary>
        private readonly SetToShippingModeActivity _activity;
        #region Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name => this._activity.Name;

        /// <summary>
        /// Gets a value indicating whether the transport mode must be shown for selection
        /// </summary>
        public bool ShowSetTransportMode => this._activity.State == SetToShippingModeState.Start;

        /// <summary>
        /// Defines all the options available in the DropDownList combobox.
        /// </summary>
        public IList<SetToShippingModeActivity.ActivateDeactivateModes> ActivateDeactivateList =>
            Enum.GetValues(typeof(SetToShippingModeActivity.ActivateDeactivateModes))
                .Cast<SetToShippingModeActivity.ActivateDeactivateModes>()
                .ToList();

        /// <summary>
        /// Gets the proceed command.
        /// </summary>
        /// <value>The proceed command.</value>
        public DelegateCommand ProceedCommand { get; }

        /// <summary>
        /// The mode for the shipping
        /// </summary>
        public SetToShippingModeActivity.ActivateDeactivateModes ShippingMode
        {
            get { return this.GetProperty<SetToShippingModeActivity.ActivateDeactivateModes>(nameof(this.ShippingMode)); }
            set
            {
                // Stores the value through the registration made in the constructor, then raises
                // the change explicitly as well.
                this.SetProperty(nameof(this.ShippingMode), value);
                RaisePropertyChanged(nameof(ShippingMode));
            }
        }

        /// <summary>
        /// Gets the instruction presented to the user.
        /// </summary>
        /// <value>The instruction.</value>
        public Instruction Instruction
        {
            get
            {
                // AwaitingActivation and ActivationStarted show the same text with the lock
                // character, so the prompt stays the same while the device write is awaited; any
                // unlisted state yields an empty instruction.
                switch (this._activity.State)
                {
                    case SetToShippingModeState.Start:
                        return new Instruction(PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties.CellulaText
                            .SetToShippingModeInstruction);
                    case SetToShippingModeState.AwaitingActivation:
                        return new Instruction(
                            PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties.CellulaText.SetToShippingModeFinalInstruction,
                            PRIRONOR.Lars3.Style.Controls.InstructionCharacter.Lock);
                    case SetToShippingModeState.ActivationStarted:
                        return new Instruction(
                            PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties.CellulaText.SetToShippingModeFinalInstruction,
                            PRIRONOR.Lars3.Style.Controls.InstructionCharacter.Lock);
                    case SetToShippingModeState.ActivationFailed:
                        return new Instruction(
                            PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties.CellulaText.SetToShippingModeFail,
                            PRIRONOR.Lars3.Style.Controls.InstructionCharacter.Error);
                    case SetToShippingModeState.AwaitingExitByUser:
                        return new Instruction(PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties.CellulaText.ClickFinishToEndTask);
                    default:
                        return new Instruction(string.Empty);
                }
            }
        }

        /// <summary>
        /// Determines whether this instance [can proceed].
        /// </summary>
        /// <returns><c>true</c> if this instance [can proceed]; otherwise, <c>false</c>.</returns>
        public bool CanProceed()
        {
            // Only ActivationStarted, the window while the property write is awaited, disables the
            // command; ActivationFailed and AwaitingExitByUser stay enabled so the user can
            // finish.
            return this._activity.State != SetToShippingModeState.ActivationStarted;
        }

        /// <summary>
        /// Gets the proceed label.
        /// </summary>
        /// <value>The proceed label.</value>
        public string ProceedLabel
        {
            get
            {
                // Next only before the mode is chosen; from AwaitingActivation on, the one
                // remaining press performs the write or finishes, so the label reads Finish.
                switch (this._activity.State)
                {
                    case SetToShippingModeState.Start:
                        return Properties.Text.Next;
                    default:
                        return Properties.Text.Finish;
                }
            }
        }
        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SetToShippingModeActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The Activity</param>
        public SetToShippingModeActivityViewModel(SetToShippingModeActivity activity)
        {
            this._activity = activity;

            // The async lambda awaits Proceed below, which swallows any exception from the
            // activity, including the ArgumentOutOfRangeException it throws for an unknown state,
            // so no exception escapes the command.
            this.ProceedCommand = new DelegateCommand(async () => await this.Proceed(), this.CanProceed);
            this._activity.PropertyChanged += this.ActivityOnPropertyChanged;
            // Registers ShippingMode against the activity by name; the activity's own default is
            // Deactivate, so pressing Next without a pick leads to AwaitingExitByUser.
            this.RegisterProperty<SetToShippingModeActivity.ActivateDeactivateModes>(this._activity, nameof(this.ShippingMode));
        }

        /// <summary>
        /// Ignores which property changed: any notification from the activity re-raises all five,
        /// which is what refreshes the instruction, label and picker after each Proceed.
        /// </summary>
        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ActivateDeactivateList));
            RaisePropertyChanged(nameof(ShippingMode));
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ProceedLabel));
            RaisePropertyChanged(nameof(ShowSetTransportMode));
        }

        private async Task Proceed()
        {
            try
            {
                await this._activity.Proceed();
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
