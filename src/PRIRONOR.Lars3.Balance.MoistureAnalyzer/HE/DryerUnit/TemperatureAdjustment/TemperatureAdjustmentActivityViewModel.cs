/*
 * Extends the shared temperature adjustment view model for HE models. It republishes the
 * activity's State changes under its own State property and replaces the failed instruction with
 * an end variant.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.DryerUnit.TemperatureAdjustment
{
    public class TemperatureAdjustmentActivityViewModel : global::PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.TemperatureAdjustment.TemperatureAdjustmentActivityViewModel
    {
        public TemperatureAdjustmentActivityViewModel(global::PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.TemperatureAdjustment.TemperatureAdjustmentActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
            // The activity also raises a State change when the fail option toggles, so this relay
            // updates State bindings on real state changes and on fail choices.
            activity.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(State))
                {
                    RaisePropertyChanged(nameof(State));
                }
            };
        }

        /// <summary>
        /// The activity's state; the view shows it in its upper part.
        /// </summary>
        public ChecklistActivityState State => _activity.State;

        /// <summary>
        /// The checklist the view shows in its lower part: this view model's own.
        /// </summary>
        public ChecklistActivityViewModel ChecklistViewModel => this;

        public override Instruction Instruction
        {
            get
            {
                // Checked before the base, so the base's own red failed text is never returned
                // here; the base's choice by state and model applies only when fail is unchecked.
                if (_activity.FailedOptionSelected)
                {
                    return new Instruction(MoistureAnalyzerText.TemperatureAdjustmentFailedEnd, InstructionCharacter.Red);
                }

                return base.Instruction;
            }
        }
    }
}
