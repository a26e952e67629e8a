using System.Collections.ObjectModel;
using JetBrains.Annotations;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Linearity
{
	/// <summary>A base ViewModel for a linearity adjustment</summary>
	/// <inheritdoc />
	public abstract class LinearityBaseAdjustmentActivityViewModel : global::PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LinearityBaseAdjustmentActivityViewModel
	{
		/// <summary>
		/// Bound from XAML, so it is not referenced from code. The casted activity must be a
		/// LinearityBaseAdjustmentActivity.
		/// </summary>
		[UsedImplicitly]
		public ObservableCollection<LinearityMethod> AvailableMethods => ((LinearityBaseAdjustmentActivity)Activity).AvailableMethods;

		/// <summary>Initializes a new instance of the <see cref="LinearityBaseAdjustmentActivityViewModel" /> class.</summary>
		/// <param name="activity">Initialization parameter. The activity.</param>
		/// <param name="eventNotifier">Initialization parameter. The event notifier.</param>
		public LinearityBaseAdjustmentActivityViewModel(LinearityBaseAdjustmentActivity activity, IEventNotifier eventNotifier) : base(activity, eventNotifier)
		{
		}
	}
}
