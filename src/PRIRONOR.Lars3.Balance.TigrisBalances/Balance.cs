/*
 * Drives the balance's operating and service modes over SICS commands and reports the current mode
 * to listeners. Version queries go through the cached identifier list of the base class, so only
 * the first of the three lookups can reach the device. Mode detection relies on the serial-number
 * read failing in service mode. Setting the mode writes XP0600, can wait for a stable in-range
 * reading, pauses, and then publishes the translated mode name as a DeviceStateInfoEvent. When
 * setting or reading the mode fails inside its try block, a null device state is published before
 * the exception is rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.TigrisBalances
{
   public class Balance : ModularBalance, ISharedExtension
   {
      /// <summary>
      /// Kept here as well as handed to the base so this class can publish DeviceStateInfoEvent
      /// itself.
      /// </summary>
      readonly IEventNotifier _eventNotifier;

      public Balance(ISicsClient sicsClient, IBalanceModelDecomposer modelDecomposer, IEventNotifier eventNotifier, IBuiltInWeights builtInWeights, ICore core)
         : base(sicsClient, modelDecomposer, eventNotifier, builtInWeights, core)
      {
         _eventNotifier = eventNotifier;
      }

      public override async Task<Tuple<string, string>[]> GetSoftwareVersionListAsync(CancellationToken cancellationToken)
      {
         // Read one after another; a component the device does not report yields a null version in
         // its tuple.
         var versionBridge = await GetBridgeSoftwareVersionAsync(cancellationToken);
         var versionTerminal = await GetTerminalSoftwareVersionAsync(cancellationToken);
         var versionOption = await GetOptionSoftwareVersionAsync(cancellationToken);

         var result = new[]
         {
            new Tuple<string, string>("Bridge", versionBridge),
            new Tuple<string, string>("Terminal", versionTerminal),
            new Tuple<string, string>("Option", versionOption),
         };
         return result;
      }

      /// <summary>
      /// Gibt einen Wert zurück, der Auskunft darüber gibt, ob die ORC mittels Diagnose-Modus bzw.
      /// manuell in den Service-Modus geschalten werden muss, bevor ein gekoppeltes Bedientmodul
      /// angelernt bzw. gelöscht werden kann.
      /// </summary>
      public override async Task<bool> IsManualSwitchingToServiceModeRequired(CancellationToken cancellationToken)
      {
         // Service-Modus schmeißt bei Lesen der Seriennummer eine Exception.
         // Deshalb genügt es, wenn die Seriennummer planmäßig kommt.
         try
         {
            await GetSerialNumberAsync(cancellationToken);
            // Reached only if the serial number came back; the Type4 unlock must also succeed for
            // the method to return false.
            await ((ISicsProcessor)base.SicsClient).UnlockCommandSet(cancellationToken, CommandSet.Type4);
            return false;
         }
         catch (Exception)
         {
            // Any failure of either call, cancellation included, is reported as manual switching
            // being required.
            return true;
         }
      }

      public override async Task SetBalanceModeAsync(BalanceMode mode, CancellationToken cancellationToken, bool waitForDeviceReady)
      {
         try
         {
            var cmd = new StatusCommand(SicsClient, "XP0600", "I4")
            {
               TimeoutMs = 30000,
            };
            // ServiceMode sends 1; every other mode sends 0.
            cmd.AddArgument(mode == BalanceMode.ServiceMode ? 1 : 0);
            await cmd.ExecuteAsync(cancellationToken, useInterlock: true);

            if (waitForDeviceReady)
            {
               Weighing.IWeightSample ws;
               do
               {
                  // Polls every 200 ms until a reading is both stable and not over range; apart
                  // from that, only cancellation ends the loop.
                  await Task.Delay(200, cancellationToken);
                  cancellationToken.ThrowIfCancellationRequested();
                  ws = await new WeightCommand(SicsClient).ReadWeight(cancellationToken);
               } while (ws.LoadRange == Weighing.LoadRange.OverRange || !ws.IsStable);
            }

            // This fixed 3 s pause runs whether or not the readiness wait ran.
            await Task.Delay(3000, cancellationToken);
            _eventNotifier.Publish(new DeviceStateInfoEvent() { DeviceState = Localization.LocalizationManager.Translate(Localization.EnumToTranslatableKey.GetKey(mode)) });
         }
         catch (Exception)
         {
            // Clears the published state so listeners drop the mode text of an earlier call, then
            // rethrows the original exception.
            _eventNotifier.Publish(new DeviceStateInfoEvent() { DeviceState = null });
            throw;
         }
      }

      public override async Task<BalanceMode> GetBalanceModeAsync(CancellationToken cancellationToken)
      {
         // Service-Modus schmeißt bei Lesen der Seriennummer eine Exception.
         await GetSerialNumberAsync(cancellationToken);

         // A failing serial-number read above propagates without the null-state event; only
         // failures inside this try publish it.
         BalanceMode result;
         try
         {
            // Int 0  = Operating mode (default mode), PipeLineConnected
            //     1  = Software-Service_mode,          PipeLineDisconnected
            var rd = new SingleIntReadCommand(SicsClient, "XP0600");
            var value = await rd.ExecuteAsync(cancellationToken, useInterlock: true);
            // Any nonzero value, not only 1, maps to ServiceMode.
            result = value == 0 ? BalanceMode.OperatingMode : BalanceMode.ServiceMode;
         }
         catch (SyntaxErrorException)
         {
            // A syntax error on this read counts as operating mode and, unlike other failures,
            // still leads to the state event below.
            result = BalanceMode.OperatingMode;
         }
         catch (Exception)
         {
            _eventNotifier.Publish(new DeviceStateInfoEvent() { DeviceState = null });
            throw;
         }

         _eventNotifier.Publish(new DeviceStateInfoEvent() { DeviceState = Localization.LocalizationManager.Translate(Localization.EnumToTranslatableKey.GetKey(result)) });

         return result;
      }
   }
}
