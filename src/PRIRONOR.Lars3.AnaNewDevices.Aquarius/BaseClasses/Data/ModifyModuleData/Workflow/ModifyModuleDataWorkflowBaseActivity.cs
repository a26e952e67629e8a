using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Defined;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyModuleData.Workflow
{
    /// <summary>
    /// Modifies data of the modules defined for a workflow. The data can only be written to a
    /// defined module that is also connected; when one is not, the step ends in error with
    /// <see cref="SelectedModuleNotConnected"/> set.
    /// </summary>
    public abstract class ModifyModuleDataWorkflowBaseActivity : ModifyModuleDataBaseActivity
    {
        private readonly IConnectedModuleManager _connectedModuleManager;
        private readonly IDefinedBaseModuleManager _moduleManager;

        /// <summary>
        /// Gets whether a defined module is not connected.
        /// </summary>
        public bool SelectedModuleNotConnected { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModifyModuleDataWorkflowBaseActivity"/> class.
        /// </summary>
        protected ModifyModuleDataWorkflowBaseActivity(IDeviceProperties propertyList, IConnectedModuleManager connectedModuleManager, IDefinedBaseModuleManager moduleManager,
            ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService)
            : base(propertyList, moduleManager, core, deviceCommunication, recordService, armService)
        {
            if (connectedModuleManager == null) throw new ArgumentNullException(nameof(connectedModuleManager));
            _connectedModuleManager = connectedModuleManager;
            _moduleManager = moduleManager;
        }

        /// <summary>
        /// Lists the defined modules and checks that each is connected.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            await _connectedModuleManager.Initialize(cancellationToken);
            var connected = await _connectedModuleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType, cancellationToken);
            var defined = await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType, cancellationToken);
            if (defined.Any(module => connected.All(c => c.SerialNumber != module.SerialNumber)))
            {
                SelectedModuleNotConnected = true;
                State = ModifyMultipleDataState.Error;
            }
        }
    }
}
