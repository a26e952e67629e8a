/*
 * Presents the door test to the UI. It turns door buttons into commands and maps the activity's
 * opening width percentage to one of four width choices. Each command calls the matching activity
 * method inside an async void handler. A connector failure publishes a connection-required event,
 * and any other failure is logged, so no exception leaves a handler. Any property change on the
 * activity makes the left and right commands re-query whether they can execute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.Checklist.DoorTest
{
	public class DoorTestActivityViewModel : ChecklistActivityViewModel
	{
		private static readonly ILogger Logger = new Logger();
		private readonly DoorTestActivity _activity;
		private readonly IEventNotifier _eventNotifier;
		public DelegateCommand OpenLeftCommand { get; }
		public DelegateCommand OpenRightCommand { get; }
		public DelegateCommand OpenTopCommand { get; }
		public DelegateCommand OpenAllCommand { get; }
		public DelegateCommand CloseAllCommand { get; }
		/// <summary>
		/// The list order matches the indices used by SelectedOpeningWidthOption: 0 is 100 %, 1 is
		/// 75 %, 2 is 50 %, 3 is 25 %.
		/// </summary>
		public IEnumerable<string> OpeningWidthOptions { get; } = new List<string>
		{
			"100 %",
			"75 %",
			"50 %",
			"25 %"
		};


		public DoorTestActivityViewModel(DoorTestActivity activity, IEventNotifier eventNotifier) : base(activity)
		{
			if (activity == null)
				throw new ArgumentNullException(nameof(activity));

			if (eventNotifier == null)
				throw new ArgumentNullException(nameof(eventNotifier));

			_activity = activity;
			_eventNotifier = eventNotifier;

			OpenLeftCommand = new DelegateCommand(OpenLeft);
			OpenRightCommand = new DelegateCommand(OpenRight);
			OpenTopCommand = new DelegateCommand(OpenTop);
			OpenAllCommand = new DelegateCommand(OpenAll);
			CloseAllCommand = new DelegateCommand(CloseAll);

			// The subscription keeps the view model referenced by the activity for as long as the
			// activity lives.
			_activity.PropertyChanged += _activity_PropertyChanged;
		}

		/// <summary>
		/// Reacts to every property change, not only to particular properties, and refreshes only
		/// the left and right commands.
		/// </summary>
		private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OpenLeftCommand.RaiseCanExecuteChanged();
			OpenRightCommand.RaiseCanExecuteChanged();
		}

		public override Instruction Instruction => new Instruction(Text.DoorTestInstruction);

		/// <summary>
		/// Compares against the enum's zero value, so any non-zero option set counts as supported.
		/// </summary>
		public bool HasOpeningWidthOptions => _activity.OpeningWidthOptions != default(OpeningWidthOptions);

		public int SelectedOpeningWidthOption
		{
			get
			{
				// Picks the nearest of the four choices using midpoint-style thresholds. For
				// example, 60 gives index 2 (50 %), 80 gives 1 (75 %), and 90 gives 0 (100 %).
				if (_activity.DoorOpeningWidthPercent < 37)
				{
					return 3;
				}

				if (_activity.DoorOpeningWidthPercent < 72)
				{
					return 2;
				}

				if (_activity.DoorOpeningWidthPercent < 87)
				{
					return 1;
				}

				return 0;
			}
			set
			{
				// ReSharper disable once SwitchStatementMissingSomeCases
				switch (value)
				{
					case 0:
						_activity.DoorOpeningWidthPercent = 100;
						break;
					case 1:
						_activity.DoorOpeningWidthPercent = 75;
						break;
					case 2:
						_activity.DoorOpeningWidthPercent = 50;
						break;
					case 3:
						_activity.DoorOpeningWidthPercent = 25;
						break;
				}
			}
		}

		/// <summary>
		/// The top door is only offered when doors can be opened one at a time.
		/// </summary>
		public bool HasTopDoor => _activity.HasTopDoor && CanOpenDoorsIndividually;

		public bool HasMultipleDoors => _activity.HasMultipleDoors;

		public bool CanOpenDoorsIndividually => _activity.CanOpenDoorsIndividually;

		private async void OpenLeft()
		{
			try
			{
				await _activity.OpenLeft();
			}
			catch (ConnectorException)
			{
				_eventNotifier.Publish(new ConnectionRequiredEvent());
			}
			catch (Exception e)
			{
				Logger.Error(e);
			}
		}

		private async void OpenRight()
		{
			try
			{
				await _activity.OpenRight();
			}
			catch (ConnectorException)
			{
				_eventNotifier.Publish(new ConnectionRequiredEvent());
			}
			catch (Exception e)
			{
				Logger.Error(e);
			}
		}

		private async void OpenTop()
		{
			try
			{
				await _activity.OpenTop();
			}
			catch (ConnectorException)
			{
				_eventNotifier.Publish(new ConnectionRequiredEvent());
			}
			catch (Exception e)
			{
				Logger.Error(e);
			}
		}

		private async void OpenAll()
		{
			try
			{
				await _activity.OpenAll();
			}
			catch (ConnectorException)
			{
				_eventNotifier.Publish(new ConnectionRequiredEvent());
			}
			catch (Exception e)
			{
				Logger.Error(e);
			}
		}

		private async void CloseAll()
		{
			try
			{
				await _activity.CloseAll();
			}
			catch (ConnectorException)
			{
				_eventNotifier.Publish(new ConnectionRequiredEvent());
			}
			catch (Exception e)
			{
				Logger.Error(e);
			}
		}
	}
}
