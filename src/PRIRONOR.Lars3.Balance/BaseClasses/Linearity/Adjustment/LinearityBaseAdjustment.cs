/*
 * Runs one linearity adjustment on a balance and reports its progress. Execute maps the chosen
 * method to a numeric mode, switches the balance to service mode if it is not already there, zeros
 * it, and then sends a long-running list-read command. Each response line of that command goes to
 * OnNewResponse, which turns it into a LinearityState and sets State. Every State assignment
 * raises PropertyChanged, and LinearityBaseAdjustmentActivity listens to that event to build its
 * step list. ExecutorResult and TestWeight are reset at the start of each run and hold that run's
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment
{
  /// <summary>
  /// Basis adjustment.
  /// </summary>
  public class LinearityBaseAdjustment : ObservableObject, ILinearityAdjustment
  {
    private readonly ISicsClient _sicsClient;

    private readonly IBalance _balance;
    
    /// <summary>
    /// Sics client.
    /// </summary>
    protected ISicsClient SicsClient => _sicsClient;

    /// <summary>
    /// Balance.
    /// </summary>
    protected IBalance Balance => _balance;

    /// <summary>
    /// Backing field that OnNewResponse reads directly. It uses the previous state to tell apart
    /// steps that report the same weight combination.
    /// </summary>
    private LinearityState _state;

    /// <summary>
    /// The state.
    /// </summary>
    public LinearityState State
    {
      get
      {
        return _state;
      }

      set
      {
        _state = value;
        // Raises the event on every assignment, even when the value is unchanged. The activity's
        // handler therefore ignores a repeat itself, by comparing the new state with its last
        // step.
        RaisePropertyChanged(nameof(State));
      }
    }

    /// <summary>
    /// ExecutorResult.
    /// </summary>
    public ExecutorResult ExecutorResult { get; set; }

    /// <summary>
    /// The test weight. Value is zero if no test weight has been detected.
    /// </summary>
    public Weight TestWeight { get; set; } = Weight.Zero;

    /// <summary>
    /// Initializes a new instance of the <see cref="Balance.BaseClasses.Linearity.Adjustment.LinearityBaseAdjustment"/> class.
    /// </summary>
    /// <param name="sicsClient"></param>
    /// <exception cref="ArgumentNullException"><paramref name="sicsClient"/> is null.</exception>
    /// <exception cref="ArgumentNullException"><paramref name="balance"/> is null.</exception>
    public LinearityBaseAdjustment(ISicsClient sicsClient, IBalance balance) 
    {
      if (sicsClient == null)
      {
        throw new ArgumentNullException(nameof(sicsClient));
      }

      if (balance == null)
      {
        throw new ArgumentNullException(nameof(balance));
      }

      _sicsClient = sicsClient;
      _balance = balance;
    }

    /// <summary>
    /// Does the linearity test.
    /// </summary>
    /// <param name="linearityMethod">The linearity method.</param>
    /// <param name="cancellationToken">A cancellation token.</param>
    /// <exception cref="OperationCanceledException">Operation was interrupted.</exception>
    /// <exception cref="ConnectorException">An technical issue with the connection occurred. Edit the connection settings and try again.</exception>
    /// <exception cref="Exception">An unknown error occured.</exception>
    public virtual async Task Execute(LinearityMethod linearityMethod, CancellationToken cancellationToken)
    {
      // Reset per run so values from an earlier run do not leak. TestWeight stays zero until a
      // running step with all weights loaded reports a reading.
      TestWeight = Weight.Zero;
      ExecutorResult = ExecutorResult.NotAvailable;
      int adjMode;

      // ThreePointInternal maps to mode 1, ThreePointExternal to 2 and FivePointExternal to 4. Any
      // other value throws before anything is sent to the balance.
      switch (linearityMethod)
      {
        case LinearityMethod.ThreePointInternal:
          adjMode = 1;
          break;
        case LinearityMethod.ThreePointExternal:
          adjMode = 2;
          break;
        case LinearityMethod.FivePointExternal:
          adjMode = 4;
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(linearityMethod), linearityMethod, null);
      }

      // Exceptions in the preparation phase are always rethrown. A ConnectorException leaves
      // ExecutorResult at NotAvailable, a TimeoutException sets Timeout, and any other exception,
      // including cancellation, sets Canceled. The activity relies on this: it treats Timeout as a
      // failed zeroing.
      try
      {
        BalanceMode mode = await Balance.GetBalanceModeAsync(cancellationToken);
        // The SwitchingMode state appears only when a switch is actually needed.
        if (mode != BalanceMode.Service)
        {
          State = LinearityState.SwitchingMode;
          await Balance.SetBalanceModeAsync(BalanceMode.Service, cancellationToken, true);
        }

        State = LinearityState.Zeroing;
        await Balance.SetBalanceToZeroAsync(cancellationToken);
      }
      catch (ConnectorException)
      {
        throw;
      }
      catch (TimeoutException)
      {
        ExecutorResult = ExecutorResult.Timeout;
        throw;
      }
      catch (Exception)
      {
        ExecutorResult = ExecutorResult.Canceled;
        throw;
      }
      
      try
      {
        State = LinearityState.StartingAdjustment;
        // The command may run for up to 200000 ms (200 s). OnNewResponse is called for each
        // response, and ExecutorResult becomes Passed only if the command completes without
        // throwing.
        await new ListReadCommand(SicsClient, OnNewResponse, "XP0622")
          {
            TimeoutMs = 200000
          }.AddArgument(adjMode)
          .ExecuteAsync(cancellationToken, true);
        ExecutorResult = ExecutorResult.Passed;
      }
      catch (CommandFailedException commandFailedException)
      {
        // A two-entry error response of "E","0" becomes Timeout and "E","1" becomes Canceled. Both
        // are swallowed, so Execute returns normally. Any other failure sets Failed and is
        // rethrown. Exceptions of other types leave ExecutorResult at NotAvailable.
        if (commandFailedException.Response.Data.Count == 2 &&
            commandFailedException.Response.Data[0] == "E" &&
            commandFailedException.Response.Data[1] == "0")
        {
          ExecutorResult = ExecutorResult.Timeout;
        }
        else if (commandFailedException.Response.Data.Count == 2 &&
                 commandFailedException.Response.Data[0] == "E" &&
                 commandFailedException.Response.Data[1] == "1")
        {
          ExecutorResult = ExecutorResult.Canceled;
        }
        else
        {
          ExecutorResult = ExecutorResult.Failed;
          throw;
        }
      }
    }

    /// <summary>
    /// Override this method to process the received responses. 
    /// </summary>
    /// <param name="data">The response data.</param>
    /// <exception cref="ResponseParsingException">data does not contain one or six entries, i.e. an unknown response format. </exception>
    protected virtual void OnNewResponse(IReadOnlyList<string> data)
    {
      // Single-entry responses carry no progress and are skipped. Responses with any other count
      // apart from six are rejected.
      if (data.Count == 1)
        return;
      if (data.Count != 6)
      {
        throw new ResponseParsingException();
      }

      if (data[2] == "C")
      {
        return;
      }

      // A flag of "R" selects a Measurement state. Any other flag, apart from the "C" skipped
      // above, selects the matching prompt state (put, remove or push).
      bool stepRunning = data[2] == "R";

      LinearityState state;
      // data[4] is a weight-combination code. It has two positions for the three-point methods and
      // four positions for FivePointExternal.
      switch (data[4])
      {
        case "1+0":
          state = stepRunning ? LinearityState.MeasurementOne : LinearityState.PutWeightOne;
          break;
        case "1+2":
          // "1+2" is reported both during step two and after it, so the previous state decides.
          // For example, a previous state of PutWeightTwo with flag "R" gives MeasurementTwo,
          // while a previous state outside this group gives PushPan.
          if (_state == LinearityState.MeasurementOne ||
              _state == LinearityState.PutWeightTwo ||
              _state == LinearityState.MeasurementTwo)
          {
            state = stepRunning ? LinearityState.MeasurementTwo : LinearityState.PutWeightTwo;
          }
          else
          {
            state = LinearityState.PushPan;
          }

          if (stepRunning)
          {
            // The reading is divided by the number of positions in the code. For example, a parsed
            // value of 200 gives a TestWeight of 100.
            TestWeight = Weight.FromString(data[5], CultureInfo.InvariantCulture)/2;
          }

          break;
        case "0+2":
          state = stepRunning ? LinearityState.MeasurementThree : LinearityState.PutWeightThree;
          break;
        case "0+0":
          // "0+0" is handled the same way. It stays in the weight-two removal and
          // fourth-measurement sequence only when coming from it. Otherwise it means the pans
          // step.
          if (_state == LinearityState.MeasurementThree ||
              _state == LinearityState.RemoveWeightTwo ||
              _state == LinearityState.MeasurementFour)
          {
            state = stepRunning ? LinearityState.MeasurementFour : LinearityState.RemoveWeightTwo;
          }
          else
          {
            state = stepRunning ? LinearityState.PushPans : LinearityState.RemovePans;
          }
          break;
        case "1+0+0+0":
          state = stepRunning ? LinearityState.MeasurementOne : LinearityState.PutWeightOne;
          break;
        case "1+2+0+0":
          state = stepRunning ? LinearityState.MeasurementTwo : LinearityState.PutWeightTwo;
          break;
        case "1+2+3+0":
          state = stepRunning ? LinearityState.MeasurementThree : LinearityState.PutWeightThree;
          break;
        case "1+2+3+4":
          // This is the four-position counterpart of the "1+2" case: it continues step four or
          // else gives PushPan.
          if(_state ==LinearityState.MeasurementThree ||
            _state == LinearityState.PutWeightFour ||
            _state == LinearityState.MeasurementFour)
          {
            state = stepRunning ? LinearityState.MeasurementFour : LinearityState.PutWeightFour;
          }
          else
          {
            state = LinearityState.PushPan;
          }
          
          if (stepRunning)
          {
            // With four positions loaded the reading is divided by 4. For example, 400 gives 100.
            TestWeight = Weight.FromString(data[5], CultureInfo.InvariantCulture)/4;
          }
          break;
        case "0+2+3+4":
          state = stepRunning ? LinearityState.MeasurementFive : LinearityState.PutWeightFive;
          break;
        case "0+2+3+0":
          state = stepRunning ? LinearityState.MeasurementSix : LinearityState.PutWeightSix;
          break;
        case "0+2+0+0":
          state = stepRunning ? LinearityState.MeasurementSeven : LinearityState.PutWeightSeven;
          break;
        case "0+0+0+0":
          if (_state == LinearityState.MeasurementSeven ||
              _state == LinearityState.RemoveWeightTwo ||
              _state == LinearityState.MeasurementEight)
          {
            state = stepRunning ? LinearityState.MeasurementEight : LinearityState.RemoveWeightTwo;
          }
          else
          {
            state = stepRunning ? LinearityState.PushPans : LinearityState.RemovePans;
          }
          break;
        default:
          // Any code not listed above, such as one reported while the internal method runs, gives
          // PerformingAdjustmentInternally.
          state = LinearityState.PerformingAdjustmentInternally;
          break;
      }

      // The assignment goes through the property, so listeners are notified for every progress
      // response, including a repeat of the same state.
      State = state;
    }

  }
}
