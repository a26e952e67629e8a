namespace PRIRONOR.Lars3.DSM.Arm.V1
{
  /// <summary>
  /// The technician signed in to the database.
  /// </summary>
  public class UserInformation
  {
    public string TechnicianID { get; set; }
  }
}
