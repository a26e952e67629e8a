/*
 * Lists the modules of one type. It asks a subclass for the module count, then for each module's
 * serial number, name, software version and DSM registration, and packs each into a ModuleData.
 * Subclasses supply all device access through the abstract members; Initialize is a no-op hook
 * they may override.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager
{
	public abstract class BaseModuleManager : IBaseModuleManager, IUniqueExtension
	{
		public virtual Task Initialize(CancellationToken cancellationToken)
		{
			return Task.FromResult(0);
		}

		/// <summary>
		/// Modules are numbered from 1. With a count of 3, indexes 1, 2 and 3 are queried in that
		/// order, each step awaited before the next, and the list keeps that order.
		/// </summary>
		public virtual async Task<ICollection<IModuleData>> GetModuleNamesAndSerialNumbersAsync(ModuleType moduleType, CancellationToken cancellationToken)
		{
			List<IModuleData> result = new List<IModuleData>();
			int numberOfModules = await GetNumberOfModules(moduleType, cancellationToken);
			// A zero or negative count returns an empty list with no further calls.
			if (numberOfModules < 1)
			{
				return result;
			}
			for (int i = 1; i <= numberOfModules; i++)
			{
				// The serial number is fetched first because the name, version and DSM lookups all
				// take it as input.
				string moduleSerialNumber = await GetModuleSerialNumberAsync(moduleType, i, cancellationToken);
				string moduleName = await GetModuleName(moduleType, i, moduleSerialNumber, cancellationToken);
				string softwareVersion = GetSoftwareVersion(moduleType, i, moduleSerialNumber);
				bool isDeviceInDsm = await IsDeviceInDsm(moduleType, moduleSerialNumber);
				result.Add(new ModuleData(moduleName, moduleSerialNumber, moduleType, i, isDeviceInDsm, softwareVersion));
			}
			return result;
		}

		protected abstract Task<int> GetNumberOfModules(ModuleType moduleType, CancellationToken cancellationToken);

		protected abstract Task<string> GetModuleName(ModuleType moduleType, int moduleNumber, string moduleSerialNumber, CancellationToken cancellationToken);

		public abstract string GetSoftwareVersion(ModuleType moduleType, int moduleNumber, string moduleSerialNumber);

		public abstract Task<string> GetModuleSerialNumberAsync(ModuleType moduleType, int moduleNumber, CancellationToken cancellationToken);

		public abstract Task<bool> IsDeviceInDsm(ModuleType moduleType, string serialNumber);
	}
}
