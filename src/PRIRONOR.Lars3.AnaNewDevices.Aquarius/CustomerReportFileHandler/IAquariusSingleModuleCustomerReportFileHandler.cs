
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportFileHandler
{
    /// <summary>
    /// Collects the sections of the customer report of a single module in its interim file.
    /// </summary>
    public interface IAquariusSingleModuleCustomerReportFileHandler : ICustomerReportFileHandler, IUniqueExtension
    {
    }
}
