/*
 * Presents the store-results activity to the view. It exposes the current and chosen modes, plus
 * an instruction and a button label derived from the activity's State, and offers a command that
 * forwards to the activity's Proceed. The constructor subscribes to the activity's
 * PropertyChanged, and each activity change re-raises the list, the actual mode, the instruction
 * and the label so bindings read them again. NewMode is kept through GetProperty and SetProperty,
 * and it is registered against the activity under the same name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using BalanceText = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.StoreResultsOnOff
{
    /// <summary>
    /// View model for the store-results page; NewMode is synced to the activity through
    /// RegisterProperty.
    /// </summary>
    public class StoreResultsOnOffActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private readonly StoreResultsOnOffActivity _activity;

        /// <summary>
        /// Builds a new list on every read, containing Deactivate and Activate in enum order.
        /// </summary>
        public IList<StoreResultsOnOffActivity.ActivateDeactivateModes> ActivateDeactivateList
        {
            get { return Enum.GetValues(typeof(StoreResultsOnOffActivity.ActivateDeactivateModes)).Cast<StoreResultsOnOffActivity.ActivateDeactivateModes>().ToList(); }
        }

        /// <summary>
        /// Built in the constructor with CanProceed as its CanExecute check.
        /// </summary>
        public DelegateCommand ProceedCommand { get; }

        public StoreResultsOnOffActivity.ActivateDeactivateModes ActualMode => _activity.ActualMode;


        public StoreResultsOnOffActivity.ActivateDeactivateModes NewMode
        {
            get { return GetProperty(() => NewMode); }
            set
            {
                SetProperty(() => NewMode, value);
                // This notification is raised on every set, even when the value is unchanged.
                RaisePropertyChanged(() => NewMode);
            }
        }

        public Instruction Instruction
        {
            get
            {
                // Working shares its text with ReadyToFinish and Finished, so the stored-value
                // text already shows while the device write is in flight. A state outside the five
                // listed throws from this getter.
                switch (_activity.State)
                {
                    case StoreResultsOnOffState.ReadyState:
                        return new Instruction(NineFocusText.StoreResultOnDeviceInstruction,
                            NineFocusText.CLickNextToStore);

                    case StoreResultsOnOffState.ErrorState:
                        return new Instruction(NineFocusText.NotPossibleToStoreTheValue,
                            BalanceText.ClickFinishInstruction, InstructionCharacter.Error);

                    case StoreResultsOnOffState.FinishedState:
                    case StoreResultsOnOffState.ReadyToFinishState:
                    case StoreResultsOnOffState.WorkingState:
                        return new Instruction(NineFocusText.ValueStoredToTheDevice,
                            BalanceText.ClickFinishInstruction);

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Proceed is blocked only during the device write; the Error state still allows
        /// proceeding.
        /// </summary>
        public bool CanProceed()
        {
            return (_activity.State != StoreResultsOnOffState.WorkingState);
        }

        public string ProceedLabel
        {
            get
            {
                // Error falls to the default, so the label reads Next there, although the next
                // Proceed from Error finishes the activity.
                switch (_activity.State)
                {
                    case StoreResultsOnOffState.FinishedState:
                    case StoreResultsOnOffState.ReadyToFinishState:
                        return Text.Finish;

                    default:
                        return Text.Next;
                }
            }
        }

        public StoreResultsOnOffActivityViewModel(StoreResultsOnOffActivity activity)
        {
            _activity = activity;

            // The lambda awaits the local Proceed, which swallows exceptions, so none escape
            // through the command.
            ProceedCommand = new DelegateCommand(async () => await Proceed(), CanProceed);

            _activity.PropertyChanged += ActivityOnPropertyChanged;

            // The name passed is nameof(NewMode), which matches the activity's NewMode property.
            RegisterProperty<StoreResultsOnOffActivity.ActivateDeactivateModes>(_activity, nameof(NewMode));
        }

        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is not checked, so any change on the activity refreshes all four
            // derived properties.
            RaisePropertyChanged(()=>ActivateDeactivateList);
            RaisePropertyChanged(()=>ActualMode);
            RaisePropertyChanged(() => Instruction);
            RaisePropertyChanged(() => ProceedLabel);
        }

        /// <summary>
        /// Errors from the activity, such as the throw for unhandled states, are swallowed here.
        /// </summary>
        private async Task Proceed()
        {
            try
            {
                await _activity.Proceed();
            }
            catch (Exception)
            {
                //ignore
            }
        }

        public string Name => _activity.Name;
    }
}
