/*
 * Provides a system overview for a single-module setup, where the user picks one module type and
 * only the matching module list stays visible. Initialize caches whether the firmware is V2 or
 * above, runs the base initialization, and creates TerminalModule from the instrument's "Terminal"
 * module info when one exists. GetAquariusDevices builds the device model that the base class
 * presumably keeps as AquariusDevices. The SelectedModuleType setter changes visibility on those
 * module lists. With pre-V2 firmware, choosing Burette keeps the DDrive list visible too.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.FirmwareChecker;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data
{
  public abstract class SingleModuleSystemOverviewBase : SystemOverviewBase, ISingleModuleSystemOverviewBase
  {
    #region Fields
    private ModuleType _selectedModuleType;
    /// <summary>
    /// Set by Initialize; until then it is false, so a selection made earlier is treated as pre-V2
    /// firmware.
    /// </summary>
    private bool _firmwareIsV2AndAbove;

    private readonly IConnectedModuleManager _moduleManager;
    /// <summary>
    /// Source of the selectable module types exposed by ModuleTypeList.
    /// </summary>
    private readonly ISingleModuleFunctionalTestModuleBaseList _moduleList;
    private readonly IFirmwareChecker _firmwareChecker;

    #endregion


    #region Properties

    public IEnumerable<ModuleType> ModuleTypeList
    {
      get { return _moduleList.ModuleTypeList; }
    }

    public IAquariusModule TerminalModule
    {
      get; private set;
    }

    public ModuleType SelectedModuleType
    {
      get { return _selectedModuleType; }
      set
      {
        // Setting the current value again skips both the visibility update and the change
        // notification.
        if (value == _selectedModuleType)
          return;

        _selectedModuleType = value;
        // Visibility is updated before RaisePropertyChanged, so handlers already see the new list
        // visibility.
        UpdateSelectedModule(value);
        RaisePropertyChanged();

      }
    }



    /// <summary>
    /// Builds a new six-entry list on each read, so callers can modify it without affecting later
    /// reads.
    /// </summary>
    protected override List<ModuleType> ModuleTypesToShow
    {
      get { return new List<ModuleType>()
                   {
                      ModuleType.DSens,
                      ModuleType.Burette,
                      ModuleType.DPump,
                      ModuleType.Terminal,
                      ModuleType.DDrive,
                      ModuleType.GeneratorElectrode
                   };}
    }

    protected override List<ModuleType> ConnectedModuleTypesToShow
    {
      // Reuses the getter above, so connected modules are filtered by the same six types in a
      // fresh list.
      get { return ModuleTypesToShow; }
    }
    #endregion


    #region Construction
    public SingleModuleSystemOverviewBase(ISingleModuleFunctionalTestModuleBaseList moduleList, ICore core, PRIRONOR.Lars3.DSM.Arm.V1.IArmService armService, IConnectedModuleManager moduleManager, IDeviceCommunication deviceCommunication, IFirmwareChecker firmwareChecker)
      : base(core, armService, moduleManager, deviceCommunication)
    {
      if (firmwareChecker == null) throw new ArgumentNullException("firmwareChecker");

      _moduleList = moduleList;
      _moduleManager = moduleManager;
      _firmwareChecker = firmwareChecker;
    }

    public override async Task Initialize(CancellationToken cancellationToken)
    {
      // The firmware result is stored before the base initialization runs, and
      // UpdateSelectedModule reads it later.
      _firmwareIsV2AndAbove = await _firmwareChecker.FirmwareIsV2AndAbove(cancellationToken);
      await base.Initialize(cancellationToken);

      // Matches the exact name "Terminal" and takes the first match. If none is found,
      // TerminalModule keeps its previous value, which is null on a first call.
      var terminalInfo = _moduleManager.InstrumentInfo.ModuleInfos.FirstOrDefault(x => x.Name == "Terminal");
      if(terminalInfo != null)
        TerminalModule = new SingleModuleFunctionalTestModule(ModuleType.Terminal, terminalInfo.Name, terminalInfo.SerialNumber, terminalInfo.SoftwareVersion, false, true, false, false);
    }
    #endregion


    /// <summary>
    /// The devices object is initialized here before being returned to the caller.
    /// </summary>
    protected override IAquariusDevices GetAquariusDevices(IEnumerable<Device> systemDevices, Dictionary<ModuleType, IList<IModuleData>> connectedModules, IList<ModuleType> moduleTypesToShow, IList<ModuleType> connectedModuleTypesToShow)
    {
      var devices = new SingleModuleDevices(systemDevices, connectedModules, moduleTypesToShow, connectedModuleTypesToShow);
      devices.Initialize();
      return devices;
    }


    /// <summary>
    /// Example: with pre-V2 firmware and Burette selected, both the Burette and DDrive lists are
    /// visible. With V2 or later, only Burette is visible. For any other type, only the matching
    /// list is visible.
    /// </summary>
    private void UpdateSelectedModule(ModuleType selectedModuleType)
    {
      foreach (IModuleList list in AquariusDevices.Modules)
      {
        list.IsVisible = list.ModuleType == selectedModuleType || (!_firmwareIsV2AndAbove && selectedModuleType == ModuleType.Burette && list.ModuleType == ModuleType.DDrive);
      }
    }
  }
}
