/*
 * Uses the base balance customer report file handler unchanged, passing it the core and
 * IArmService.
 */
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Balance.BaseClasses.CustomerReportFileHandler;

namespace PRIRONOR.Lars3.Balance.CustomerReportFileHandler
{
	public class CustomerReportFileHandler : BalanceCustomerReportFileHandler
	{
		public CustomerReportFileHandler(ICore core, IArmService armService) : base(core, armService)
		{
		}
	}
}
