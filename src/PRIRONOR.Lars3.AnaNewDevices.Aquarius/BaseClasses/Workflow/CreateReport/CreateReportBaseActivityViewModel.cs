/*
 * Abstract view model that adds nothing to the common certificate view model and narrows its
 * constructor to a CreateReportBaseActivity.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.CreateCertificate;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.CreateReport
{
    public abstract class CreateReportBaseActivityViewModel : AnaNewDevicesCreateCertificateBaseActivityViewModel
    {
        public CreateReportBaseActivityViewModel(CreateReportBaseActivity activity)
            : base(activity)
        {
        }
    }
}
