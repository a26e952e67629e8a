/*
 * Holds a subclass-supplied list of single-string device properties and reports unsaved data or
 * errors when any of them has some. Name starts as the localized CountersTitle text and NameKey
 * starts empty.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using System.Collections.Generic;
using System.Linq;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData
{
    public abstract class DevicePropertiesBaseList: ObservableObject, IDevicePropertiesBaseList, IUniqueExtension
    {
        public string Name { get; set; } = AquariusText.CountersTitle;
        public string NameKey { get; set; } = string.Empty;

        public abstract IReadOnlyList<SingleStringBaseDeviceProperty> List { get; }

        public bool HasUnsavedData
        {
            // An empty List yields false for this flag and for HasErrors.
            get { return List.Any(x => x.HasUnsavedData); }
        }

        public bool HasErrors
        {
            get { return List.Any(x => x.HasErrors); }
        }
    }
}
