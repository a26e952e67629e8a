/*
 * States of the preparation activity, including a separate error state for missing files.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.Preparation
{
  public enum PreparationActivityState
  {
    Initialize,
    CheckingFiles,
    Started,
    ReadyToFinish,
    Finished,
    MissingFileError
  }
}
