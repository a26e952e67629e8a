namespace PRIRONOR.Lars3.AnaNewDevices.Connectors.InMotionServiceUsbConnector
{
    /// <summary>
    /// The device of an InMotion instrument reached through the InMotion service over USB; one instance is shared
    /// while the device is loaded.
    /// </summary>
    public interface IInMotionServiceUsbDevice : IDevice, ISharedExtension
    {
    }
}
