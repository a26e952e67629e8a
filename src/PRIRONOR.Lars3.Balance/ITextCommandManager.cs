using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// Sends lists of plain text commands (for example type data) to the balance.
    /// </summary>
    public interface ITextCommandManager
    {
        /// <summary>
        /// Sends the commands in order and returns how many were sent.
        /// </summary>
        Task<int> LoadCommandListAsync(List<string> commandList, CancellationToken cancellationToken);
    }
}
