/*
 * Adapts the shared SICS compact balance to AX, MX and UMX units, answering each query by building
 * a new SICS command and executing it on the client. The constructor keeps its own references to
 * the client, notifier and core and also passes them to the base class. The methods use these
 * alongside the inherited SicsClient and _modelDecomposer. GetBalanceCondition runs four reads in
 * a fixed order, and SetBalanceModeAsync reports any failure through an event before rethrowing.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx
{
  public class CompactBalance : Sics.Balance.CompactBalance
  {
    private readonly ISicsClient _sicsClient;
    private readonly IEventNotifier _eventNotifier;
    private readonly ICore _core;

    public CompactBalance(ISicsClient sicsClient, IBalanceModelDecomposer modelDecomposer,
      IEventNotifier eventNotifier, IBuiltInWeights builtInWeights, ICore core) : base(sicsClient, modelDecomposer, eventNotifier, builtInWeights, core)
    {
      _sicsClient = sicsClient;
      _eventNotifier = eventNotifier;
      _core = core;
    }

    /// <summary>
    /// Approved if either the model name the balance reports or the core context's DSM device model
    /// name passes the decomposer check; the balance is queried first, so a failed read throws
    /// before the context is consulted.
    /// </summary>
    public override async Task<bool> IsApprovedModel(CancellationToken cancellationToken)
    {
      string current = await GetModelNameAsync(cancellationToken);
      string dsm = _core.Context.DsmDevice.ModelName;

      return _modelDecomposer.IsApprovedModel(current) || _modelDecomposer.IsApprovedModel(dsm);
    }

    /// <summary>
    /// Tries XP0304 first and, on any exception, repeats the request with I4; a failure of the
    /// fallback reaches the caller.
    /// </summary>
    public override async Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
    {
      try
      {
        return await new SingleStringReadCommand(_sicsClient, "XP0304").ExecuteAsync(cancellationToken);
      }
      catch (Exception)
      {
        return await new SingleStringReadCommand(_sicsClient, "I4").ExecuteAsync(cancellationToken);
      }
    }

    public override async Task<string> GetSoftwareVersionAsync(CancellationToken cancellationToken)
    {
      string version = await new SingleStringReadCommand(_sicsClient, "I3").ExecuteAsync(cancellationToken);
      // Keeps the first space-separated token, so "1.23 4" yields "1.23"; replies shorter than two
      // characters give an empty string.
      return version.Length >= 2 ? version.Split(' ')[0] : "";
    }

    public override async Task<Tdnr> GetTdnrAsync(CancellationToken cancellationToken)
    {
      string version = await new SingleStringReadCommand(_sicsClient, "I3").ExecuteAsync(cancellationToken);
      // Same I3 reply as the software version, but wraps the second token: "1.23 4" yields a Tdnr
      // of "4".
      return version.Length >= 2 ? new Tdnr(version.Split(' ')[1]) : new Tdnr("");
    }

    public override async Task<string> GetHardwareIdentification(CancellationToken cancellationToken)
    {
      // Returns a fixed string without querying the balance; Task.Run only runs it on the thread
      // pool and honours cancellation before it starts.
      return await Task.Run(() => "20016140", cancellationToken);
    }

    public override async Task<Language> GetFactoryLanguageAsync(CancellationToken cancellationToken)
    {
      int factoryLanguageId = await new SingleIntReadCommand(SicsClient, "XP0313").ExecuteAsync(cancellationToken);
      // Single throws unless exactly one supported language has the id read from XP0313, so an
      // unknown id surfaces as an exception.
      return (await GetSupportedLanguagesAsync(cancellationToken)).Single(l => l.Id == factoryLanguageId);
    }

    public override Task SetFactoryLanguageAsync(Language language, CancellationToken cancellationToken)
    {
      // Writes the language id as the single argument of XP0313, the same command the getter
      // reads.
      return new StatusCommand(SicsClient, "XP0313").AddArgument(language.Id).ExecuteAsync(cancellationToken);
    }

    public override async Task<IBalanceCondition> GetBalanceCondition(CancellationToken cancellationToken)
    {
      BalanceMode balanceMode = await GetBalanceModeAsync(cancellationToken);
      // Inclination is fixed at OK rather than read from the balance.
      InclinationState inclinationState = InclinationState.OK;
      WeighingSetting weighingSetting = new WeighingSetting();

      weighingSetting.AutoZero = await new SingleReadCommand<AutoZero>(SicsClient, data =>
      {
        // Each reply must split into exactly two fields, the second holding the setting code;
        // another count or an unmapped code throws and aborts the whole condition read.
        if (data.Count != 2)
        {
          throw new ResponseParsingException();
        }

        switch (data[1])
        {
          case "0":
            return AutoZero.Off;
          case "1":
            return AutoZero.On;
          default:
            throw new ResponseParsingException();
        }
      }, "M03").ExecuteAsync(cancellationToken);

      // Any failure here, parse errors included, is absorbed as Unknown, and unmapped codes also
      // give Unknown instead of throwing.
      try
      {
        weighingSetting.WeighingMode = await new SingleReadCommand<WeighingMode>(SicsClient, data =>
        {
          if (data.Count != 2)
          {
            throw new ResponseParsingException();
          }

          switch (data[1])
          {
            case "0":
              return WeighingMode.Static;
            case "1":
              return WeighingMode.Conformity;
            case "2":
              return WeighingMode.AnimalWeighing;
            case "3":
              return WeighingMode.LowLevelCounting;
            case "4":
              return WeighingMode.CountingControlled;
            default:
              return WeighingMode.Unknown;
          }
        }, "M01").ExecuteAsync(cancellationToken);
      }
      catch (Exception)
      {
        weighingSetting.WeighingMode = WeighingMode.Unknown;
      }

      weighingSetting.ValueRelease = ValueRelease.StableWeight; // AX/MX/UMX only support fixed value release

      // Without a catch, an unexpected environment code ends the method with
      // ResponseParsingException.
      weighingSetting.EnvironmentMode = await new SingleReadCommand<EnvironmentMode>(SicsClient, data =>
      {
        if (data.Count != 2)
        {
          throw new ResponseParsingException();
        }

        switch (data[1])
        {
          case "0":
            return EnvironmentMode.Extremely;
          case "1":
            return EnvironmentMode.VeryStable;
          case "2":
            return EnvironmentMode.Stable;
          case "3":
            return EnvironmentMode.Unstable;
          case "4":
            return EnvironmentMode.ExtremelyUnstable;
          default:
            throw new ResponseParsingException();
        }
      }, "M02").ExecuteAsync(cancellationToken);

      try
      {
        weighingSetting.Readability = await new SingleReadCommand<Readability>(SicsClient, data =>
        {
          if (data.Count != 2)
          {
            throw new ResponseParsingException();
          }

          switch (data[1])
          {
            case "0":
              return Readability.Micro;
            case "1":
              return Readability.SubMicro;
            case "2":
              return Readability.SuperMicro;
            case "3":
              return Readability.UltraMicro;
            case "4":
              return Readability.NanoMicro;
            case "5":
              return Readability.PicoMicro;
            default:
              throw new ResponseParsingException();
          }
        }, "M23").ExecuteAsync(cancellationToken);
      }
      catch (SyntaxErrorException)
      {
        // Only a syntax error from the balance becomes Unknown; parse or connection failures still
        // propagate.
        weighingSetting.Readability = Readability.Unknown;
      }

      return new BalanceCondition(balanceMode, inclinationState, null, weighingSetting);
    }

    public override async Task<string> GetCellIdAsync(CancellationToken cancellationToken)
    {
      return await new SingleStringReadCommand(_sicsClient, "XP0305").ExecuteAsync(cancellationToken);
    }

    public override Task<InclinationState> GetInclinationState(CancellationToken cancellationToken)
    {
      return Task.FromResult(InclinationState.OK);
    }

    public override async Task SetBalanceModeAsync(BalanceMode mode, CancellationToken cancellationToken,
      bool waitForDeviceReady)
    {
      try
      {
        // Weighing maps to argument 1 and every other mode to 0.
        SicsCommand setBalanceModeCommand = new StatusCommand(SicsClient, "XP0600")
          .AddArgument(mode == BalanceMode.Weighing ? 1 : 0);
        setBalanceModeCommand.TimeoutMs = 30000;
        await setBalanceModeCommand.ExecuteAsync(cancellationToken);

        // Polls a weight sample every 200 ms until its load range leaves Range3; there is no upper
        // bound, so only cancellation or a read error ends a wait that never leaves Range3.
        if (waitForDeviceReady)
        {
          IWeightSample weightSample;
          do
          {
            await Task.Delay(200, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            weightSample = await new WeightCommand(SicsClient).ReadWeight(cancellationToken);
          } while (weightSample.LoadRange == LoadRange.Range3);
        }
      }
      catch (Exception)
      {
        // Any failure, cancellation included, publishes a device state event with a null state
        // before the original exception is rethrown.
        _eventNotifier.Publish(new DeviceStateInfoEvent {DeviceState = null});
        throw;
      }
    }
  }
}
