using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PRIRONOR.Lars3
{
  /// <summary>
  /// The additional device information of the loaded device.
  /// </summary>
  public class AdditionalInfoDictionaries : IAdditionalInfoDictionaries
  {
    private readonly ObservableCollection<Dictionary<string, object>> _dictionaries = new ObservableCollection<Dictionary<string, object>>();

    public ObservableCollection<Dictionary<string, object>> GetAdditionalInfoDictionaries()
    {
      return _dictionaries;
    }

    public void AddAdditionalInfoDictionary(Dictionary<string, object> dictionaryEntry)
    {
      _dictionaries.Add(dictionaryEntry);
    }

    public void ClearAllDictionaries()
    {
      _dictionaries.Clear();
    }
  }
}
