using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.History;
using PRIRONOR.Lars3.History;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Histories.ChangeHistory
{
	/// <summary>
	/// Reads the balance's change history rows (XU0004) and turns each well-formed row into a
	/// ChangeHistoryItem. Rows that fail a check are logged and dropped.
	/// </summary>
	public class ChangeHistoryProvider : IChangeHistoryProvider
	{
		private static readonly ILogger Logger = new Logger();

		private readonly ISicsClient _sicsClient;
		private readonly ObservableCollection<IHistoryItem> _historyItems = new ObservableCollection<IHistoryItem>();

		public ChangeHistoryProvider(ISicsClient sicsClient)
		{
			if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));

			_sicsClient = sicsClient;
		}

		public ObservableCollection<IHistoryItem> HistoryItems => _historyItems;

		/// <summary>
		/// Cleared first so a repeated read replaces the list; items are added as the rows arrive.
		/// </summary>
		public async Task ReadHistoryAsync(CancellationToken cancellationToken)
		{
			_historyItems.Clear();

			await new ListReadCommand(_sicsClient, ProcessNewItem, "XU0004").ExecuteAsync(cancellationToken);
		}

		/// <summary>
		/// A row holds the change number (1), the date as day.month.year (2), the 24-hour time (3),
		/// the setting changed (4) and the user's name (5) and id (6). The closing "A" line holds
		/// no row.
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

			_historyItems.Add(new ChangeHistoryItem
			{
				Name = data[4],
				Timestamp = timestamp,
				UserName = data[5],
				UserId = data[6]
			});
		}
	}
}
