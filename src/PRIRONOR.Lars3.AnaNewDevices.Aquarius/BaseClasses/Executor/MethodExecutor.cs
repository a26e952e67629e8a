using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor
{
    /// <summary>
    /// Runs the Aquarius functional tests and adjustments as <see cref="MethodExecutorBase"/> does,
    /// formatting the result with the table of its test type.
    /// </summary>
    public class MethodExecutor : MethodExecutorBase, IMethodExecutor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MethodExecutor"/> class.
        /// </summary>
        public MethodExecutor(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService)
            : base(core, deviceCommunication, recordService, armService)
        {
        }
    }
}
