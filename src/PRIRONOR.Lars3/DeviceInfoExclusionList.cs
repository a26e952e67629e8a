using System.Collections.Generic;

namespace PRIRONOR.Lars3
{
  /// <summary>
  /// Display names of menu groups and items the loaded device hides from the menu.
  /// </summary>
  public class DeviceInfoExclusionList : IDeviceInfoExclusionList
  {
    private readonly List<string> _exclusions = new List<string>();

    public List<string> GetDeviceInfoExclusionList()
    {
      return _exclusions;
    }

    public void AddExclusion(string exclusion)
    {
      _exclusions.Add(exclusion);
    }

    public void ClearAllExclusions()
    {
      _exclusions.Clear();
    }
  }
}
