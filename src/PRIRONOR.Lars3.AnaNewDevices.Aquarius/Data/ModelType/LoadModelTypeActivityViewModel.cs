/*
 * Wraps LoadModelTypeActivity for the view. It hides the reset button and supplies the
 * select-model instruction. While the activity is in its Error state, it maps ErrorDetails to an
 * error message: DeviceNotInDsm and DeviceDoesNotMatchDsmEntry each get their own text. Each time
 * the single string property reports a change, it has Proceed re-evaluate whether it can run.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModelType;
using PRIRONOR.Lars3.Style.Controls;
using System.ComponentModel;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ModelType
{
    /// <summary>
    /// ViewModel for Load Model Type activity
    /// </summary>
    public class LoadModelTypeActivityViewModel : LoadModelTypeBaseActivityViewModel
    {
        /// <summary>
        /// A typed reference is needed to read ErrorDetails, which LoadModelTypeActivity declares.
        /// </summary>
        private readonly LoadModelTypeActivity _activity;

        /// <inheritdoc/>
        public override bool HasResetButton => false;

        /// <inheritdoc/>
        protected override string InstructionText => AquariusText.SelectModelTypeInstruction;

        /// <inheritdoc/>
        public override Instruction Instruction
        {
            get
            {
                // Outside the Error state, and for other error details, the base instruction
                // applies.
                if (_activity.State == ModifyDataState.Error)
                {
                    if (_activity.ErrorDetails == LoadModelTypeErrorDetails.DeviceNotInDsm)
                    {
                        return new Instruction(
                        AquariusText.DeviceDoesNotExistInDsm,
                        InstructionCharacter.Error);
                    }

                    if (_activity.ErrorDetails == LoadModelTypeErrorDetails.DeviceDoesNotMatchDsmEntry)
                    {
                        return new Instruction(
                        AquariusText.DeviceDoesNotMatchDsmEntry,
                        InstructionCharacter.Error);
                    }

                    // Other details, such as None (set when initialization throws), keep the base
                    // instruction.
                    return base.Instruction;
                }

                return base.Instruction;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadModelTypeActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The activity which contains the data.</param>
        public LoadModelTypeActivityViewModel(LoadModelTypeActivity activity)
            : base(activity)
        {
            _activity = activity;
            // Subscribed once at construction, to the SingleStringProperty exposed at that moment.
            SingleStringProperty.PropertyChanged += SingleStringProperty_PropertyChanged;
        }

        private void SingleStringProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Lets the Proceed button query CanExecute again whenever the selected value changes.
            ProceedCommand.RaiseCanExecuteChanged();
        }
    }
}
