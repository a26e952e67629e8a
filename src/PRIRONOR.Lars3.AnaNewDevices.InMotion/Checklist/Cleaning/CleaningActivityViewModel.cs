/*
 * Drives the cleaning checklist screen. It shows one fixed cleaning instruction, starts or
 * finishes the activity when the user proceeds, and turns connection failures into a
 * ConnectionRequiredEvent. It also exposes a command and a flag for the cleaning SOP document,
 * which the media manager looks up by key.
 */
using System;
using Prism.Commands;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.Cleaning
{
    public class CleaningActivityViewModel : ChecklistActivityViewModel
    {
        #region Fields

        private readonly ChecklistActivity _activity;
        private readonly IEventNotifier _eventNotifier;
        private readonly IMediaManager _mediaManager;

        #endregion

        public DelegateCommand OpenSopLinkCommand { get; }

        #region Constructor

        /// <summary>
        /// Throws ArgumentNullException for any null dependency.
        /// </summary>
        public CleaningActivityViewModel(ChecklistActivity activity, IMediaManager mediaManager,
            IEventNotifier eventNotifier)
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

            if (mediaManager == null)
            {
                throw new ArgumentNullException(nameof(mediaManager));
            }

            _activity = activity;
            _eventNotifier = eventNotifier;
            _mediaManager = mediaManager;
            OpenSopLinkCommand = new DelegateCommand(OpenSopLink);
        }

        #endregion

        public override Instruction Instruction
        {
            get
            {
                // Started, SwitchingMode and ReadyToFinish all share the same instruction; any
                // other state, such as AwaitingStart, throws ArgumentOutOfRangeException.
                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.SwitchingMode:
                    case ChecklistActivityState.ReadyToFinish:
                        return new Instruction(InMotionText.InMotionCleaningInstruction);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// This method is async void, so every failure is handled here. Cancellation is ignored. A
        /// ConnectorException, such as the one CleaningActivity.Finish throws while the core is
        /// disconnected, publishes a request for a connection. Anything else is logged. States
        /// other than AwaitingStart and ReadyToFinish do nothing.
        /// </summary>
        public override async void Proceed()
        {
            try
            {
                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                        await _activity.StartAsync();
                        break;
                    case ChecklistActivityState.ReadyToFinish:
                        await _activity.Finish();
                        break;
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (ConnectorException)
            {
                _eventNotifier.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception exception)
            {
                new Logger().Error(exception);
            }
        }

        private void OpenSopLink()
        {
            // The document is opened by this key, the same one HasSopLink checks.
            _mediaManager.OpenDocument("CleaningSOPDocumentNumber");
        }

        /// <summary>
        /// Tells the view whether the media manager has the SOP document for this key.
        /// </summary>
        public bool HasSopLink =>
            _mediaManager.IsDocumentAvailable("CleaningSOPDocumentNumber");

    }
}
