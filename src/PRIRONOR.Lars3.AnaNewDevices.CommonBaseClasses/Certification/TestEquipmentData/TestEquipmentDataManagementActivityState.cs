/*
 * States for the test equipment data activity, from initializing through editing, loading or
 * resetting to error or finished.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.TestEquipmentData
{
  public enum TestEquipmentDataManagementActivityState
  {
    Initializing,
    SelectingFunction,
    Editing,
    Loading,
    Resetting,
    Error,
    Finished
  }
}
