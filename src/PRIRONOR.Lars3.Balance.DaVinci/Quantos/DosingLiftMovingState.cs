namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <summary>
    /// Steps of the dosing lift test, shown by the blinking images.
    /// </summary>
    public enum DosingLiftMovingState
    {
        Ready,
        Running,
        VialRequested,
        VialNotAllowed,
        Error
    }
}
