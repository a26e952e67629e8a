using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.FirmwareChecker;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.DefineModules.Data
{
    /// <summary>
    /// system overview implementation of ISystemOverview for maintenance create report
    /// </summary>
    public class SingleModuleMaintenanceSystemOverview : SingleModuleSystemOverviewBase, ISingleModuleMaintenanceSystemOverview
    {
        /// <summary>
		/// Creates an instance of  system overview 
		/// </summary>
		/// <param name="moduleList">Reference to module list</param>
		/// <param name="core">Reference to core</param>
		/// <param name="armService">Reference to arm service</param>
		/// <param name="moduleManager">The module manager instance</param>
		/// <param name="deviceCommunication">The device communication object</param>
        /// <param name="firmwareChecker">The firmware checker object</param>
        public SingleModuleMaintenanceSystemOverview(ISingleModuleMaintenanceModuleList moduleList, ICore core, IArmService armService, IConnectedModuleManager moduleManager, IDeviceCommunication deviceCommunication, IFirmwareChecker firmwareChecker)
            : base(moduleList, core, armService, moduleManager, deviceCommunication, firmwareChecker)
        {
        }
    }
}
