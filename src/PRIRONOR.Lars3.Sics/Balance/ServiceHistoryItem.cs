/*
 * One service record with its date, next due date and technician; setters are internal, and
 * HasDetails is always true.
 */
using System;
using PRIRONOR.Lars3.Balance.History;

namespace PRIRONOR.Lars3.Sics.Balance
{
	public class ServiceHistoryItem : IServiceHistoryItem
	{
		public string Name { get; internal set; }

		public DateTime Timestamp { get; internal set; }

		public bool HasDetails
		{
			get { return true; }
		}

		public DateTime NextServiceDate { get; internal set; }

		public string ServiceTechnicianName { get; internal set; }

		public ServiceHistoryItem()
		{
		}
	}
}
