using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect
{
    /// <summary>
    /// Method executor of a test a calibration program orders over direct connect: it runs the test like any
    /// executor and then hands the result file it pulled from the titrator to the calibration program.
    /// </summary>
    public abstract class DirectConnectMethodExecutorBase : MethodExecutorBase, IDirectConnectMethodExecutorBase
    {
        protected DirectConnectMethodExecutorBase(ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService)
            : base(core, deviceCommunication, recordService, armService)
        {
        }

        /// <summary>
        /// The lines of the result file of the last test, once it has been read back from the titrator; no lines
        /// while the test runs or when it gave no result.
        /// </summary>
        public Task<List<string>> GetTestResults(CancellationToken cancellationToken)
        {
            var lines = new List<string>();
            if (MethodExecutorState == MethodExecutorState.MethodFinishedState && !string.IsNullOrEmpty(ResultFilename))
            {
                // The executor pulls the result to the certificate temp folder under the name of the test type.
                var path = Path.Combine(CommonBaseConstants.CertificateTempPath, ResultFilename);
                if (File.Exists(path))
                {
                    lines.AddRange(File.ReadAllLines(path));
                }
            }
            return Task.FromResult(lines);
        }
    }
}
