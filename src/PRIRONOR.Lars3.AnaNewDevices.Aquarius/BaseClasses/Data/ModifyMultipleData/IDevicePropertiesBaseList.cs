/*
 * Describes a named, change-notifying list of single-string device properties that reports whether
 * it has unsaved edits or validation errors.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData
{
    public interface IDevicePropertiesBaseList : INotifyPropertyChanged, IUniqueExtension
    {
        IReadOnlyList<SingleStringBaseDeviceProperty> List { get; }
        string Name { get; set; }
        string NameKey { get; set; }
        
        bool HasUnsavedData { get; }
        
        bool HasErrors { get; }
    }
}
