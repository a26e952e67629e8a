using PRIRONOR.Lars3.History;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// Reads the service history of a balance.
    /// </summary>
    public interface IServiceHistoryProvider : IHistoryProvider
    {
    }
}
