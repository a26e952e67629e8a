/*
 * Balance for the X_Precision family that overrides mode switching, unit lookup and inclination
 * reading with SICS commands. Mode switching sends a command, optionally polls the weight until
 * the balance is ready, then publishes the new device state to the event notifier.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.X_Precision
{
  public class Balance : TigrisBalances.Balance
  {
    public Balance(ISicsClient sicsClient, IBalanceModelDecomposer modelDecomposer, IEventNotifier eventNotifier, IBuiltInWeights builtInWeights, ICore core)
      : base(sicsClient, modelDecomposer, eventNotifier, builtInWeights, core)
    { }

    public override async Task SetBalanceModeAsync(BalanceMode mode, CancellationToken cancellationToken, bool waitForDeviceReady)
    {
      try
      {
        SicsCommand command = new StatusCommand(SicsClient, "XP0600", "I4");
        // The argument is 1 for Weigh and 0 for any other mode; the command may take up to 30
        // seconds.
        command.AddArgument(mode==BalanceMode.Weigh?1:0);
        command.TimeoutMs = 30000;
        await command.ExecuteAsync(cancellationToken);

        if (waitForDeviceReady)
        {
          IWeightSample weight;
          // When asked to wait, an SI weight is read every 200 ms until it is stable and not in
          // underload; if the weight never settles, only the token ends the loop.
          do
          {
            await Task.Delay(200, cancellationToken); //Polling every 200ms required

            cancellationToken.ThrowIfCancellationRequested();

            WeightCommand weightCommand = new WeightCommand(SicsClient, "SI", "S");

            weight = await weightCommand.ReadWeight(cancellationToken);
          } while (weight.LoadRange == LoadRange.Underload || !weight.IsStable);
        }
        // This 3-second pause runs whether or not readiness was awaited.
        await Task.Delay(3000, cancellationToken);
        EventNotifier.Publish(new DeviceStateInfoEvent{ DeviceState = LocalizationManager.Translate(mode.GetKey()) });
      }
      catch (System.Exception)
      {
        // Any failure, cancellation included, clears the published device state before the
        // exception is rethrown.
        EventNotifier.Publish(new DeviceStateInfoEvent { DeviceState = null });
        throw;
      }
    }

    public override async Task<Unit> GetUnitAsync(int index, CancellationToken cancellationToken)
    {
      Unit unit = Unit.Gram;
      ListReadCommand unitsListReadCommand = new ListReadCommand(SicsClient, data =>
      {
        if (data.Count != 3)
        {
          throw new ResponseParsingException();
        }
        // Index 0 and index 1 both take the unit id from the row whose second field is "0", and
        // the last such row wins; any other index, or no such row, returns Gram.
        if (index == 0 && data[1] == "0") // 0 is the main unit
        {
          unit = Converter.UnitFromId(int.Parse(data[2]));
        }
        if (index == 1 && data[1] == "0") // 0 is the main unit
        {
          unit = Converter.UnitFromId(int.Parse(data[2]));
        }
      }, "M21");
      await unitsListReadCommand.ExecuteAsync(cancellationToken);
      return unit;
    }

    public override async Task<InclinationState> GetInclinationState(CancellationToken cancellationToken)
    {
      try
      {
        return await base.GetInclinationState(cancellationToken);
      }
      catch (SyntaxErrorException)
      {
        return InclinationState.XP7NotSupported;
      }
      catch (System.Exception e) // found anomaly: XP7 returns I and not L when coming via the connector. This is caused by the filter of the connector.
      {
        if (e.Message.StartsWith("Command failed with status I"))
        {
          return InclinationState.EnvironmentMode;
        }
        return InclinationState.XP7NotSupported;
      }
    }

  }
}
