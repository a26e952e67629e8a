using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.CustomerReportXmlGenerators.MassComparator;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportFileHandler;

namespace PRIRONOR.Lars3.Balance.BaseClasses.CustomerReportFileHandler
{
    /// <summary>
    /// Customer report file handler of the balances: the collected report is written as XML,
    /// handed to the device database and its interim file removed.
    /// </summary>
    public class BalanceCustomerReportFileHandler : CustomerReportBaseFileHandler
    {
        public BalanceCustomerReportFileHandler(ICore core, IArmService armService) : base(core, armService)
        {
        }

        /// <summary>
        /// A report that cannot be written keeps its interim file and is not exported.
        /// </summary>
        public override async Task CreateDefReportXmlAsync(TypeOfReport typeOfReport)
        {
            if (typeOfReport == TypeOfReport.None)
            {
                return;
            }

            SetActTypeOfCustomerReport(typeOfReport);
            var generator = new MassComparatorXmlGenerator(GetFinalizedReportPath(), GetActCustomerReport());
            if (!generator.generateReport())
            {
                return;
            }

            await ExportReportAsync();
            DeleteFile(typeOfReport);
        }
    }
}
