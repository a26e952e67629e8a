using System;
using System.ComponentModel.DataAnnotations;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// One certificate reference on the report screen. A field set through the view model must not
    /// be empty, so once one field of a reference is filled the other two are required.
    /// </summary>
    public class CertificateReferenceItemViewModel : ValidatableObservableObject
    {
        private readonly SettingsReportActivityViewModel _activityViewModel;
        private bool _isItemReadonly;

        public CertificateReferenceItemViewModel(CertificateReferenceItem certificateReferenceItem, SettingsReportActivityViewModel activityViewModel)
        {
            if (certificateReferenceItem == null)
            {
                throw new ArgumentNullException(nameof(certificateReferenceItem));
            }

            SettingsItem = certificateReferenceItem;
            _activityViewModel = activityViewModel;
            RegisterProperty<string>(certificateReferenceItem, nameof(CertificateType));
            RegisterProperty<string>(certificateReferenceItem, nameof(CertificateId));
            RegisterProperty<string>(certificateReferenceItem, nameof(ProfileUsed));
        }

        public CertificateReferenceItem SettingsItem { get; }

        /// <summary>
        /// The reference's key, which the delete command names.
        /// </summary>
        public string Id => SettingsItem.Key;

        [Required]
        public string CertificateType
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        [Required]
        public string CertificateId
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        [Required]
        public string ProfileUsed
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        public bool IsItemReadonly
        {
            get { return _isItemReadonly; }
            set
            {
                _isItemReadonly = value;
                RaisePropertyChanged(nameof(IsItemReadonly));
            }
        }
    }
}
