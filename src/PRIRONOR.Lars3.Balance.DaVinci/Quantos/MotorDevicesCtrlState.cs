namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <summary>
    /// State of the motor devices (dosing lift, pin, sample changer) driven by MotorDevicesCtrl.
    /// </summary>
    public enum MotorDevicesCtrlState
    {
        Idle,
        Initialized,
        Ready,
        Running,
        Error,
        WrongParameter,
        HighestPositionReached,
        LowestPositionReached,
        VialRequested,
        VialNotAllowed,
        TestRunning,
        TestPassed,
        TestFailed
    }
}
