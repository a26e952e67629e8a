namespace PRIRONOR.Lars3.DSM.Arm.V1
{
  /// <summary>
  /// The tools known to the device database; files, rights and events are kept per tool.
  /// </summary>
  public enum ServiceTools
  {
    Lars,
    Lars3,
    LarsGerMaintenanceII,
    Workflow,
    WorkFlowPro,
    Dsm,
    DaVinci,
    BalanceFunctions,
    ParameterSettingsReport,
    WeighingSettingsReport,
    ServiceSc
  }
}
