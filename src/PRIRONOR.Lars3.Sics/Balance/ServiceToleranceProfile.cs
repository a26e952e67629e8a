/*
 * Wraps a WeighingSetting with two flags for service use and raises a change notification when
 * either flag or the setting changes.
 */
using System;
using PRIRONOR.Lars3.Balance.ToleranceProfile;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Sics.Balance
{
	public class ServiceToleranceProfile : ObservableObject, IServiceToleranceProfile
	{
		private bool _isModified;
		private bool _isReadabilityBlocked;

		private WeighingSetting _weighingSetting;

		public ServiceToleranceProfile(WeighingSetting weighingSetting, bool isReadabilityBlocked)
		{
			if (weighingSetting == null)
			{
				throw new ArgumentNullException("weighingSetting");
			}

			_weighingSetting = weighingSetting;
			// Goes through the property, so passing true raises IsReadabilityBlocked during
			// construction, while false stays silent because the field already holds false.
			IsReadabilityBlocked = isReadabilityBlocked;
		}

		public bool IsModified
		{
			get { return _isModified; }
			set
			{
				if (value != _isModified)
				{
					_isModified = value;
					RaisePropertyChanged("IsModified");
				}
			}
		}

		public bool IsReadabilityBlocked
		{
			get { return _isReadabilityBlocked; }
			set
			{
				if (value != _isReadabilityBlocked)
				{
					_isReadabilityBlocked = value;
					RaisePropertyChanged("IsReadabilityBlocked");
				}
			}
		}

		public WeighingSetting WeighingSetting
		{
			get { return _weighingSetting; }
			set
			{
				// Compared by reference: swapping in a different instance sets IsModified even if
				// its content is equal, while editing the current instance in place does neither.
				// Nothing here sets IsModified back to false.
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
