/*
 * Holds the identity of one module as returned by the module manager; all values except
 * SoftwareVersion are fixed at construction.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager
{
	public class ModuleData : IModuleData
	{
		public string Name { get; }

		public string SerialNumber { get; }

		public ModuleType ModuleType { get; }

		public int ModuleNumber { get; }

		public bool IsInDsm { get; }

		public string SoftwareVersion { get; set; }

		public ModuleData(string name, string serialNumber, ModuleType moduleType, int moduleNumber = 1, bool isInDsm = false, string softwareVersion = "")
		{
			Name = name;
			SerialNumber = serialNumber;
			ModuleType = moduleType;
			ModuleNumber = moduleNumber;
			IsInDsm = isInDsm;
			SoftwareVersion = softwareVersion;
		}

		/// <summary>
		/// Creates a placeholder for a module type with an empty name and serial, module number 1,
		/// not in DSM, and an empty software version.
		/// </summary>
		public ModuleData(ModuleType moduleType)
			: this("", "", moduleType)
		{
		}
	}
}
