/*
 * Holds the settings for a linearity adjustment: a specification, a unit taken from it, and a
 * validated reference weight, with change notifications. Assigning a specification resets the unit
 * and reference weight from it. The reference-weight setter reads Specification.Capacity1, so a
 * specification is needed before any weight is set.
 */
using System;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Linearity
{
	internal class LinearityAdjustmentSettings : ObservableObject, ILinearityAdjustmentSettings
	{
		private ILinearitySpecification _specification;
		private Weighing.Unit _measurementUnit = Weighing.Unit.Gram;
		private Weighing.Weight _referenceWeight;

		/// <inheritdoc />
		public ILinearitySpecification Specification
		{
			get => _specification;
			set
			{
				_specification = value;
				// The reset runs the specification's reference weight through the setter's checks.
				ResetToDefaults();
			}
		}

		/// <inheritdoc />
		public Weighing.Unit MeasurementUnit
		{
			get { return _measurementUnit; }
			private set
			{
				if (value == _measurementUnit)
					return;

				_measurementUnit = value;
				RaisePropertyChanged(nameof(MeasurementUnit));
			}
		}

		/// <inheritdoc />
		public Weighing.Weight ReferenceWeight
		{
			get { return _referenceWeight; }
			set
			{
				// An equal value returns before validation and raises no notification.
				if (value == _referenceWeight)
					return;

				// More than nine decimals is rejected; the message gives that limit in the current
				// unit.
				if (value.Decimals > 9)
					throw new ArgumentException(string.Format(Properties.Text.ArgumentExceptionMaxDecimals, Weighing.Weight.DecimalsInUnit(9, MeasurementUnit)));

				if (value <= Weighing.Weight.Zero)
					throw new ArgumentException(Properties.Text.ValueCannotBeZeroOrNegative);

				if (value > Specification.Capacity1)
				{
					// Only for the first weight, set by a reset, on a balance with a second
					// capacity does the message add a hint about ranges.
					if (ReferenceWeight == null && Specification.Capacity2 != null)
					{
						throw new BalanceCapacityException($"{string.Format(Properties.Text.BalanceCapacityExceptionWeightCannotExceedCapacity, Specification.Capacity1.ToString(Specification.Unit, true) + UnitMethods.LocaleInvariantAbbreviation(Specification.Unit))}{Properties.Text.MakeSureRangesAreCorrectInDsmDeviceConfig}");
					}

					throw new BalanceCapacityException(string.Format(Properties.Text.BalanceCapacityExceptionWeightCannotExceedCapacity, Specification.Capacity1.ToString(Specification.Unit, true) + UnitMethods.LocaleInvariantAbbreviation(Specification.Unit)));
				}

				_referenceWeight = value;
				RaisePropertyChanged(nameof(ReferenceWeight));
			}
		}

		/// <inheritdoc />
		public void ResetToDefaults()
		{
			MeasurementUnit = Specification.Unit;
			ReferenceWeight = Specification.ReferenceWeight;
		}

		/// <inheritdoc />
		public bool HasModifications
		{
			get
			{
				if (Specification == null)
				{
					return false;
				}

				// The weights are compared in grams, so a value entered in another unit counts as
				// unmodified if its mass matches the specification's; an unset reference weight
				// also counts as unmodified.
				if (ReferenceWeight != null && ReferenceWeight.Gram != Specification.ReferenceWeight.Gram)
				{
					return true;
				}

				return false;
			}
		}
	}
}
