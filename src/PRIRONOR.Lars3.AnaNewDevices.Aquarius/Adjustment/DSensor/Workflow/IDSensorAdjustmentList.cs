using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DSensor.Workflow
{
    /// <summary>
    /// The adjustment of the gain and offset of a polarized dSens sensor.
    /// </summary>
    public interface IDSensorAdjustmentList : ITestList
    {
    }
}
