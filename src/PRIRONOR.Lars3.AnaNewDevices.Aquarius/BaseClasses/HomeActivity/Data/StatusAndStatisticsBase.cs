/*
 * Builds the observable list of counters shown for the connected modules. Initialize clears
 * CountersList, initializes the module manager, then takes each counter group that a derived class
 * supplies through Counters. For each group, InitializeCounters creates one property list per
 * module and per template list. UpdateCounterValues then fills those lists from the device, and
 * the results are appended in group order.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data
{
	public abstract class StatusAndStatisticsBase : ObservableObject, IStatusAndStatisticsBase
	{
		private readonly IConnectedModuleManager _moduleManager;
		private readonly IDeviceCommunication _deviceCommunication;

		public ObservableCollection<IDevicePropertiesList> CountersList { get; } = new ObservableCollection<IDevicePropertiesList>();

		/// <summary>
		/// Supplied by derived classes; each entry gives a name text id and the template property
		/// lists to copy for every module.
		/// </summary>
		protected abstract List<IStatusAndStatisticsCounters> Counters { get; }

		public StatusAndStatisticsBase(IConnectedModuleManager moduleManager, IDeviceCommunication deviceCommunication)
		{
			if (moduleManager == null)
			{
				throw new ArgumentNullException("moduleManager");
			}

			if (deviceCommunication == null)
			{
				throw new ArgumentNullException("deviceCommunication");
			}

			_moduleManager = moduleManager;
			_deviceCommunication = deviceCommunication;
		}

		public virtual async Task Initialize(CancellationToken cancellationToken)
		{
			// Clearing first lets a repeated Initialize rebuild the list instead of appending
			// duplicates.
			CountersList.Clear();

			// The module manager is initialized before InitializeCounters asks it for module names
			// and serial numbers.
			await _moduleManager.Initialize(cancellationToken);

			foreach (IStatusAndStatisticsCounters counters in Counters)
			{
				// Every group is looked up for the Terminal module type.
				ObservableCollection<IDevicePropertiesList> moduleCounters = await InitializeCounters(ModuleType.Terminal, counters.NameTextId, counters.DeviceProperties, cancellationToken);
				await UpdateCounterValues(moduleCounters, cancellationToken);
				foreach (IDevicePropertiesList moduleCounter in moduleCounters)
				{
					CountersList.Add(moduleCounter);
				}
			}

			RaisePropertyChanged("Initialize");
		}

		protected async Task<ObservableCollection<IDevicePropertiesList>> InitializeCounters(ModuleType moduleType, string nameKey, List<IDevicePropertiesList> devicePropertiesList, CancellationToken cancellationToken)
		{
			string name = LocalizationManager.Translate(nameKey);

			ICollection<IModuleData> availableModules = await _moduleManager.GetModuleNamesAndSerialNumbersAsync(moduleType, cancellationToken);
			int numberOfModules = availableModules.Count;
			// The numbering runs across all modules and template lists, starting at 1; for
			// example, 2 modules with 3 lists each are numbered 1 to 6.
			int moduleCounter = 1;

			ObservableCollection<IDevicePropertiesList> moduleCounters = new ObservableCollection<IDevicePropertiesList>();
			// With no template lists the result is empty, even when modules are available.
			if (devicePropertiesList.Count > 0)
			{
				foreach (IModuleData module in availableModules)
				{
					foreach (IDevicePropertiesList propertyList in devicePropertiesList)
					{
						PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData.DevicePropertiesList modulePropertyList = new PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData.DevicePropertiesList(propertyList.List, moduleCounter++, module);
						modulePropertyList.NameKey = nameKey;
						// With several modules, the serial number is appended to tell their lists
						// apart; a single module keeps just the translated name.
						if (numberOfModules > 1)
						{
							modulePropertyList.Name = name + " " + module.SerialNumber;
						}
						else if (numberOfModules == 1)
						{
							modulePropertyList.Name = name;
						}

						moduleCounters.Add(modulePropertyList);
					}
				}
			}

			return moduleCounters;
		}

		protected async Task UpdateCounterValues(ObservableCollection<IDevicePropertiesList> moduleCounters, CancellationToken cancellationToken)
		{
			foreach (IDevicePropertiesList moduleCounter in moduleCounters)
			{
				// Each entry must be a SingleStringBaseDeviceProperty, because the foreach casts
				// it outside the try.
				foreach (SingleStringBaseDeviceProperty property in moduleCounter.List)
				{
					// A failed read or update is swallowed, so that property keeps its old value
					// and the loop continues; Reset runs only after a successful update.
					try
					{
						property.UpdateCurrentValueFromDevice(await _deviceCommunication.GetProperty(cancellationToken, property.PropertyAddress));
						property.Reset();
					}
					catch
					{
					}
				}
			}
		}
	}
}
