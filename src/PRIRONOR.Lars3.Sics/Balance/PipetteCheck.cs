/*
 * Reads and writes a pipette-check tolerance in percent with the "LH01" command: a read parses the
 * reply lines into a field, and a write sends the index 1 and the value.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Sics.Balance
{
	public class PipetteCheck : IPipetteCheck
	{
		private readonly ISicsClient _sicsClient;

		private int _tolerance;

		public PipetteCheck(ISicsClient sicsClient)
		{
			_sicsClient = sicsClient;
		}

		/// <summary>
		/// Each matching reply line overwrites _tolerance; if no line has three fields with "1" in
		/// field 1, the value from an earlier read, or 0, is returned.
		/// </summary>
		public async Task<int> GetTolerancePercentAsync(CancellationToken cancellationToken)
		{
			await new ListReadCommand(_sicsClient, ProcessNewItem, "LH01")
				.ExecuteAsync(cancellationToken, requiresExclusiveAccess: true);

			return _tolerance;
		}

		public Task SetTolerancePercentAsync(int tolerance, CancellationToken cancellationToken)
		{
			return new StatusCommand(_sicsClient, "LH01")
				.AddArgument(1)
				.AddArgument(tolerance)
				.ExecuteAsync(cancellationToken, requiresExclusiveAccess: true);
		}

		private void ProcessNewItem(IReadOnlyList<string> data)
		{
			if (data.Count == 3)
			{
				if (data[1] == "1")
				{
					_tolerance = int.Parse(data[2]);
				}
			}
		}
	}
}
