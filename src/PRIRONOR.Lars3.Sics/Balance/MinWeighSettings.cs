/*
 * Holds one min-weigh configuration as a set of bindable properties, each backed by a private
 * field and announced through the base class's RaisePropertyChanged under the property's own name.
 * A setter assigns and notifies only when the new value differs, so assigning the current value
 * again stays silent. Doubles compare by exact difference, strings by ordinal equality, and
 * MinWeighType and Unit through object.Equals. No property reads or computes from another, so they
 * can be set in any order.
 */
using System;
using PRIRONOR.Lars3.Balance.MinWeigh;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Sics.Balance
{
	public class MinWeighSettings : ValidatableObservableObject, IMinWeighSettings
	{
		private ulong _toleranceProfileId;
		private int _indexOfMinWeighSetting;
		private MinWeighType _minWeighType;
		/// <summary>
		/// Starts as an empty string, whereas the other string field, _minWeighMinimumWeight, stays
		/// null until assigned.
		/// </summary>
		private string _minWeighCertificateId = "";
		private double _minWeighAccuracy;
		private double _minWeighSafetyFactor;
		private double _minWeighExpansionFactor;
		private double _minWeighTareValue;
		private Unit _minWeighTareUnit;
		private double _minWeighValue;
		private Unit _minWeighUnit;
		/// <summary>
		/// Kept as text, unlike the double-valued weight fields around it.
		/// </summary>
		private string _minWeighMinimumWeight;
		private double _minAllowedMinWeight;
		private double _maxAllowedMinWeight;
		private double _warnLimit;
		private double _errorLimit;

		public ulong ToleranceProfileId
		{
			get { return _toleranceProfileId; }
			set
			{
				if (value != _toleranceProfileId)
				{
					_toleranceProfileId = value;
					RaisePropertyChanged("ToleranceProfileId");
				}
			}
		}

		public int IndexOfMinWeighSetting
		{
			get { return _indexOfMinWeighSetting; }
			set
			{
				if (value != _indexOfMinWeighSetting)
				{
					_indexOfMinWeighSetting = value;
					RaisePropertyChanged("IndexOfMinWeighSetting");
				}
			}
		}

		public MinWeighType MinWeighType
		{
			get { return _minWeighType; }
			set
			{
				// object.Equals compares the boxed values, so setting the type that is already
				// stored raises nothing.
				if (!Equals(value, _minWeighType))
				{
					_minWeighType = value;
					RaisePropertyChanged("MinWeighType");
				}
			}
		}

		public string MinWeighCertificateId
		{
			get { return _minWeighCertificateId; }
			set
			{
				if (value != _minWeighCertificateId)
				{
					_minWeighCertificateId = value;
					RaisePropertyChanged("MinWeighCertificateId");
				}
			}
		}

		public double MinWeighAccuracy
		{
			get { return _minWeighAccuracy; }
			set
			{
				// Exact comparison: a stored 0.5 set to 0.5 gives a difference of 0 and no
				// notification, while 0.5 set to 0.51 gives 0.01 > 0, so the value is stored and
				// MinWeighAccuracy is raised. Every double setter in this class uses the same
				// test.
				if (Math.Abs(value - _minWeighAccuracy) > 0)
				{
					_minWeighAccuracy = value;
					RaisePropertyChanged("MinWeighAccuracy");
				}
			}
		}

		public double MinWeighSafetyFactor
		{
			get { return _minWeighSafetyFactor; }
			set
			{
				if (Math.Abs(value - _minWeighSafetyFactor) > 0)
				{
					_minWeighSafetyFactor = value;
					RaisePropertyChanged("MinWeighSafetyFactor");
				}
			}
		}

		public string MinWeighMinimumWeight
		{
			get { return _minWeighMinimumWeight; }
			set
			{
				if (value != _minWeighMinimumWeight)
				{
					_minWeighMinimumWeight = value;
					RaisePropertyChanged("MinWeighMinimumWeight");
				}
			}
		}

		public double MinWeighExpansionFactor
		{
			get { return _minWeighExpansionFactor; }
			set
			{
				if (Math.Abs(value - _minWeighExpansionFactor) > 0)
				{
					_minWeighExpansionFactor = value;
					RaisePropertyChanged("MinWeighExpansionFactor");
				}
			}
		}

		public double MinWeighTareValue
		{
			get { return _minWeighTareValue; }
			set
			{
				if (Math.Abs(value - _minWeighTareValue) > 0)
				{
					_minWeighTareValue = value;
					RaisePropertyChanged("MinWeighTareValue");
				}
			}
		}

		public Unit MinWeighTareUnit
		{
			get { return _minWeighTareUnit; }
			set
			{
				// As in MinWeighUnit, object.Equals decides, so whether two Units count as the
				// same is up to Unit's own equality.
				if (!Equals(value, _minWeighTareUnit))
				{
					_minWeighTareUnit = value;
					RaisePropertyChanged("MinWeighTareUnit");
				}
			}
		}

		public double MinWeighValue
		{
			get { return _minWeighValue; }
			set
			{
				if (Math.Abs(value - _minWeighValue) > 0)
				{
					_minWeighValue = value;
					RaisePropertyChanged("MinWeighValue");
				}
			}
		}

		public Unit MinWeighUnit
		{
			get { return _minWeighUnit; }
			set
			{
				if (!Equals(value, _minWeighUnit))
				{
					_minWeighUnit = value;
					RaisePropertyChanged("MinWeighUnit");
				}
			}
		}

		public double WarnLimit
		{
			get { return _warnLimit; }
			set
			{
				if (Math.Abs(value - _warnLimit) > 0)
				{
					_warnLimit = value;
					RaisePropertyChanged("WarnLimit");
				}
			}
		}

		public double ErrorLimit
		{
			get { return _errorLimit; }
			set
			{
				if (Math.Abs(value - _errorLimit) > 0)
				{
					_errorLimit = value;
					RaisePropertyChanged("ErrorLimit");
				}
			}
		}

		/// <summary>
		/// The bounds are stored independently: nothing here orders MinAllowedMinWeight against
		/// MaxAllowedMinWeight or checks MinWeighValue against either.
		/// </summary>
		public double MinAllowedMinWeight
		{
			get { return _minAllowedMinWeight; }
			set
			{
				if (Math.Abs(value - _minAllowedMinWeight) > 0)
				{
					_minAllowedMinWeight = value;
					RaisePropertyChanged("MinAllowedMinWeight");
				}
			}
		}

		public double MaxAllowedMinWeight
		{
			get { return _maxAllowedMinWeight; }
			set
			{
				if (Math.Abs(value - _maxAllowedMinWeight) > 0)
				{
					_maxAllowedMinWeight = value;
					RaisePropertyChanged("MaxAllowedMinWeight");
				}
			}
		}
	}
}
