namespace PRIRONOR.Lars3.DSM.PsdFile.V1
{
  /// <summary>
  /// A file of the file service: its name and its content, Base64 text encrypted by the ARM
  /// service (IArmService.Decrypt reverses it).
  /// </summary>
  public class PsdFileData
  {
    public string FileName { get; set; }

    public string FileData { get; set; }
  }
}
