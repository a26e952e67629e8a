using System.Collections.Generic;

namespace PRIRONOR.Lars3.DeviceInfo
{
  /// <summary>
  /// What the program knows about one device family: how to connect to it, which models it
  /// covers, which menu it offers and which classes make up its device container.
  /// </summary>
  public interface IDeviceInfo
  {
    /// <summary>
    /// The name of the device info; the one named "Default" gives the menu while no device is
    /// loaded.
    /// </summary>
    string Name { get; }

    IEnumerable<IConnectorInfo> ConnectorInfos { get; }

    IEnumerable<ISupportedModel> SupportedModels { get; }

    /// <summary>
    /// Menu groups left after the user's skills were applied; none means the user may not use the
    /// device.
    /// </summary>
    IEnumerable<IGroup> Groups { get; }

    /// <summary>
    /// Items that can be started by name but are shown in no menu group.
    /// </summary>
    IEnumerable<IItem> UnGroupedItems { get; }

    /// <summary>
    /// The activity started (sticky) when the device is loaded, or null.
    /// </summary>
    IItem DefaultItem { get; }

    IEnumerable<IToolInfo> ToolInfos { get; }

    /// <summary>
    /// Namespaces whose ISharedExtension and IUniqueExtension classes join the device container,
    /// in order; a name ending in ".*" also takes the namespaces below it. For the same interface
    /// a later namespace overrides an earlier one.
    /// </summary>
    IEnumerable<string> ExtensionNamespaces { get; }

    /// <summary>
    /// Sets value to the device info's parameter of that name and returns true; leaves it as it is
    /// and returns false when the device info has no such parameter.
    /// </summary>
    bool TryReadParameter(string name, ref string value);
  }

  /// <summary>
  /// A connector (full type name) able to reach the device, with the parameters it needs, e.g.
  /// VID and PID of a USB device.
  /// </summary>
  public interface IConnectorInfo
  {
    string Type { get; }

    bool HasParameter(string name);

    /// <summary>
    /// Throws KeyNotFoundException when the parameter is not given.
    /// </summary>
    string GetParameter(string name);
  }

  /// <summary>
  /// A model name (as the device database and the device report it) the device info covers.
  /// </summary>
  public interface ISupportedModel
  {
    string Name { get; }
  }

  /// <summary>
  /// A menu group; DisplayName is a translation key.
  /// </summary>
  public interface IGroup
  {
    string DisplayName { get; }

    IEnumerable<IItem> Items { get; }
  }

  /// <summary>
  /// A menu item: Class is "Activity", "Executable" or "Tool", Type the full type name and
  /// DisplayName a translation key.
  /// </summary>
  public interface IItem
  {
    string Class { get; }

    string Type { get; }

    string DisplayName { get; }
  }

  /// <summary>
  /// A tool (full type name) offered in the miscellaneous menu group.
  /// </summary>
  public interface IToolInfo
  {
    string Type { get; }

    string DisplayName { get; }
  }
}
