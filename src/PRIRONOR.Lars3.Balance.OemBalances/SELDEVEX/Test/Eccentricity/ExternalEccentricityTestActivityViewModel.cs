/*
 * Drives the external eccentricity test screen and hides its SOP procedures link. Reset asks for
 * confirmation when the activity has unsaved data. After a reset it refreshes the bound values
 * once at once, then again after the activity signals that its defaults were restored. That signal
 * travels through the two wait flags on the activity.
 */
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity;
using PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Test.Eccentricity;
using Prism.Interactivity.InteractionRequest;
using System;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test;

namespace PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Test.Eccentricity
{
    public class ExternalEccentricityTestActivityViewModel : EccentricityBaseTestActivityViewModel
    {
        public override bool SopTestProceduresLinkVisible => false;

        public ExternalEccentricityTestActivityViewModel(ExternalEccentricityTestActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
        }

        /// <summary>
        /// Because this method is async void, its exceptions cannot reach a caller, so they are
        /// logged here; the confirmation callback logs its own.
        /// </summary>
        protected override async void Reset()
        {
            try {
                if (Activity.HasUnsavedData) {
                    CancelConfirmationRequest.Raise(new Prism.Interactivity.InteractionRequest.Confirmation(Prism.Interactivity.InteractionRequest.Confirmation.ConfirmationMode.YesNo) {
                        Title = PRIRONOR.Lars3.Properties.Text.CancelConfirmationTitle,
                        Content = PRIRONOR.Lars3.Properties.Text.CancelConfirmationMessage
                    }, async r => {
                        try {
                            // Nothing is reset when the user declines the confirmation.
                            if (r.Confirmed) {
                                Activity.Reset();
                                ResetToModelValues();
                                await ResetToModelValuesAgain();
                            }
                        }
                        catch (Exception e) {
                            Logger.Error(e);
                        }
                    });
                }
                else {
                    Activity.Reset();
                    ResetToModelValues();
                    await ResetToModelValuesAgain();
                }
            }
            catch (Exception e) {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// This marks a wait in progress. If the activity has not already reported restored
        /// defaults, a thread-pool thread spins until ResetSettingsToDefault clears
        /// WaitForResetDefaults and then refreshes the values again. Either way the "not required"
        /// flag is cleared at the end, ready for the next reset.
        /// </summary>
        private async Task ResetToModelValuesAgain()
        {
            ((ExternalEccentricityTestActivity)Activity).WaitForResetDefaults = true;
            if (!((ExternalEccentricityTestActivity)Activity).WaitForResetDefaultsNotRequired)
            {
                await Task.Run(() =>
                {
                    do {
                    } while (((ExternalEccentricityTestActivity)Activity).WaitForResetDefaults);
                    ResetToModelValues();
                });
            }
            ((ExternalEccentricityTestActivity)Activity).WaitForResetDefaultsNotRequired = false;
        }
    }
}
