using System;
using System.ComponentModel;
using PRIRONOR.Lars3.WorkflowBase.CreateRecord;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.CreateCertificate
{
    /// <summary>
    /// View model of the create certificate step: the entries go to the settings of the activity,
    /// whose checks become validation errors that block Proceed.
    /// </summary>
    public abstract class AnaNewDevicesCreateCertificateBaseActivityViewModel : CreateRecordBaseActivityViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnaNewDevicesCreateCertificateBaseActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The activity.</param>
        protected AnaNewDevicesCreateCertificateBaseActivityViewModel(AnaNewDevicesCreateCertificateBaseActivity activity)
            : base(activity)
        {
            if (activity == null)
                throw new ArgumentNullException(nameof(activity));

            // Each property is backed by the settings object, so validation exceptions thrown there
            // surface as errors on this view model.
            RegisterProperty<string>(activity.Settings, nameof(NextServiceDate));
            RegisterProperty<string>(activity.Settings, nameof(Remarks));
            ErrorsChanged += ViewModel_ErrorsChanged;
        }

        /// <summary>
        /// Gets or sets the next service date.
        /// </summary>
        public string NextServiceDate
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value ?? string.Empty); }
        }

        /// <summary>
        /// Gets or sets the remarks.
        /// </summary>
        public string Remarks
        {
            get { return GetProperty<string>(); }
            set { SetProperty(value); }
        }

        /// <inheritdoc />
        protected override bool CanProceed()
        {
            // Proceeding is blocked while any entry has a validation error.
            return !HasErrors && base.CanProceed();
        }

        private void ViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
        }
    }
}
