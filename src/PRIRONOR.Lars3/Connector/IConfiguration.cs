namespace PRIRONOR.Lars3.Connector
{
  /// <summary>
  /// Settings a connector needs before it can search for a device (see
  /// IConnector.RequiresConfiguration).
  /// </summary>
  public interface IConfiguration
  {
  }
}
