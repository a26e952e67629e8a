using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Linearity
{
	/// <summary>A base workflow activity to handle a linearity adjustment</summary>
	/// <inheritdoc />
	public abstract class LinearityBaseAdjustmentActivity : PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LinearityBaseAdjustmentActivity
	{
		/// <summary>
		/// Exposes the settings read-only; the settings object is created once per activity.
		/// </summary>
		public ILinearityAdjustmentSettings Settings => _settings;

		/// <summary>Instantiates a new instance of the <see cref="LinearityBaseAdjustmentActivity" /> class.</summary>
		/// <param name="adjustment">Initialization parameter. The adjustment.</param>
		/// <param name="core">Initialization parameter. The core.</param>
		/// <param name="testSpecificationProvider"></param>
		/// <param name="builtInWeights">Initialization parameter. The built in weights.</param>
		/// <param name="balanceModeManager">Initialization parameter. The balance mode manager.</param>
		/// <param name="recordService">Initialization parameter. The record service.</param>
		/// <param name="balance">Initialization parameter. The balance.</param>
		/// <param name="eventNotifier">Initialization parameter. The event notifier.</param>
		public LinearityBaseAdjustmentActivity(ILinearityBaseAdjustment adjustment, ITestSpecificationProvider testSpecificationProvider, IBuiltInWeights builtInWeights, ICore core, IBalanceModeManager balanceModeManager, IRecordService recordService, IBalance balance, IEventNotifier eventNotifier) : base(adjustment, testSpecificationProvider, builtInWeights, core, balanceModeManager, recordService, balance, eventNotifier)
		{
			// The screen opens on the first method it offers.
			SelectedMethod = AvailableMethods[0];
		}

		/// <summary>Called when inintializing the activity asynchronously.</summary>
		/// <param name="cancellationToken">A token for observing cancel requests.</param>
		/// <returns>A task that represents the asynchronous Initialize operation.</returns>
		/// <inheritdoc />
		protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
		{
			// The specification has to be loaded before the base initialization, because the base
			// then reads the test weight unit from it.
			await OnInitializeSpecificationAsync(cancellationToken);
			await base.OnInitializeAsync(cancellationToken);
		}

		/// <summary>
		/// Called when [initialize specification asynchronous].
		/// </summary>
		/// <param name="cancellationToken">The cancellation token.</param>
		protected virtual async Task OnInitializeSpecificationAsync(CancellationToken cancellationToken)
		{
			// Assigning the specification also resets the settings to its defaults, so a
			// specification whose reference weight fails validation throws here.
			_settings.Specification = await TestSpecificationProvider.GetLinearitySpecification(cancellationToken);
		}

		private readonly LinearityAdjustmentSettings _settings = new LinearityAdjustmentSettings();

		/// <summary>
		/// The methods the user can choose from: those the OEM linearity adjustments send to the
		/// balance.
		/// </summary>
		public ObservableCollection<LinearityMethod> AvailableMethods { get; } =
			new ObservableCollection<LinearityMethod> { LinearityMethod.AdjustCommand, LinearityMethod.TaskSingleTestIterative };

		/// <summary>Called when inintializing test weight unit asynchronously.</summary>
		/// <param name="cancellationToken">A token to monitor for cancellation requests.</param>
		/// <returns>A task that represents the asynchronous OnInitializeTestWeightsAsync operation.</returns>
		/// <inheritdoc />
		protected override Task OnInitializeGetTestWeightUnitAsync(CancellationToken cancellationToken)
		{
			// Depends on the specification loaded earlier in initialization.
			TestWeightUnit = _settings.Specification.Unit;

			return Task.FromResult(0);
		}

		/// <summary>When being overriden in derived classes this executes the activity.</summary>
		/// <param name="cancellationToken">An <see cref="CancellationToken"></see> for cancellation of this method.</param>
		protected override async Task RunAsync(CancellationToken cancellationToken)
		{
			
			// The reference weight is passed to the adjustment before the base run starts it. By
			// default it is the specification's MaxCapacity, not the settings' ReferenceWeight.
			SetAdjustmentReferenceWeight();

			await base.RunAsync(cancellationToken);
		}

		/// <summary>Sets the adjustment reference weight.</summary>
		protected virtual void SetAdjustmentReferenceWeight()
		{
			((ILinearityBaseAdjustment)Adjustment).ReferenceWeight = _settings.Specification.MaxCapacity;
		}
	}
}
