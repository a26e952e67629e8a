/*
 * Narrows the shared system overview to generator-electrode modules: the module types to show and
 * the connected module types to show are both the single GeneratorElectrode type, and device data
 * is wrapped in SingleModuleFunctionalTestDevices, which is initialized before the base receives
 * it.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data;
using System.Collections.Generic;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.DefineModules.Data
{
	public class GeneratorElectrodeFunctionalTestSystemOverview : SystemOverviewBase, IGeneratorElectrodeFunctionalTestSystemOverview
	{
		/// <summary>
		/// Builds a fresh one-element list on every read, so a caller that changes the result does
		/// not affect later reads.
		/// </summary>
		protected override List<ModuleType> ModuleTypesToShow
		{
			get
			{
				return new List<ModuleType>
				{
					ModuleType.GeneratorElectrode,
				};
			}
		}

		protected override List<ModuleType> ConnectedModuleTypesToShow
		{
			get
			{
				// Delegates to ModuleTypesToShow, so it also yields a new list each time and
				// always matches the shown module types.
				return ModuleTypesToShow;
			}
		}

		public GeneratorElectrodeFunctionalTestSystemOverview(ICore core, IArmService armService, IConnectedModuleManager moduleManager, IDeviceCommunication deviceCommunication)
			: base (core, armService, moduleManager, deviceCommunication)
		{}

		protected override IAquariusDevices GetAquariusDevices(IEnumerable<Device> systemDevices, Dictionary<ModuleType, IList<IModuleData>> connectedModules, IList<ModuleType> moduleTypesToShow, IList<ModuleType> connectedModuleTypesToShow)
		{
			// Initialize runs before returning, so the base always receives a devices object that
			// is ready to use.
			var devices = new SingleModuleFunctionalTestDevices(systemDevices, connectedModules, moduleTypesToShow, connectedModuleTypesToShow);
			devices.Initialize();
			return devices;
		}
	}
}
