/*
 * Chooses the instruction shown above the certification wizard from flags on the report activity:
 * a checksum warning first, then a completion checkmark, otherwise the base instruction.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.AnaNewDevicesCertificateReport
{
  public abstract class AnaNewDevicesCertificateReportBaseActivityViewModel : CertificateReportBaseActivityViewModel
  {
    /// <summary>
    /// Holds the same object the constructor passes to the base, so the getter can read its
    /// checksum, rights and finish flags.
    /// </summary>
    readonly CertificateReportBaseActivity _activity;

    public override Instruction Instruction
    {
      get
      {
        // Instruction above certification wizard if checksum error occured
        if (_activity.HasChecksumError && _activity.CanFinish)
          return new Instruction(CommonBaseClassesText.WorkflowChecksumError, InstructionCharacter.WarningChar);

        // Instructions to guide user through the assistant
        if (!_activity.DeviceNotInDsm && !_activity.HasNoUserRights && !_activity.IsSuspended && !_activity.HasChecksumError && _activity.CanFinish)
          return new Instruction(CommonBaseClassesText.CertificationWorkflowComplete, InstructionCharacter.CheckboxChecked);
        // Reached when CanFinish is false, or when it is true and the DeviceNotInDsm,
        // HasNoUserRights or IsSuspended flag is set.
        return base.Instruction;
      }
    }


    public AnaNewDevicesCertificateReportBaseActivityViewModel(AnaNewDevicesCertificateReportBaseActivity activity) : base(activity)
    {
      this._activity = activity;
    }
  }
}
