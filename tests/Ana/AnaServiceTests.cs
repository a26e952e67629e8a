using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AnaInstrument;
using PRIRONOR.Lance.Platform.Services;
using PRIRONOR.Lars3.Ana.Connector;
using PRIRONOR.Lars3.Ana.Test;
using PRIRONOR.Lars3.Tests.Harness;
using static PRIRONOR.Lars3.Tests.Harness.ProgramHarness;
using Xunit;
using ServiceState = PRIRONOR.Lars3.Ana.Test.ServiceState;

namespace PRIRONOR.Lars3.Tests.Ana
{
    /// <summary>
    /// The service of an instrument with a service platform runs through the program: the core connects to a
    /// simulated density meter over USB, the service activity puts it into service mode, collects the report the
    /// instrument writes and hands it to DSM.
    /// </summary>
    public class AnaServiceTests
    {
        [Fact]
        public async Task ServiceReportIsCollectedAndSentToDsm()
        {
            var output = Path.Combine(Path.GetTempPath(), "AnaServiceTests_" + Guid.NewGuid().ToString("N"));
            var info = new InstrumentInfo { ModelName = "DensityMeter", SerialNumber = "D40-0815", SoftwareVersion = "2.1" };
            using (var instrument = new AnaInstrumentSimulator(info, 0x1209, 0x0001, "COM-ANA-TEST"))
            {
                instrument.Start();
                using var program = new ProgramHarness();
                program.AddDevice(info.ModelName, info.SerialNumber, "Density");
                await program.StartAsync();
                await program.Core.ConnectAsync(CancellationToken.None, program.Core.Connectors.OfType<AnaUsbConnector>().Single());
                try
                {
                    var service = (ServiceActivity)await program.RunActivityAsync(typeof(ServiceActivity).FullName);
                    Assert.Equal("Export/AnaService", service.OutputPath);
                    service.OutputPath = output;
                    await ProgramHarness.ActivatedAsync(service);
                    var run = service.StartAsync();

                    await Until(() => service.ServiceState == ServiceState.ReadyForService);
                    Assert.Equal(service.Data.ServiceTechnicianName, instrument.ServiceUser);
                    instrument.StartService();
                    var report = instrument.CompleteService("Cell cleaned", "Density adjusted");
                    await Until(() => service.ServiceState == ServiceState.ReadyToFinish);
                    service.Finish();
                    await run;
                    await program.WaitIdleAsync();

                    Assert.NotSame(service, program.Executor.CurrentActivity);
                    Assert.Equal(new[] { report }, service.Data.Reports);
                    Assert.Null(instrument.ServiceUser);
                    var copy = File.ReadAllBytes(Path.Combine(output, report));
                    Assert.Equal(instrument.GetFile(instrument.ReportFolder + report), copy);
                    Assert.Equal(copy, program.Dsm.GetFile("ServiceReport/" + report));
                    Assert.Contains(program.Dsm.GetServiceEvents(program.Customer.Id, info.SerialNumber), e => e.EventName == "LARS: ServiceReport");
                }
                finally
                {
                    await program.Core.Shutdown();
                    if (Directory.Exists(output))
                        Directory.Delete(output, true);
                }
            }
        }
    }
}
