/*
 * Rebuilds an observable list of service records from the balance's "I85" list reply, one
 * ServiceHistoryItem per record line.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.History;
using PRIRONOR.Lars3.History;

namespace PRIRONOR.Lars3.Sics.Balance
{
	public class ServiceHistoryProvider : IServiceHistoryProvider
	{
		private readonly ISicsClient _sicsClient;
		private readonly ObservableCollection<IHistoryItem> _historyItems;

		public ObservableCollection<IHistoryItem> HistoryItems
		{
			get { return _historyItems; }
		}

		public ServiceHistoryProvider(ISicsClient sicsClient)
		{
			_sicsClient = sicsClient;
			_historyItems = new ObservableCollection<IHistoryItem>();
		}

		public async Task ReadHistoryAsync(CancellationToken cancellationToken)
		{
			// Cleared first so a repeated read replaces the list rather than appending to it;
			// listeners see a reset, then one add per record.
			_historyItems.Clear();

			await new ListReadCommand(_sicsClient, ProcessNewItem, "I85").ExecuteAsync(cancellationToken, true);
		}

		private void ProcessNewItem(IReadOnlyList<string> data)
		{
			// Lines whose first field is "A" are skipped and do not count as errors.
			if (data[0] == "A")
			{
				return;
			}

			// Any other line must have four fields, with timestamp, next service date and
			// technician name at positions 1 to 3; otherwise the whole read fails.
			if (data.Count != 4)
			{
				throw new ResponseParsingException();
			}

			var item = new ServiceHistoryItem
			{
				Name = "Service",
				Timestamp = DateTimeHelper.ParseDate(data[1]),
				NextServiceDate = DateTimeHelper.ParseDate(data[2]),
				ServiceTechnicianName = data[3]
			};

			_historyItems.Add(item);
		}
	}
}
