/*
 * Gives access to the current device context: the DSM record, the device, its info, an exclusion
 * list and additional info held as key-value dictionaries. ClosingHandler can only be set, and
 * takes a cancelable async callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DeviceInfo;
using PRIRONOR.Lars3.Utility;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace PRIRONOR.Lars3
{
  public interface IContext
  {
    IDsmDevice DsmDevice { get; }

    IDevice Device { get; }

    IDeviceInfo DeviceInfo { get; }

    IDeviceInfoExclusionList DeviceInfoExclusionList { get; }

    IAdditionalInfoDictionaries AdditionalInfoDictionaries { get; }

    Func<CancellationToken, Task> ClosingHandler { set; }
  }

  public interface IAdditionalInfoDictionaries
  {
    ObservableCollection<Dictionary<string, object>> GetAdditionalInfoDictionaries();

    void AddAdditionalInfoDictionary(Dictionary<string, object> dictionaryEntry);

    void ClearAllDictionaries();
  }
}
