/*
 * Gives the function check view its instruction text, which depends on the activity's state. It
 * also offers a command that opens a maintenance document through the media manager. HasLink asks
 * the media manager on each read whether that document is available.
 */
using System;
using Prism.Commands;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.Balance.Checklist.FunctionCheck
{
	public class FunctionCheckActivityViewModel : ChecklistActivityViewModel
	{

		private readonly FunctionCheckActivity _activity;
		private readonly IMediaManager _mediaManager;

		public FunctionCheckActivityViewModel(FunctionCheckActivity activity, IMediaManager mediaManager) : base(activity)
		{
			_activity = activity;
			_mediaManager = mediaManager;
			LinkCommand = new DelegateCommand(Link);
		}

		public override Instruction Instruction
		{
			get
			{
				// Only the Started and Finished states have an instruction. Reading it in any
				// other state throws.
				switch (_activity.State)
				{
					case ChecklistActivityState.Started:
						return new Instruction(Text.FunctionalCheckInstruction);
					case ChecklistActivityState.Finished:
						return new Instruction(Text.FinishInstruction);
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		public DelegateCommand LinkCommand { get; }

		private void Link()
		{
			_mediaManager.OpenDocument("MaintenanceSopDocumentNumber");
		}

		public bool HasLink => _mediaManager.IsDocumentAvailable("MaintenanceSopDocumentNumber");
	}
}
