/*
 * Lists named states for a shipping-mode flow; the enum defines no transitions between them.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Data.SetToShippingMode
{
    public enum SetToShippingModeState
    {
        /// <summary>
        /// Start is the first member, so it is the default value.
        /// </summary>
        Start,
        AwaitingActivation,
        ActivationStarted,
        ActivationFailed,
        AwaitingExitByUser,
    }
}
