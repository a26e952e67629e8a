using System.Linq;
using System.Windows.Controls;
using PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Executor;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.SevenDirect.Activities.BaseClasses.Test.InputsTest
{
    /// <summary>
    ///     View model for the <see cref="InputsTestBaseActivity" />.
    /// </summary>
    public abstract class InputsTestBaseActivityViewModel : ExecutorBaseActivityViewModel
    {
        #region fields
        /// <summary>
        /// Typed reference kept alongside the base activity so the certificate result list can be
        /// read without casting; set once in the constructor and never null afterwards.
        /// </summary>
        private readonly InputsTestBaseActivity _activity;
        #endregion fields

        #region properties

        /// <summary>
        ///     Test results imported from an as found certificate.
        /// </summary>
        public System.Collections.Generic.List<Certification.Report.CertificateReport.DataManager.CertificateTestResultItem> CertificateAsFoundTestResultItems => _activity.TestResultItems;

        /// <summary>
        ///     Visibility of certificate test result items.
        /// </summary>
        public bool VisibleCertificateAsFoundTestResultItems => CertificateAsFoundTestResultItems.Any();

        /// <summary>
        ///     Overrides the instruction.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                // While an as-found certificate exists, the step shows imported results instead of
                // measuring, so the instruction text replaces the one from the base.
                if (Activity.AnaSevenExecutorState == AnaSevenExecutorState.AsFoundCertificateExists)
                {
                    return new Instruction(Activities.Properties.AnaSevenText.ResultImportedFromAsFoundCertificate);
                }
                return base.Instruction;
            }
        }

        /// <summary>
        ///     Modify OK button title.
        /// </summary>
        public override string ProceedLabel
        {
            get
            {
                // The proceed button reads as finishing the step when results came from the
                // as-found certificate; in every other state the base label is kept.
                if (Activity.AnaSevenExecutorState == AnaSevenExecutorState.AsFoundCertificateExists)
                {
                    return PRIRONOR.Lars3.Properties.Text.Finish;
                }

                return base.ProceedLabel;
            }
        }

        #endregion properties

        #region public methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public InputsTestBaseActivityViewModel(InputsTestBaseActivity activity, ICore core) : base(activity, core)
        {
            // Checked here because the certificate list properties read through this field on
            // every binding update.
            if (activity == null)
            {
                throw new System.ArgumentNullException(nameof(activity));
            }

            _activity = activity;
        }

        /// <summary>
        ///     Activity property changed.
        /// </summary>
        protected override void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A change to the result list is raised under the view model's own property name so
            // bindings refresh; all other names go to the base handler.
            if (e.PropertyName == nameof(InputsTestBaseActivity.TestResultItems))
            {
                // The list and the visibility flag derived from it are raised together so both
                // bindings refresh when items arrive.
                RaisePropertyChanged(nameof(CertificateAsFoundTestResultItems));
                RaisePropertyChanged(nameof(VisibleCertificateAsFoundTestResultItems));
            }
            else
            {
                base._activity_PropertyChanged(sender, e);
            }
        }

        #endregion public methods
    }
}
