/*
 * Holds a driver's description and installer path, and looks up drivers by type.
 */
namespace PRIRONOR.Lars3
{
  public interface IDriver
  {
    string Description { get; set; }

    string InstallerPath { get; set; }
  }


  public interface IDriverManager
  {
    IDriver GetDriver(string type);
  }
}
