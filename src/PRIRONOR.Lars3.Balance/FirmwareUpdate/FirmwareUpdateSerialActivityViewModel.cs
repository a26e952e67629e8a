/*
 * Adapts the firmware update view model to the serial activity so that a missing serial port turns
 * the start step into a warning with a finish action. While the activity is NotStarted,
 * Instruction shows the no-port warning or the activity's own instruction text. In that state
 * Proceed either finishes or calls UpdateAsync, and CanProceed is forced true when no port exists.
 * In every other state all three defer to the base class.
 */
using System;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.BaseClasses.FirmwareUpdate;
using PRIRONOR.Lars3.FirmwareUpdate;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Balance.Properties;


namespace PRIRONOR.Lars3.Balance.FirmwareUpdate
{
    public class FirmwareUpdateSerialActivityViewModel : FirmwareUpdateBaseActivityViewModel
    {
        /// <summary>
        /// Typed reference used to read the serial-specific ErrorState alongside State.
        /// </summary>
        private readonly FirmwareUpdateSerialActivity _activity;
        public override Instruction Instruction
        {
            get
            {
                if (_activity.State == FirmwareUpdaterState.NotStarted)
                {
                    if (_activity.ErrorState == ErrorState.NoSerialPorts)
                        return new Instruction(Text.NoComPortdetected, InstructionCharacter.Warning);

                    return new Instruction(_activity.Instruction);
                }
                return base.Instruction;
            }
        }

        public FirmwareUpdateSerialActivityViewModel(FirmwareUpdateSerialActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
            // The base constructor has already received activity before this check runs.
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }

            _activity = activity;
        }

        protected override async void Proceed()
        {
            // Without a serial port, Proceed ends the activity instead of trying an update that
            // has no interface to use.
            if (_activity.State == FirmwareUpdaterState.NotStarted)
            {
                if (_activity.ErrorState == ErrorState.NoSerialPorts)
                {
                    _activity.Finish();
                }
                else
                {
                    await _activity.UpdateAsync();
                }
            }
            else
            {
                base.Proceed();
            }
        }

        protected override bool CanProceed()
        {
            // This keeps the finish action enabled with no port, whatever the base class would
            // decide.
            if (_activity.State == FirmwareUpdaterState.NotStarted && _activity.ErrorState == ErrorState.NoSerialPorts)
            {
                return true;
            }

            return base.CanProceed();
        }
    }
}
