using System;

namespace PRIRONOR.Lars3.Balance.DirectConnect
{
    /// <summary>
    /// One request of the calibration program as the direct connect service answered it; the
    /// activity lists these and writes them to the record.
    /// </summary>
    public class Request
    {
        public Request(DateTime dateTime, RequestedService requestedService, RequestStatus status)
        {
            DateTime = dateTime;
            RequestedService = requestedService;
            Status = status;
        }

        public DateTime DateTime { get; }

        public RequestedService RequestedService { get; }

        public RequestStatus Status { get; }
    }
}
