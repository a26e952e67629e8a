namespace PRIRONOR.Lars3.DSM.Arm.V1
{
  /// <summary>
  /// A kind of document the database files with a device.
  /// </summary>
  public class ServiceDocumentType
  {
    public int Id { get; set; }

    public string Name { get; set; }
  }
}
