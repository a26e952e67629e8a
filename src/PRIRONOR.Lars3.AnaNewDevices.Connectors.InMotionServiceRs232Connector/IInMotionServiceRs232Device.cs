namespace PRIRONOR.Lars3.AnaNewDevices.Connectors.InMotionServiceRs232Connector
{
    /// <summary>
    /// The device of an InMotion instrument reached through the InMotion service over RS-232.
    /// </summary>
    public interface IInMotionServiceRs232Device : IDevice
    {
    }
}
