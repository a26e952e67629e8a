using PRIRONOR.Lars3.Balance.Weighing;
using System;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment
{
	/// <summary>
	/// State change.
	/// </summary>
	public class LinearityStep : ObservableObject
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LinearityStep"/> class.
		/// </summary>
		/// <param name="state">The new state.</param>
		/// <param name="testWeight">The test weight.</param>
		/// <param name="testWeightUnit">The test weight unit.</param>
		internal LinearityStep(LinearityState state, Weight testWeight, Unit testWeightUnit)
		{
			State = state;
			TestWeight = testWeight;
			TestWeightUnit = testWeightUnit;
		}

		/// <summary>
		/// The new state
		/// </summary>
		public LinearityState State { get; }

		/// <summary>
		/// Stays null while the step is current; the activity sets it when the next state begins or
		/// when the adjustment ends.
		/// </summary>
		private DateTime? _timestamp;

		/// <summary>
		/// The timestamp when the state has become inactive.
		/// </summary>
		public DateTime? Timestamp
		{
			get
			{
				return _timestamp;
			}

			set
			{
				// Notifies only on a real change, so bound views refresh once per step.
				if (value != _timestamp)
				{
					_timestamp = value;
					RaisePropertyChanged(nameof(Timestamp));
				}
			}
		}

		/// <summary>
		/// Test weight at the time that the state was active.
		/// </summary>
		public Weight TestWeight { get; }

		/// <summary>
		/// Test weight unit autodetected during the state.
		/// </summary>
		public Unit TestWeightUnit { get; }
	}
}
