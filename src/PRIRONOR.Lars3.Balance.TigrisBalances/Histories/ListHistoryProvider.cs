using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.History;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Histories
{
	/// <summary>
	/// Reads a history list of the balance with one list command and turns each well-formed row into
	/// an item. Rows that fail a check are logged and dropped.
	/// </summary>
	public abstract class ListHistoryProvider : IHistoryProvider
	{
		private static readonly ILogger Logger = new Logger();

		private readonly ISicsClient _sicsClient;
		private readonly string _command;
		private readonly ObservableCollection<IHistoryItem> _historyItems = new ObservableCollection<IHistoryItem>();

		protected ListHistoryProvider(ISicsClient sicsClient, string command)
		{
			if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));

			_sicsClient = sicsClient;
			_command = command;
		}

		public ObservableCollection<IHistoryItem> HistoryItems => _historyItems;

		/// <summary>
		/// Cleared first so a repeated read replaces the list; items are added as the rows arrive.
		/// </summary>
		public async Task ReadHistoryAsync(CancellationToken cancellationToken)
		{
			_historyItems.Clear();

			await new ListReadCommand(_sicsClient, ProcessNewItem, _command).ExecuteAsync(cancellationToken);
		}

		/// <summary>
		/// A row holds the entry number (1), the date as day.month.year (2), the 24-hour time (3)
		/// and three fields of the item (4 to 6). The closing "A" line holds no row.
		/// </summary>
		private void ProcessNewItem(IReadOnlyList<string> data)
		{
			if (data.Count == 1 && data[0] == "A")
			{
				return;
			}

			if (data.Count != 7)
			{
				Logger.Error("Wrong data count:" + data.Count);
				Logger.Error(String.Join(",", data));
				return;
			}

			DateTime timestamp;
			if (!DateTime.TryParseExact(data[2] + " " + data[3], "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out timestamp))
			{
				Logger.Error("Parse Error (Timestamp):" + data[2] + " " + data[3]);
				return;
			}

			_historyItems.Add(CreateItem(data, timestamp));
		}

		/// <summary>
		/// Builds the item of a checked row from its fields 4 to 6 and its timestamp.
		/// </summary>
		protected abstract IHistoryItem CreateItem(IReadOnlyList<string> data, DateTime timestamp);
	}
}
