namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <summary>
    /// Steps of the sample changer test.
    /// </summary>
    public enum MovingState
    {
        Idle,
        Ready,
        Running,
        VialRequested,
        TestRunning,
        TestOkay,
        TestError,
        Error
    }
}
