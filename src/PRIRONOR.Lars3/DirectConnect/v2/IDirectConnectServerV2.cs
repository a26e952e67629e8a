namespace PRIRONOR.Lars3.DirectConnect.v2
{
  /// <summary>
  /// The server the calibration program calls into: it hands the program's requests to the
  /// started service.
  /// </summary>
  public interface IDirectConnectServerV2
  {
    /// <summary>
    /// From now on the requests go to this service.
    /// </summary>
    void StartService(IDirectConnectServiceV2 service);

    /// <summary>
    /// Requests are no longer taken if this service is the started one.
    /// </summary>
    void StopService(IDirectConnectServiceV2 service);

    /// <summary>
    /// Answers the requests still running with a fault of this reason.
    /// </summary>
    void SendFaultException(string reason);
  }
}
