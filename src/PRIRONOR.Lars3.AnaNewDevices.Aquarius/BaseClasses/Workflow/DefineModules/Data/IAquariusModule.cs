/*
 * Describes one module by model name, serial number and software version, with flags for system,
 * connection and DSM presence and for selection.
 */
using System.ComponentModel;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data
{
    public interface IAquariusModule : INotifyPropertyChanged
    {
        string ModelName { get; }

        string SerialNumber { get; }

        string SoftwareVersion { get; set; }
        bool IsInSystem { get; }

        bool IsConnected { get; }

        bool IsInDsm { get; }

        /// <summary>
        /// Apart from this property, SoftwareVersion is the only one with a setter.
        /// </summary>
        bool IsSelected { get; set; }
        bool IsMultipleSelectionAllowed { get; }

        bool IsMandatory { get; }
        bool IsEnabled { get; }
    }
}
