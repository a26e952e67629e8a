/*
 * Queries a device's manufacturer, model name and serial number, each with cancellation. For a
 * connected or disconnecting trigger it can supply a user interaction, or a separate one for
 * leaving service mode, and it can execute an interaction.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Utility;

namespace PRIRONOR.Lars3
{
  public interface IDevice
  {
    Task<string> GetManufacturerAsync(CancellationToken cancellationToken);

    Task<string> GetModelNameAsync(CancellationToken cancellationToken);

    Task<string> GetSerialNumberAsync(CancellationToken cancellationToken);

    Task<UserInteraction> GetInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken);

    Task<UserInteraction> GetExitServiceModeInteractionAsync(
      InteractionTrigger trigger,
      CancellationToken cancellationToken);

    Task ExecuteInteractionAsync(InteractionTrigger trigger, UserInteraction interaction, CancellationToken cancellationToken);
  }
}
