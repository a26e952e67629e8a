/*
 * Exposes the door test activity to the view. Two commands forward to the activity's OpenDoor and
 * CloseDoor, and Instruction gives one instruction text for the Started, ReadyToFinish and
 * Finished states. Because both handlers are async void, each catches its own exceptions:
 * connector failures publish a ConnectionRequiredEvent through the event notifier, and anything
 * else is logged.
 */
namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Test.DoorTest
{
    using System;
    using Activity.Checklist;
    using Connector;
    using Logging;
    using Prism.Commands;
    using Style.Controls;

    /// <summary>
    /// View model for the door test activity.
    /// </summary>
    public class DoorTestActivityViewModel : ChecklistActivityViewModel
    {
        private readonly DoorTestActivity _activity;
        private readonly IEventNotifier _eventNotifier;

        public DelegateCommand OpenDoorCommand { get; }

        public DelegateCommand CloseDoorCommand { get; }

        public DoorTestActivityViewModel(DoorTestActivity activity, IEventNotifier eventNotifier)
            : base(activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            if (eventNotifier == null)
            {
                throw new ArgumentNullException(nameof(eventNotifier));
            }

            _activity = activity;
            _eventNotifier = eventNotifier;

            // Both commands are created without a can-execute predicate, so they stay enabled in
            // every activity state.
            OpenDoorCommand = new DelegateCommand(OpenDoor);
            CloseDoorCommand = new DelegateCommand(CloseDoor);
        }

        public override Instruction Instruction
        {
            get
            {
                // Any activity state other than the three listed makes this getter throw, so a
                // binding that reads Instruction in such a state fails.
                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                    case ChecklistActivityState.Finished:
                        return new Instruction(Properties.MoistureAnalyzerText.DoorTestActivityInstruction);

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// The handler is async void because a command invokes it, so nothing awaits it. Catching
        /// here keeps exceptions from escaping to the synchronization context.
        /// </summary>
        private async void OpenDoor()
        {
            try
            {
                await _activity.OpenDoor();
            }
            catch (ConnectorException)
            {
                // A lost connection is reported as an event for other parts to react to, rather
                // than being logged like other errors.
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception e)
            {
                new Logger().Error(e);
            }
        }

        /// <summary>
        /// Same error handling as OpenDoor, applied to closing the door.
        /// </summary>
        private async void CloseDoor()
        {
            try
            {
                await _activity.CloseDoor();
            }
            catch (ConnectorException)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception e)
            {
                new Logger().Error(e);
            }
        }
    }
}
