namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// One reference to a calibration certificate in the settings report: its type, its id and
    /// the profile it was made with.
    /// </summary>
    public class CertificateReferenceItem : ObservableObject
    {
        private string _certificateType;
        private string _certificateId;
        private string _profileUsed;

        public string Key { get; set; }

        public string CertificateType
        {
            get { return _certificateType; }
            set
            {
                _certificateType = value;
                RaisePropertyChanged(nameof(CertificateType));
            }
        }

        public string CertificateId
        {
            get { return _certificateId; }
            set
            {
                _certificateId = value;
                RaisePropertyChanged(nameof(CertificateId));
            }
        }

        public string ProfileUsed
        {
            get { return _profileUsed; }
            set
            {
                _profileUsed = value;
                RaisePropertyChanged(nameof(ProfileUsed));
            }
        }

        /// <summary>
        /// True while nothing is entered.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(CertificateType) && string.IsNullOrEmpty(CertificateId) && string.IsNullOrEmpty(ProfileUsed);
    }
}
