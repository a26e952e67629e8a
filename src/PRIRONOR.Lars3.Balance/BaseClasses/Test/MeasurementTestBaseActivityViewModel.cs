using System;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using Prism.Interactivity.InteractionRequest;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Test
{
    /// <summary>
    /// Common base of the eccentricity, linearity, repeatability and sensitivity view models:
    /// the activity's name, the services, the reset with its confirmation and the error handling
    /// of the Proceed steps.
    /// </summary>
    public abstract class MeasurementTestBaseActivityViewModel : ValidatableObservableObject, IViewModel
    {
        protected static readonly ILogger Logger = new Logger();

        private readonly BaseActivity _testActivity;

        protected MeasurementTestBaseActivityViewModel(BaseActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            _testActivity = activity;
            EventNotifier = eventNotifier;
            MediaManager = mediaManager;
            CancelConfirmationRequest = new InteractionRequest<IConfirmation>();
        }

        protected IEventNotifier EventNotifier { get; }

        protected IMediaManager MediaManager { get; }

        public string Name => _testActivity.Name;

        public InteractionRequest<IConfirmation> CancelConfirmationRequest { get; }

        /// <summary>
        /// Resets the activity (the Reset of its own kind).
        /// </summary>
        protected abstract void ResetActivity();

        /// <summary>
        /// With unsaved data the user confirms the reset first.
        /// </summary>
        protected virtual void Reset()
        {
            if (_testActivity.HasUnsavedData)
            {
                CancelConfirmationRequest.Raise(
                    new Confirmation(Confirmation.ConfirmationMode.YesNo)
                    {
                        Title = PRIRONOR.Lars3.Properties.Text.CancelConfirmationTitle,
                        Content = PRIRONOR.Lars3.Properties.Text.CancelConfirmationMessage,
                    },
                    r =>
                    {
                        if (r.Confirmed)
                        {
                            ResetActivity();
                            ResetToModelValues();
                        }
                    });
            }
            else
            {
                ResetActivity();
                ResetToModelValues();
            }
        }

        /// <summary>
        /// Runs a Proceed step: a cancel is ignored, a lost connection asks for the connection,
        /// any other failure is logged.
        /// </summary>
        protected async Task RunProceedStepAsync(Func<Task> step)
        {
            try
            {
                await step();
            }
            catch (OperationCanceledException)
            {
            }
            catch (ConnectorException)
            {
                EventNotifier?.Publish(new ConnectionRequiredEvent());
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }
    }
}
