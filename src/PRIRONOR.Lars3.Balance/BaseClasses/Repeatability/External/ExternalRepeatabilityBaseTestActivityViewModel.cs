using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.External
{
    /// <summary>
    /// View model of the external repeatability test: the test weight and tolerance fields, the
    /// weighing instructions and the Undo and tare commands.
    /// </summary>
    public class ExternalRepeatabilityBaseTestActivityViewModel : RepeatabilityBaseTestActivityViewModel
    {
        public ExternalRepeatabilityBaseTestActivityViewModel(ExternalRepeatabilityBaseTestActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
            if (UnitMethods.IsSupported(DisplayUnit))
            {
                RegisterProperty<Weight, string>(activity.RepeatTestSettings, nameof(RepeatabilityBaseSettings.TestWeight),
                    str => WeightInputValidation.FromString(str, DisplayUnit),
                    weight => weight?.ToString(DisplayUnit));
                RegisterProperty<Weight, string>(activity.RepeatTestSettings, nameof(RepeatabilityBaseSettings.Tolerance),
                    str => WeightInputValidation.FromString(str, DisplayUnit),
                    weight => weight?.ToString(DisplayUnit, true));
            }

            UndoCommand = new Prism.Commands.DelegateCommand(() => ExternalActivity.Undo(), () => ExternalActivity.CanUndo());
            ConfirmTareWeightCommand = new Prism.Commands.DelegateCommand(() => ExternalActivity.ConfirmTareWeight());
        }

        protected ExternalRepeatabilityBaseTestActivity ExternalActivity => (ExternalRepeatabilityBaseTestActivity)Activity;

        public Prism.Commands.DelegateCommand UndoCommand { get; }

        public Prism.Commands.DelegateCommand ConfirmTareWeightCommand { get; }

        public string TestWeight
        {
            get { return GetProperty<string>(); }
            set
            {
                SetProperty(value);
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        public string Tolerance
        {
            get { return GetProperty<string>(); }
            set
            {
                SetProperty(value);
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The weighings are shown once the settings are confirmed.
        /// </summary>
        public virtual bool MeasurementsVisible => !SettingsVisible && Activity.State != RepeatabilityState.SwitchingMode;

        public override Instruction Instruction
        {
            get
            {
                var errorInstruction = InstructionErrorState;
                if (errorInstruction != null)
                {
                    return errorInstruction;
                }

                var settings = ExternalActivity.ExternalRepeatTestSettings;
                switch (Activity.State)
                {
                    case RepeatabilityState.AwaitingTareWeight:
                    case RepeatabilityState.AwaitingTareWeightTakeoverRequest:
                        return new Instruction(string.Format(Text.PlaceTestWeightCenterPan, settings.TareWeight.ToString(DisplayUnit, true), DisplayUnit.LocaleInvariantAbbreviation()), Text.ConfirmWithNextInstruction);
                    case RepeatabilityState.AwaitingLoad:
                    case RepeatabilityState.AwaitingWeightTakeoverRequest:
                        return new Instruction(string.Format(Text.PlaceTestWeightCenterPan, settings.TestWeight.ToString(DisplayUnit, true), DisplayUnit.LocaleInvariantAbbreviation()), Text.ClickNextToTakeWeightInstruction);
                    case RepeatabilityState.AwaitingUnload:
                    case RepeatabilityState.AwaitingEmptyTakeoverRequest:
                        return new Instruction(Text.RemoveTestWeightInstruction);
                    default:
                        return base.Instruction;
                }
            }
        }

        public override bool CanProceed()
        {
            switch (Activity.State)
            {
                case RepeatabilityState.AwaitingTareWeightTakeoverRequest:
                case RepeatabilityState.AwaitingWeightTakeoverRequest:
                case RepeatabilityState.AwaitingEmptyTakeoverRequest:
                    return true;
                default:
                    return base.CanProceed();
            }
        }

        /// <summary>
        /// Besides the base steps: confirms the tare weight and takes the weighings.
        /// </summary>
        protected override void Proceed()
        {
            switch (Activity.State)
            {
                case RepeatabilityState.AwaitingTareWeightTakeoverRequest:
                    ExternalActivity.ConfirmTareWeight();
                    break;
                case RepeatabilityState.AwaitingWeightTakeoverRequest:
                case RepeatabilityState.AwaitingEmptyTakeoverRequest:
                    Activity.TakeWeight();
                    break;
                default:
                    base.Proceed();
                    break;
            }
        }

        protected override void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base._activity_PropertyChanged(sender, e);
            if (e.PropertyName == nameof(RepeatabilityBaseTestActivity.State))
            {
                UndoCommand?.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(MeasurementsVisible));
            }
        }
    }
}
