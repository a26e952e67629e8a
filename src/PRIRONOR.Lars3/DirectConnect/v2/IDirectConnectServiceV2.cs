using System.Threading.Tasks;
using PRIRONOR.Lars3.DirectConnect.v1;

namespace PRIRONOR.Lars3.DirectConnect.v2
{
  /// <summary>
  /// The requests of the calibration program that a device's direct connect service answers. A
  /// refused request throws a System.ServiceModel.FaultException with the error code.
  /// </summary>
  public interface IDirectConnectServiceV2
  {
    Task<ConnectedDeviceObject> GetConnectedDeviceObject();

    Task<MiracalMessageReply> GetTestLoadConfiguration(MiracalConfigParam configurationObject);

    Task<MiracalMessageReply> GetElectricalConfiguration(MiracalConfigParam configurationObject);

    Task<TestOrderMessageReply> SendTestOrder(TestOrderMessage testOrder);

    Task<MiracalMessageReply> DiscardTestOrder(SingleStringParam testOrder);

    Task<MiracalMessageReply> GetTestResults(MiracalTestResultMessageInput testResult);

    Task<PingReplyObject> Ping();
  }
}
