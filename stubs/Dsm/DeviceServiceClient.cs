// Stand-in for the client of the device database's (DSM) device service: the settings of the
// automatic weighing devices (checkweighers), kept in memory by DSM device id. Compiled into the
// program (see PRIRONOR.Lars3.csproj).
using System.Collections.Concurrent;
using System.ServiceModel;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.DSM.Device
{
  /// <summary>
  /// Reads an automatic weighing device's settings from the stand-in server's table.
  /// </summary>
  public class DeviceServiceClient
  {
    /// <summary>
    /// The server's automatic weighing devices by DSM device id.
    /// </summary>
    public static ConcurrentDictionary<int, AutomaticWeighingDevice> AutomaticWeighingDevices { get; } = new ConcurrentDictionary<int, AutomaticWeighingDevice>();

    /// <summary>
    /// The settings of the device; a device the server does not know is refused with a fault.
    /// </summary>
    public Task<AutomaticWeighingDevice> GetAutomaticWeighingDeviceAsync(int deviceId)
    {
      if (!AutomaticWeighingDevices.TryGetValue(deviceId, out var device))
        throw new FaultException("No automatic weighing device with id " + deviceId);
      return Task.FromResult(device);
    }
  }

  /// <summary>
  /// Settings of an automatic weighing device.
  /// </summary>
  public class AutomaticWeighingDevice
  {
    public MassUnitOfMeasure MassUnitOfMeasure { get; set; }
  }

  /// <summary>
  /// The mass unit an automatic weighing device weighs in.
  /// </summary>
  public enum MassUnitOfMeasure
  {
    Grams,
    Kilograms,
    Pounds,
    Ounces,
    Grains,
    UsTons,
    LongTons
  }
}
