/*
 * Runs a firmware update as a state machine that moves one step on each ProceedAsync call. From
 * NotStarted the base class runs and the state becomes IdentificationRequested. The next call puts
 * the device into boot monitor mode. It unlocks the XP command set, sends the boot monitor status
 * command, waits one second and reopens the last listed serial port at 115200 baud with XOn/XOff
 * handshake. It then reconnects and reads the hardware identification over that new link. If
 * Firmware is set, UpdateAsync follows. Otherwise the state returns to IdentificationRequested so
 * the next call repeats the entry. Reset returns to NotStarted and proceeds.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.FirmwareUpdate;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.FirmwareUpdater;

namespace PRIRONOR.Lars3.Balance.DropLet.FirmwareUpdate
{
  public class FirmwareUpdater : FirmwareUpdaterBase
  {

    public FirmwareUpdater( ISicsClient sicsClient, ICore core )
      : base( sicsClient, core )
    {
    }

    #region Public methods

    public override async Task ProceedAsync( CancellationToken cancellationToken )
    {
      switch ( State )
      {
        case FirmwareUpdaterState.NotStarted:
        {
          await base.ProceedAsync( cancellationToken );

          State = FirmwareUpdaterState.IdentificationRequested;
          break;
        }
        case FirmwareUpdaterState.IdentificationRequested:
        // Each call in either identification state repeats the whole boot monitor entry and
        // reconnect.
        case FirmwareUpdaterState.IdentificationFinished:
        {
          await EnterUpdateModeAsync( cancellationToken );

          // This is set before Firmware is checked, so it is true even when there is no firmware
          // to install yet.
          UpdateModeEntered = true;
          if ( Firmware != null )
          {
            await UpdateAsync( cancellationToken );
          }
          else
          {
            // EnterUpdateModeAsync left the state at ConnectedInBootMonitorMode. Without this
            // line, the next ProceedAsync would throw InvalidOperationException.
            State = FirmwareUpdaterState.IdentificationRequested;
          }
          break;
        } 
        case FirmwareUpdaterState.BootMonitorModeRequested:
        case FirmwareUpdaterState.ConnectingInBootMonitorMode:
        case FirmwareUpdaterState.ConnectedInBootMonitorMode:
        case FirmwareUpdaterState.InBootMonitorMode:
        // EnterUpdateModeAsync sets UpdateFailed on any error. From these states only Reset lets
        // ProceedAsync continue.
        case FirmwareUpdaterState.UpdateFailed:
        {
          throw new InvalidOperationException();
        }
        default:
        {
          throw new ArgumentOutOfRangeException();
        }
      }
    }

    /// <summary>
    /// Reset proceeds at once, so the NotStarted step runs and the state ends at
    /// IdentificationRequested.
    /// </summary>
    public override Task Reset( CancellationToken cancellationToken )
    {
      State = FirmwareUpdaterState.NotStarted;

      return ProceedAsync( cancellationToken );
    }

    #endregion Public methods

    #region Private methods

    private async Task EnterBootMonitorAsync(CancellationToken cancellationToken)
    {
      try
      {
        // The XP unlock runs only on a SicsConnection. It relies on SicsClient also being an
        // ISicsProcessor, otherwise the cast throws.
        if (Core.Connection is SicsConnection)
        {
          await ((ISicsProcessor)SicsClient).UnlockCommandSet(cancellationToken, CommandSet.Xp);
        }
      }
      catch (Exception e)
      {
        Logger.Debug("XP Unlock failed", e);
        // An unlock failure is rethrown, so EnterUpdateModeAsync marks the update as failed.
        throw;
      }

      //Try to invoke boot monitor mode by sending "XP3100" command
      try
      {
        if (Core.Connection is SicsConnection)
        {
          var statusCommand = new StatusCommand(SicsClient, BootMonitorCommandCode);
          // Any exception from this command is only logged, so the code goes on to reconnect
          // either way.
          await statusCommand.ExecuteAsync(cancellationToken, wait: false);
        }
        Logger.Debug("Sending XP3100");
      }
      catch (Exception e)
      {
        Logger.Debug("XP3100 exception; Ignore. ", e);
      }
    }

    private async Task ReconnectAfterBootMonitorAsync( CancellationToken cancellationToken)
    {
      try
      {
        //Reconnect in boot monitor mode
        // The link of an earlier attempt is closed first, so that its port can be opened again.
        if ( InternalSicsProcessor != null )
        {
          await InternalSicsProcessor.Disconnect();
        }
        // Takes the last name in the list of port names. If there is no port, InterfaceName is
        // null.
        InterfaceName = SerialPort.GetPortNames().LastOrDefault();
        ComPortInterface = new ComPortInterface( InterfaceName, Handshake.XOnXOff)
        {
          Baudrate = 115200
        };
        await ComPortInterface.Open();

        int reconnectRetryCounter = 0;

        InternalSicsProcessor = new SicsProcessor( ComPortInterface, SicsProcessor.Mode.SirabLight );
        // IsConnected is checked before the counter, which is post-incremented, so at most five
        // Connect calls run, logged as 1 to 5. A one second delay follows each call, even a
        // successful one. If the link is still down after five tries, the method returns without
        // an exception.
        while ( !InternalSicsProcessor.IsConnected && ( reconnectRetryCounter++ < 5 ) )
        {
          Logger.Debug( "Reconnect Counter = " + reconnectRetryCounter.ToString() );
          await InternalSicsProcessor.Connect( cancellationToken );
          await Task.Delay( 1000, cancellationToken );
        }
      }
      catch ( Exception e )
      {
        Logger.Debug( "Reconnection exception. ", e );
        throw;
      }
    }

    public override async Task EnterUpdateModeAsync(CancellationToken cancellationToken)
    {
      try
      {
        await EnterBootMonitorAsync(cancellationToken);

        await Task.Delay(1000, cancellationToken);

        await ReconnectAfterBootMonitorAsync(cancellationToken);

        Logger.Debug("Reconnected in boot monitor mode");

        // Go to next state
        State = FirmwareUpdaterState.ConnectedInBootMonitorMode;


        // Identification is read over InternalSicsProcessor, the new boot monitor link, not over
        // SicsClient.
        HardwareIdentificationCommand hardwareIdentificationCommand =
          new HardwareIdentificationCommand(InternalSicsProcessor);
        await hardwareIdentificationCommand.ExecuteAsync(cancellationToken, wait: true);
        Identification = hardwareIdentificationCommand.HardwareId;
      }
      catch (Exception e)
      {
        Logger.Debug("Update failed", e);
        // A failure in unlock, reconnect or identification lands here. UpdateFailed makes
        // ProceedAsync throw until Reset.
        State = FirmwareUpdaterState.UpdateFailed;
        throw;
      }
    }
    #endregion Private methods
  }
}
