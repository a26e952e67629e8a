using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.History;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.History
{
    /// <summary>
    /// Shows the service history the balance keeps.
    /// </summary>
    public class ServiceHistoryActivity : HistoryActivity
    {
        public ServiceHistoryActivity(IServiceHistoryProvider serviceHistoryProvider) : base(serviceHistoryProvider)
        {
        }

        public override string Name => Text.ServiceHistoryTitle;
    }
}
