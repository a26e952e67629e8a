/*
 * Contract for an extension exposing a List of device property lists that callers can change in
 * place.
 */
using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters
{
    public interface IDeviceProperties : IUniqueExtension
    {
        List<IDevicePropertiesList> DeviceProperties {get; }
    }
}
