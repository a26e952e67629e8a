/*
 * Supplies the on-screen instruction for the external service adjustment. It adds a service-mode
 * switching message where the base view model has nothing to show.
 */
using System;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Report;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Utility;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Sensitivity.ExternalService
{
	public class ExternalServiceSensitivityAdjustmentActivityViewModel : ExternalSensitivityAdjustmentActivityViewModelBase
	{
		/// <summary>
		/// A non-empty base instruction always wins. Otherwise the SwitchingIn state shows the
		/// service-mode text, and every other state shows an empty instruction.
		/// </summary>
		public override Style.Controls.Instruction Instruction
		{
			get
			{
				var instruction = base.Instruction;
				if (instruction.Text !=String.Empty)
					return instruction;

				return Activity.State == SensitivityAdjustmentState.SwitchingIn
					? new Style.Controls.Instruction(Text.SwitchingToServiceModeInstruction)
					: new Style.Controls.Instruction("");
			}
		}
		public ExternalServiceSensitivityAdjustmentActivityViewModel(ExternalServiceSensitivityAdjustmentActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
			: base(activity, eventNotifier, mediaManager)
		{
		}
	}
}
