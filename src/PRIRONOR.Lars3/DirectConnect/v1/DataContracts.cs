namespace PRIRONOR.Lars3.DirectConnect.v1
{
  /// <summary>
  /// The device a direct connect service answers for, as the calibration program receives it. The
  /// hash code identifies the device in every later reply.
  /// </summary>
  public class ConnectedDeviceObject
  {
    public string DeviceHashcode { get; set; }

    public string SerialNumber { get; set; }

    public string Manufacturer { get; set; }

    public string ModelName { get; set; }

    public string UnitOfMeasure { get; set; }
  }

  /// <summary>
  /// The answer to a ping: what was sent to the device and what it answered.
  /// </summary>
  public class PingReplyObject
  {
    public string Command { get; set; }

    public string Answer { get; set; }
  }

  /// <summary>
  /// A request parameter of one text (the services read none of it).
  /// </summary>
  public class SingleStringParam
  {
  }
}
