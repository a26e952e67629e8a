/*
 * Runs the motorized draft-shield door test as a checklist activity, with two
 * pass/fail/not-available items. OnInitializeAsync requires a connected core and finds out whether
 * the balance is a dosing system, which changes which doors count as present. OnActivateAsync then
 * loads the current door opening width. Each door command stores its task in CurrentTask and uses
 * the shared cancellation token. Cancelling or finishing closes all doors before the base logic
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Checklist.DoorTest
{
	public class DoorTestActivity : ChecklistActivity
	{
		private readonly IDraftShieldDoors _doors;
		private readonly ICore _core;
		private readonly IModularBalance _modularBalance;
		/// <summary>
		/// Stays false until OnInitializeAsync sets it, so HasTopDoor and HasMultipleDoors only
		/// give their final answer after initialization.
		/// </summary>
		private bool _isDosingSystem;
		/// <summary>
		/// Starts at 0. Any device value other than 0 read in OnActivateAsync therefore counts as a
		/// change and is written back through the setter.
		/// </summary>
		private int _doorOpeningWidthPercent;
		/// <summary>
		/// Null until OnReset fills it, so Checklist returns null before the first reset.
		/// </summary>
		protected ChecklistItem[] _items;
		
		public override string Name => Text.DoorTestTitle;
		
		/// <summary>
		/// modularBalance may be null; OnInitializeAsync then treats the balance as not a dosing
		/// system.
		/// </summary>
		public DoorTestActivity(IDraftShieldDoors doors, IRecordService recordService, ICore core, IModularBalance modularBalance) :  base(ChecklistActivityState.Started, recordService)
		{
			if (doors == null)
				throw new ArgumentNullException(nameof(doors));

			if (core == null)
				throw new ArgumentNullException(nameof(core));

			if (core == null)
				throw new ArgumentNullException(nameof(core));

			_modularBalance = modularBalance;
			_doors = doors;
			_core = core;
		}

		public bool HasTopDoor
		{
			get
			{
				// A dosing system hides the top door even when the arrangement has one.
				return _doors.DraftShieldDoorArrangement == DraftShieldDoorArrangement.LeftRightTop && !_isDosingSystem;
			}
		}

		/// <summary>
		/// LeftRightTopSingleDrive counts as multiple doors whether or not the balance is a dosing
		/// system; LeftRightTop does not count on a dosing system.
		/// </summary>
		public bool HasMultipleDoors =>
			_doors.DraftShieldDoorArrangement == DraftShieldDoorArrangement.LeftRight ||
			(_doors.DraftShieldDoorArrangement == DraftShieldDoorArrangement.LeftRightTop && !_isDosingSystem) ||
			(_doors.DraftShieldDoorArrangement == DraftShieldDoorArrangement.LeftRightTopSingleDrive);
		

		public bool CanOpenDoorsIndividually => _doors.CanOpenDoorsIndividually;

		public int DoorOpeningWidthPercent
		{
			get => _doorOpeningWidthPercent;
			set
			{
				// The range 0 to 100 is inclusive. A device value outside it throws here, which
				// the catch in OnActivateAsync turns into 100.
				if (value < 0 || value > 100)
					throw new ArgumentOutOfRangeException();

				if (value != _doorOpeningWidthPercent)
				{
					// The device is only asked to change its width when it supports width options
					// at all.
					if (_doors.OpeningWidthOptions != OpeningWidthOptions.None)
					{
						// Starts the device call on the thread pool and does not await it, so the
						// setter returns at once.
						Task.Run(() => _doors.SetOpeningWidthPercent(value, CancellationTokenSource.Token));
					}

					// The field and the change notification are updated right away, whatever the
					// device call later does.
					_doorOpeningWidthPercent = value;
					RaisePropertyChanged(nameof(DoorOpeningWidthPercent));
				}
			}
		}

		public Task OpenLeft()
		{
			// Storing the task in CurrentTask lets the base activity track the running door move.
			return CurrentTask = _doors.Open(DraftShieldDoor.Left, CancellationTokenSource.Token);
		}

		public Task OpenRight()
		{
			return CurrentTask = _doors.Open(DraftShieldDoor.Right, CancellationTokenSource.Token);
		}

		public Task OpenTop()
		{
			return CurrentTask = _doors.Open(DraftShieldDoor.Top, CancellationTokenSource.Token);
		}

		public virtual Task OpenAll()
		{
			return CurrentTask = _doors.Open(DraftShieldDoor.All, CancellationTokenSource.Token);
		}

		public Task CloseAll()
		{
			return CurrentTask = _doors.Close(DraftShieldDoor.All, CancellationTokenSource.Token);
		}

		public OpeningWidthOptions OpeningWidthOptions => _doors.OpeningWidthOptions;

		public override IEnumerable<IChecklistItem> Checklist => _items;
		public override IEnumerable<IChecklistItemOption> ChecklistOptions => CreateOptions();

		/// <summary>
		/// Builds a new array of three options each call, so every checklist item gets its own
		/// instances.
		/// </summary>
		protected static IChecklistItemOption[] CreateOptions()
		{
			return new IChecklistItemOption[]
			{
				new ChecklistItemOption
				{
					Name = Text.ChecklistResultPass,
					RelatedResult = ExecutorResult.Passed
				},
				new ChecklistItemOption
				{
					Name = Text.ChecklistResultFail,
					RelatedResult = ExecutorResult.Failed
				},
				new ChecklistItemOption
				{
					Name = Text.NA,
					RelatedResult = ExecutorResult.NotAvailable
				}
			};
		}


		protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			// Throws before the dosing query, so a disconnected core stops initialization at this
			// point.
			if (_core.CoreState != CoreState.Connected)
				throw new ConnectionRequiredException();

			try
			{
				if (_modularBalance != null)
					_isDosingSystem = await _modularBalance.IsDosingSystem(cancellationToken);
			}
			catch (Exception)
			{
				// A failed dosing query counts as "not a dosing system", which keeps the top door
				// available when the arrangement has one.
				_isDosingSystem = false;
			}

			await base.OnInitializeAsync(cancellationToken);
		}

		protected override async Task OnActivateAsync(CancellationToken cancellationToken)
		{
			
			try
			{
				// Goes through the property setter. If the device reports 75 while the field is 0,
				// the value differs, so 75 is sent back to the device and PropertyChanged is
				// raised.
				DoorOpeningWidthPercent = await _doors.GetOpeningWidthPercent(cancellationToken);
			}
			catch (Exception)
			{
				// Any read failure, including an out-of-range value rejected by the setter, falls
				// back to full opening.
				DoorOpeningWidthPercent = 100;
			}

			await base.OnActivateAsync(cancellationToken);
		}

		

		protected override void OnReset()
		{
			// Each reset builds fresh items, so earlier results are not carried into a new run.
			_items = new[]
			{
				new ChecklistItem("A)", "MotorizedMovementTest1",
					"Balance:MotorizedMovementTestPush", CreateOptions()),

				new ChecklistItem("B)", "MotorizedMovementTest2",
					"Balance:MotorizedMovementTest", CreateOptions())
			};

			base.OnReset();
		}

		protected override async Task OnCancelAsync()
		{
			// Doors are closed before base cancellation. If closing throws, base.OnCancelAsync is
			// skipped.
			await CloseAll();
			await base.OnCancelAsync();
		}

		public override async Task Finish()
		{
			// Close errors are swallowed so that base.Finish still runs when the door move fails.
			try
			{
				CurrentTask = _doors.Close(DraftShieldDoor.All, CancellationTokenSource.Token);
				await CurrentTask;
			}
// ReSharper disable once EmptyGeneralCatchClause
			catch (Exception)
			{
			}

			await base.Finish();
		}
	}
}
