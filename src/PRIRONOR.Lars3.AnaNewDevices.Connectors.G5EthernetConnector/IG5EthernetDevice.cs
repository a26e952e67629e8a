namespace PRIRONOR.Lars3.AnaNewDevices.Connectors.G5EthernetConnector
{
    /// <summary>
    /// The device of an instrument reached through the G5 Ethernet connector; one instance is shared while the
    /// device is loaded.
    /// </summary>
    public interface IG5EthernetDevice : IDevice, ISharedExtension
    {
    }
}
