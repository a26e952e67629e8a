namespace PRIRONOR.Lars3
{
  /// <summary>
  /// Marks a class that a device container registers for the interfaces it implements, with one
  /// instance shared by everything that resolves it while the device is loaded.
  /// </summary>
  public interface ISharedExtension
  {
  }

  /// <summary>
  /// Marks a class that a device container registers for the interfaces it implements, with a new
  /// instance for each resolution.
  /// </summary>
  public interface IUniqueExtension
  {
  }
}
