/*
 * Runs the hoover diagnostic as a startable activity. On activation it subscribes to the hoover
 * core and reads the model name, serial number, Tdnr and hoover parameters from the balance into
 * Settings. On run it switches the balance to step mode and then hands Settings to the core's
 * ExecuteAsync. After that returns, RunAsync waits on a semaphore that Finish or Reset release, or
 * that cancellation ends. State follows the core's State through property-change forwarding, and
 * Finish is accepted only from UnloadError, which OnDeactivate sets right before calling it.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Diagnostics.Hoover;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno.Diagnostics.Hoover
{
	public class HooverActivity : StartableActivity
	{
		#region Private properties

		private static readonly PRIRONOR.Lars3.Logging.ILogger Logger = new PRIRONOR.Lars3.Logging.Logger();
		private readonly ICompactBalance _balance;
		private readonly IBalanceModeManager _balanceModeManager;
		private readonly IHooverCore _hooverCore;
		private readonly PRIRONOR.Lars3.Balance.Diagnostics.Hoover.IHooverSettings _settings = new PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverSettings();
		/// <summary>
		/// Starts as NotRunning; once activated it is mostly driven by the hoover core's State
		/// notifications through the forwarding handler.
		/// </summary>
		private PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverActivityState _state = PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverActivityState.NotRunning;
		private PRIRONOR.Lars3.Balance.Diagnostics.Hoover.ErrorState _errorState;
		private System.Threading.CancellationTokenSource _subTaskCancellationToken;
		/// <summary>
		/// Created with a zero count in RunAsync and set back to null when the run ends, so a
		/// Release from Finish or Reset outside a run does nothing.
		/// </summary>
		private System.Threading.SemaphoreSlim _semaphore;
		private readonly ICore _core;

		#endregion

		#region Public properties

		public override string Name { get { return PRIRONOR.Lars3.Balance.Properties.Text.HooverActivityTitle; } }
		
		public PRIRONOR.Lars3.Balance.Diagnostics.Hoover.ErrorState ErrorState
		{
			get
			{
				return _errorState;
			}
			set
			{
				// Notification is raised only when the value actually differs.
				if (value != _errorState)
				{
					_errorState = value;
					RaisePropertyChanged("ErrorState");
				}
			}
		}

		public PRIRONOR.Lars3.Balance.Diagnostics.Hoover.IHooverSettings Settings { get { return _settings; } }

		/// <summary>
		/// Read live from the core; the change notification comes from the forwarding handler, not
		/// from this getter.
		/// </summary>
		public int ProgressPercent { get { return _hooverCore.ProgressPercent; } }

		public TimeSpan TimeLeft { get { return _hooverCore.TimeLeft; } }

		public ObservableCollection<PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverLog> HooverLogs { get { return _hooverCore.HooverLogs; } }

		#endregion

		#region Constructor

		public HooverActivity(ICompactBalance balance, IBalanceModeManager balanceModeManager, IHooverCore hooverCore, ICore core)
		{
			if (balance == null)
			{
				throw new ArgumentNullException("balance");
			}

			if (balanceModeManager == null)
			{
				throw new ArgumentNullException("balanceModeManager");
			}

			if (hooverCore == null)
			{
				throw new ArgumentNullException("hooverCore");
			}
            if (core == null)
            {
                throw new ArgumentNullException("core");
            }

			_balance = balance;
			_balanceModeManager = balanceModeManager;
			_hooverCore = hooverCore;
            _core = core;
		}

		#endregion

		#region State handling

		public PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverActivityState State
		{
			get
			{
				return _state;
			}

			private set
			{
				// Assigning the current value returns here, so repeated states produce neither a
				// log line nor a State notification.
				if (value == _state)
				{
					return;
				}

				Logger.Debug("Changed State from " + _state + " to " + value);
				_state = value;
				RaisePropertyChanged("State");
			}
		}

	    /// <summary>
	    /// True only when Settings has modifications and the state is not HooverCsvExport; edited
	    /// settings count as unsaved in NoErrors but not after export.
	    /// </summary>
	    public override bool HasUnsavedData => State != PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverActivityState.HooverCsvExport && Settings.HasModifications;

	    #endregion

		#region Activity subclass overrides

		protected override async Task RunAsync(System.Threading.CancellationToken cancellationToken)
		{
			try
			{
				// Ensure Step Mode
				await _balanceModeManager.EnsureModeAsync(
					BalanceMode.StepMode,
					state => 
					{ 
						// The mode manager reports its progress here; StepMode maps to PreStart
						// and any other reported state maps to Error.
						State = state == BalanceModeManagerState.StepMode 
							? PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverActivityState.PreStart 
							: PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverActivityState.Error;
					},
					cancellationToken);
			}
			catch (Exception e)
			{
				// Cancellation is rethrown without touching ErrorState; every other failure marks
				// ChangeToStepModeError first.
				if (!(e is OperationCanceledException))
				{
					ErrorState = PRIRONOR.Lars3.Balance.Diagnostics.Hoover.ErrorState.ChangeToStepModeError;
				}
				throw;
			}

			// A zero initial count makes WaitAsync block until Finish or Reset calls Release.
			_semaphore = new System.Threading.SemaphoreSlim(0);

			try
			{
				using (_subTaskCancellationToken = new System.Threading.CancellationTokenSource())
				{
					// Forwards caller cancellation to the sub-token so the core run and the
					// semaphore wait stop together; disposing the registration detaches it
					// afterwards.
					using (cancellationToken.Register(_subTaskCancellationToken.Cancel))
					{
						await _hooverCore.ExecuteAsync(Settings, _subTaskCancellationToken.Token);
						// Keeps the run open after the core returns; a cancelled token raises
						// OperationCanceledException here, which passes the catch below unchanged.
						await _semaphore.WaitAsync(_subTaskCancellationToken.Token);
					}
				}
			}
			catch (InvalidOperationException)
			{
				ErrorState = PRIRONOR.Lars3.Balance.Diagnostics.Hoover.ErrorState.HooverActivityError;
				throw;
			}
			finally
			{
				// Clearing the field makes later Finish or Reset calls skip Release through the
				// null-conditional.
				_semaphore?.Dispose();
				_semaphore = null;
			}

			// A Reset release leaves State untouched, so the run ends without completion unless
			// the state is HooverCsvExport.
			if (State == PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverActivityState.HooverCsvExport)
			{
				RaiseCompleted();
			}
		}

		public void Finish()
		{
			// Any state other than UnloadError throws, which is why OnDeactivate sets UnloadError
			// before calling this.
			if (State != PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverActivityState.UnloadError)
			{
				throw new InvalidOperationException();
			}

			State = PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverActivityState.HooverCsvExport;
			_semaphore?.Release();
			// Clears the core's PropertyChanged member so no further core notifications are
			// forwarded.
			_hooverCore.PropertyChanged = null;
			RaiseCompleted();
		}

		public void Reset()
		{
			_semaphore?.Release();
		}


		private void _hooverCore_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "State":
					// Goes through the State setter, so a repeated core state raises nothing.
					NewStateHandler(_hooverCore.State);
					break;
				case "ProgressPercent":
					RaisePropertyChanged("ProgressPercent");
					break;
				case "TimeLeft":
					RaisePropertyChanged("TimeLeft");
					break;
				case "HooverLogs":
					RaisePropertyChanged("HooverLogs");
					break;
			}
		}

		private void NewStateHandler(PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverActivityState hooverActivityState)
		{
			State = hooverActivityState;
		}

		protected override async Task OnInitializeAsync(System.Threading.CancellationToken cancellationToken)
		{
            // A disconnected core fails initialization before the settings are changed.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }
            try
			{
				// The two menu modes are removed from the selectable list; any exception from the
				// removal is swallowed so initialization still continues.
				Settings.HooverModeList.Remove(PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverMode.MenuUpDown);
				Settings.HooverModeList.Remove(PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverMode.MenuUpDownLeftRight);
			}
			catch (Exception)
			{

			}
			await base.OnInitializeAsync(cancellationToken);
		}

		protected override async Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
		{
			// Get data from balance model
			_hooverCore.PropertyChanged += _hooverCore_PropertyChanged;

			// Until the awaited read completes, the name stays empty.
			Settings.BalanceName = "";
			State = PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverActivityState.NotRunning;
			Settings.BalanceName = await _balance.GetModelNameAsync(cancellationToken);
			Settings.SerialNumber = await _balance.GetSerialNumberAsync(cancellationToken);
			Settings.Tdnr = (await _balance.GetTdnrAsync(cancellationToken)).ToString();

			// With too few parameters the activity deactivates, which ends in HooverCsvExport
			// through Finish, so NoErrors is never set.
			if (!await GetHooverParamsFromBalanceAsync(cancellationToken))
			{
				OnDeactivate();
				return;
			}

			State = PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverActivityState.NoErrors;
		}

		protected override void OnDeactivate()
		{
			State = PRIRONOR.Lars3.Balance.Diagnostics.Hoover.HooverActivityState.UnloadError;
			Finish();
		}

		private async Task<bool> GetHooverParamsFromBalanceAsync(System.Threading.CancellationToken cancellationToken)
		{
			var hooverparams = await _hooverCore.GetHooverParamsFromBalanceAsync(cancellationToken);
			// Entries 1 to 5 are required; entry 0 is never read.
			if (hooverparams.Count < 6)
			{
				return false;
			}

			Settings.Frequency = int.Parse(hooverparams[1]);
			Settings.RampLength = int.Parse(hooverparams[2]);
			Settings.RampsToSum = int.Parse(hooverparams[3]);
			Settings.ScaleFactor = int.Parse(hooverparams[4]);
			// Entry 5 is parsed with the invariant culture and inverted, e.g. "0.01" gives 100;
			// non-numeric entries make the Parse calls throw.
			Settings.SamplesPerSecond = 1.0 / double.Parse(hooverparams[5], System.Globalization.CultureInfo.InvariantCulture);

			// With exactly six entries Channels defaults to 7; a seventh entry overrides it.
			if (hooverparams.Count < 7)
			{
				Settings.Channels = 7;
			}
			else
			{
				Settings.Channels = int.Parse(hooverparams[6]);
			}

			return true;
		}


		#endregion
	}
}
