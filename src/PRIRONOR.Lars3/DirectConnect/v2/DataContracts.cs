using System.IO;

namespace PRIRONOR.Lars3.DirectConnect.v2
{
  /// <summary>
  /// Names the device a configuration is asked for by its hash code.
  /// </summary>
  public class MiracalConfigParam
  {
    public string DeviceHashcode { get; set; }
  }

  /// <summary>
  /// Header of a reply to the calibration program: the device's hash code, the date of the reply
  /// and a status code (empty when there is nothing to report).
  /// </summary>
  public class MiracalReplyHeader
  {
    public string DeviceHashcode { get; set; }

    public string TimeStamp { get; set; }

    public string StatusCode { get; set; }
  }

  /// <summary>
  /// A reply with a file: a configuration, a test result.
  /// </summary>
  public class MiracalMessageReply
  {
    public MiracalReplyHeader Header { get; set; }

    public Stream DataStream { get; set; }
  }

  /// <summary>
  /// A test order (an XML document) the calibration program sends to the device.
  /// </summary>
  public class TestOrderMessage
  {
    public Stream TestOrderStream { get; set; }
  }

  /// <summary>
  /// The reply to a test order.
  /// </summary>
  public class TestOrderMessageReply
  {
    public MiracalReplyHeader replyObject { get; set; }
  }

  /// <summary>
  /// Names the test order whose results are asked for.
  /// </summary>
  public class MiracalTestResultMessageInput
  {
    public string TestOrderID { get; set; }
  }
}
