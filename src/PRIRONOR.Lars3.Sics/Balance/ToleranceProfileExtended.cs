/*
 * Adds min-weigh, calibration-certificate and new-name fields to ToleranceProfile, each of which
 * feeds the inherited IsModified flag.
 */
using PRIRONOR.Lars3.Balance.ToleranceProfile;

namespace PRIRONOR.Lars3.Sics.Balance
{
	public class ToleranceProfileExtended : ToleranceProfile, IToleranceProfileExtended
	{
		private bool _hasMinWeigh;
		private string _calibrationCertificateId = "";
		/// <summary>
		/// Starts as an empty string rather than null, like _calibrationCertificateId.
		/// </summary>
		private string _newToleranceProfileName = "";

		public ToleranceProfileExtended(ulong id) : base(id)
		{
		}

		public bool HasMinWeigh
		{
			get { return _hasMinWeigh; }
			set
			{
				if (value != _hasMinWeigh)
				{
					_hasMinWeigh = value;
					RaisePropertyChanged("HasMinWeigh");
					IsModified = true;
				}
			}
		}

		public string CalibrationCertificateId
		{
			get { return _calibrationCertificateId; }
			set
			{
				if (value != _calibrationCertificateId)
				{
					// Raises no notification of its own, and neither does NewToleranceProfileName,
					// so listeners see only IsModified turn true, and only on the first change
					// after it was cleared.
					_calibrationCertificateId = value;
					IsModified = true;
				}
			}
		}

		public string NewToleranceProfileName
		{
			get { return _newToleranceProfileName; }
			set
			{
				if (value != _newToleranceProfileName)
				{
					_newToleranceProfileName = value;
					IsModified = true;
				}
			}
		}
	}
}
