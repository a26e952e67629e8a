using System;

namespace PRIRONOR.Lars3.DSM.Arm.V1
{
  /// <summary>
  /// An entry of a device's service history in the database; File names the stored document.
  /// </summary>
  public class ServiceEvent
  {
    public string CustomerId { get; set; }

    public string SerialNumber { get; set; }

    public string EventName { get; set; }

    public string File { get; set; }

    public string DocumentLocation { get; set; }

    public bool Result { get; set; }

    public string TechnicianId { get; set; }

    public DateTime TimeStamp { get; set; }
  }
}
