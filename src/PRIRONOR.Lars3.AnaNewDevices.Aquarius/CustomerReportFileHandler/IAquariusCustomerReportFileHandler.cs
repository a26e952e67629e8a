
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportFileHandler
{
    /// <summary>
    /// Collects the sections of an Aquarius customer report in its interim file.
    /// </summary>
    public interface IAquariusCustomerReportFileHandler : ICustomerReportFileHandler, IUniqueExtension
    {
    }
}
