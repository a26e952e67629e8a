/*
 * A named tolerance profile holding a WeighingSetting, a list of allowed units, and default and
 * calibration data. Each setter other than IsModified's raises its own notification and then sets
 * IsModified. The flag therefore records that some property changed since the caller last cleared
 * it; the class never clears it itself.
 */
using System;
using System.Collections.Generic;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.ToleranceProfile;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Sics.Balance
{
	public class ToleranceProfile : ObservableObject, IToleranceProfile
	{
		private bool _isModified;
		private string _name;
		private ulong _calibrationId;
		private bool _isDefault;
		private IEnumerable<Unit> _allowedUnits;
		private WeighingSetting _weighingSetting;

		public ToleranceProfile(ulong id)
		{
			Id = id;
			// Starts with a fresh WeighingSetting, so the property is not null after construction.
			_weighingSetting = new WeighingSetting();

		}

		public bool IsModified
		{
			get
			{
				return _isModified;
			}
			set
			{
				if (value != _isModified)
				{

					_isModified = value;
					RaisePropertyChanged("IsModified");
				}
			}
		}

		public ulong Id { get; private set; }

		public string Name
		{
			get { return _name; }
			set
			{
				// No equality check here: any assignment, even of the current name, notifies and
				// sets IsModified.
				_name = value;
				RaisePropertyChanged("Name");
				IsModified = true;
			}
		}

		public ulong CalibrationId
		{
			get { return _calibrationId; }
			set
			{
				if (value != _calibrationId)
				{
					_calibrationId = value;
					RaisePropertyChanged("CalibrationId");
					IsModified = true;
				}
			}
		}

		public bool IsDefault
		{
			get { return _isDefault; }
			set
			{
				if (value != _isDefault)
				{
					_isDefault = value;
					RaisePropertyChanged("IsDefault");
					IsModified = true;
				}
			}
		}

		public IEnumerable<Unit> AllowedUnits
		{
			get { return _allowedUnits; }
			set
			{
				// Equals is called on the new value, so it must not be null; for a List or an
				// array it compares references, so a new sequence holding the same units still
				// counts as a change.
				if (!value.Equals(_allowedUnits))
				{
					_allowedUnits = value;
					RaisePropertyChanged("AllowedUnits");
					IsModified = true;
				}
			}
		}

		public WeighingSetting WeighingSetting
		{
			get { return _weighingSetting; }
			set
			{
				if (!ReferenceEquals(value, _weighingSetting))
				{
					_weighingSetting = value;
					RaisePropertyChanged("WeighingSetting");
					IsModified = true;
				}
			}
		}
	}
}
