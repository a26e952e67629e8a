/*
 * Keeps a list of exclusion strings that can be read, added to or cleared.
 */
using System.Collections.Generic;

namespace PRIRONOR.Lars3
{
  public interface IDeviceInfoExclusionList
  {

    List<string> GetDeviceInfoExclusionList();
    void AddExclusion(string exclusion);
    void ClearAllExclusions();  
  }
}
