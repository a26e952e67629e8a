/*
 * Builds a per-module copy of a template property list: each template property is recreated with
 * the given module number, so edits to one module's copy touch neither the template nor another
 * module. The list raises its own change notification whenever any copied property changes, and
 * AllSelected reads or sets the Selected flag of every copy.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData
{
    /// <summary>
    /// A list of device properties to be modified.
    /// </summary>
    public class DevicePropertiesList : DevicePropertiesBaseList, IDevicePropertiesList
    {
        private readonly List<SingleStringBaseDeviceProperty> _propertiesList;

        public override IReadOnlyList<SingleStringBaseDeviceProperty> List => _propertiesList;

        public DevicePropertiesList(IReadOnlyList<SingleStringBaseDeviceProperty> list, int moduleNumber = 1, IModuleData moduleData = null)
        {
            var newList = new List<SingleStringBaseDeviceProperty>();

            foreach (var property in list)
            {
                // Enum properties are recreated as SingleEnumDeviceProperty; every other kind
                // becomes SingleStringDeviceProperty with the same address and address method.
                if (property is SingleEnumDeviceProperty)
                {
                    newList.Add(new SingleEnumDeviceProperty((DeviceEnumBaseProperty) property.DeviceProperty,
                        property.PropertyAddress, property.PropertyAddressMethod, moduleNumber));
                }

                else
                {
                    newList.Add(new SingleStringDeviceProperty(property.DeviceProperty, property.PropertyAddress,
                        property.PropertyAddressMethod, moduleNumber));
                }
            }

            _propertiesList = newList;
            ModuleData = moduleData;

            foreach (var propertyData in _propertiesList)
            {
                // Subscribed on the copies, not the template, so only edits to this list's own
                // properties reach its listeners.
                propertyData.PropertyChanged += Data_PropertyChanged;
            }
        }

        public IModuleData ModuleData { get; }

        public bool AllSelected
        {
            // True for an empty list, since All over no items is true.
            get => List.All(counter => counter.Selected);
            set
            {
                foreach (var counter in List)
                {
                    counter.Selected = value;
                }
            }
        }

        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Data_PropertyChanged));
        }
    }
}
