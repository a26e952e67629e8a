/*
 * Names three password reset stages, with implicit values 0, 1 and 2 in declared order.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Tools.PasswordReset
{
    public enum PasswordResetState
    {
        EnterRequestCode,
        ReadyToFinish,
        Finished
    }
}
