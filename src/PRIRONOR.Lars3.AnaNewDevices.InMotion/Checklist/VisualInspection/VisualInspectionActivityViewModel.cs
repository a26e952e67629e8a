/*
 * Drives the visual-inspection step from the UI: it shows a fixed instruction while the step is
 * active, and on Proceed it starts or finishes the activity depending on its state.
 */
using System;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Converter;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.VisualInspection
{
	public class VisualInspectionActivityViewModel : ChecklistActivityViewModel
	{

		#region VisualInspectionActivityViewModel


		private readonly VisualInspectionActivity _activity;
		private readonly IEventNotifier _eventNotifier;

		public VisualInspectionActivityViewModel(VisualInspectionActivity activity, IEventNotifier eventNotifier)
			: base(activity)
		{
			if (activity == null)
			{
				throw new ArgumentNullException("activity");
			}
			if (eventNotifier == null)
			{
				throw new ArgumentNullException("eventNotifier");
			}
			_activity = activity;
			_eventNotifier = eventNotifier;
		}

		public override Instruction Instruction
		{
			get
			{
				// Any state other than the three listed throws ArgumentOutOfRangeException.
				switch (_activity.State)
				{
					case ChecklistActivityState.Started:
					case ChecklistActivityState.ReadyToFinish:
					case ChecklistActivityState.Finished:
						return new Instruction(InMotionText.VisualInspectionInstruction);
				}

				throw new ArgumentOutOfRangeException();
			}
		}

		public override async void Proceed()
		{
			// Being async void, this method cannot be awaited, so every failure is handled here:
			// cancellation is ignored, connector failures publish a ConnectionRequiredEvent, and
			// anything else is logged.
			try
			{
				// Only AwaitingStart and ReadyToFinish act; in any other state Proceed does
				// nothing.
				switch (_activity.State)
				{
					case ChecklistActivityState.AwaitingStart:
						await _activity.StartAsync();
						break;
					case ChecklistActivityState.ReadyToFinish:
						await _activity.Finish();
						break;
				}
			}
			catch (OperationCanceledException)
			{
			}
			catch (ConnectorException)
			{
				_eventNotifier.Publish(new ConnectionRequiredEvent());
			}
			catch (Exception exception)
			{
				new Logger().Error(exception);
			}
		}

		#endregion
	}
}
