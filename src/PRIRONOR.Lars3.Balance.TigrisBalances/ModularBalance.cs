/*
 * Supplies bridge, terminal and option software versions by pairing, position by position, the
 * device identifiers and version strings read through I14Reader. The pairs are fetched on the
 * first version request and kept in a field that all three getters share for the lifetime of the
 * object.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.TigrisBalances
{
   public class ModularBalance : Sics.Balance.ModularBalance
   {
      /// <summary>
      /// Null until the first version request completes; concurrent first calls can each fetch and
      /// then overwrite it.
      /// </summary>
      List<Tuple<string, string>> deviceIDVersions;

      public ModularBalance(ISicsClient sicsClient, IBalanceModelDecomposer modelDecomposer, IEventNotifier eventNotifier, IBuiltInWeights builtInWeights, ICore core)
         : base(sicsClient, modelDecomposer, eventNotifier, builtInWeights, core)
      {
      }

      private async Task<List<string>> GetBridgeTermOptionSoftwareVersionAsync(CancellationToken cancellationToken)
      {
         return await I14Reader.GetBridgeTerminalOptionSoftwareVersionAsync(SicsClient, cancellationToken);
      }

      private async Task<List<string>> GetDeviceIdentifiersAsync(CancellationToken cancellationToken)
      {
         return await I14Reader.GetDeviceIdentifiersAsync(SicsClient, cancellationToken);
      }

      public async Task<List<Tuple<string, string>>> GetDeviceIdentifierVersionsAsync(CancellationToken cancellationToken)
      {
         var identifierInfo = await GetDeviceIdentifiersAsync(cancellationToken);
         var versionInfo = await GetBridgeTermOptionSoftwareVersionAsync(cancellationToken);
         int i = 0;
         var deviceIdVerList = new List<Tuple<string, string>>();
         foreach (var identifier in identifierInfo)
         {
            // Pairs by index: identifiers Bridge, Terminal with versions a, b give (Bridge, a) and
            // (Terminal, b). Fewer versions than identifiers throws ArgumentOutOfRangeException;
            // extra versions are ignored.
            deviceIdVerList.Add(new Tuple<string, string>(identifier, versionInfo[i]));
            i++;
         }
         return deviceIdVerList;
      }

      public override async Task<string> GetBridgeSoftwareVersionAsync(CancellationToken cancellationToken)
      {
         if (deviceIDVersions == null)
         {
            deviceIDVersions = await GetDeviceIdentifierVersionsAsync(cancellationToken);
         }
         // Exact, case-sensitive match on the identifier; with no Bridge entry this returns null,
         // and the cached list is not fetched again.
         return deviceIDVersions.Find((m => m.Item1 == "Bridge"))?.Item2;
      }

      public override async Task<string> GetTerminalSoftwareVersionAsync(CancellationToken cancellationToken)
      {
         if (deviceIDVersions == null)
         {
            deviceIDVersions = await GetDeviceIdentifierVersionsAsync(cancellationToken);
         }
         return deviceIDVersions.Find((m => m.Item1 == "Terminal"))?.Item2;
      }

      public override async Task<string> GetOptionSoftwareVersionAsync(CancellationToken cancellationToken)
      {
         if (deviceIDVersions == null)
         {
            deviceIDVersions = await GetDeviceIdentifierVersionsAsync(cancellationToken);
         }
         return deviceIDVersions.Find((m => m.Item1 == "Option"))?.Item2;
      }
   }
}
