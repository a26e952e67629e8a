/*
 * Registers downloaded service reports with DSM through IArmService. SendServiceEvents reads the
 * report name parameter from the device info and calls CreateServiceEvent once per file, in order.
 * Each call checks its inputs and the file on disk, then queues the file for upload. After that it
 * adds a service event built from the core's DSM customer, the device serial number and the
 * session technician.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Ana
{
    public class ReportServiceEvents
    {
        private readonly ICore _core;
        private readonly IArmService _armService;
        private Logger logger = new Logger();

        public ReportServiceEvents(ICore core, IArmService armService)
        {
            _core = core;
            _armService = armService;
        }

        public async Task CreateServiceEvent(CancellationToken cancellationToken, string path, string reportName, string fileName)
        {

            // Only null is rejected here. An empty report name passes and gives an event name that
            // is just the prefix.
            if (reportName == null)
            {
                logger.Debug("Service Event Report name is empty.");
                return;
            }

            if (string.IsNullOrEmpty(fileName))
            {
                logger.Debug("Service Test Report filename is empty.");
                return;
            }

            // Example: report name R and file a.pdf give R\a.pdf, stored as Lars3\R\a.pdf in the
            // event, while the file read from disk is Path.Combine(path, "a.pdf").
            var fileWithoutPath = reportName + @"\" + fileName;
            var outputpath = path;
            // create service event for DSM
            var serviceEvent = new ServiceEvent()
            {
                CustomerId = _core.Context.DsmDevice.DsmCustomer.Id,
                DocumentLocation = "",
                EventName = "LARS: " + reportName,
                File = "Lars3\\" + fileWithoutPath,
                Result = true,
                SerialNumber = _core.Context.DsmDevice.SerialNumber,
                TechnicianId = _core.Session.User.TechnicianId,
                TimeStamp = System.DateTime.Now,
            };
            // upload report to DSM

            try
            {
                var filename = System.IO.Path.Combine(outputpath, fileName);
                // A missing file ends the call without queuing anything or adding an event, and
                // the loop in SendServiceEvents moves on to the next report.
                if (!System.IO.File.Exists(filename))
                {
                    logger.Debug("Filename does not exist:" + filename);
                    return;
                }
                await _armService.AddFileToUploadQueueAsync(
                        ServiceTools.ServiceSc,
                        filename,
                        reportName
                        );
                await _armService.AddServiceEventAsync(
                        serviceEvent.CustomerId,
                        serviceEvent.SerialNumber,
                        serviceEvent,
                        true);


            }
            catch (System.Exception e)
            {
                // The exception is rethrown after it is written to the console, so the first
                // failure stops SendServiceEvents and the later reports get no event.
                System.Console.WriteLine(e);
                throw;
            }
        }

        public async Task SendServiceEvents(CancellationToken cancellationToken, string[] Reports, string outputPath)
        {
            string reportName = string.Empty;
            // If Context or DeviceInfo is null the call is skipped and reportName stays empty,
            // which leads to the error log and early return below.
            _core.Context?.DeviceInfo?.TryReadParameter("ServiceEventResultReportName", ref reportName);

            if (string.IsNullOrEmpty(reportName))
            {
                logger.Error("ServiceEventResultReportName is null or empty.");
                return;
            }


            int counter = 1;
            // A null Reports array throws here; an empty one sends nothing.
            foreach (string filename in Reports)
            {
                logger.Debug(counter.ToString() + " " + filename);
                await CreateServiceEvent(cancellationToken, outputPath, reportName, filename);
                counter++;    
            }

        }
    }
}
