/*
 * View model for the service history list. It defines four column headers and an export format for
 * service records. Each header pairs a property name of the history item with a localized caption.
 * ExportHeader lists the same captions in the same order as the columns that ExportItem produces.
 */
using System;
using PRIRONOR.Lars3.History;
using Prism.Mvvm;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.History
{
    public class ServiceHistoryActivityViewModel : HistoryActivityViewModel
    {
        public ServiceHistoryActivityViewModel(ServiceHistoryActivity activity) : base(activity)
        {
            // The second argument names the item property the column refers to, so it must match
            // IServiceHistoryItem's member names.
            NameHeaderItem = new HeaderItemViewModel(this, "Name", Text.Name);
            ServiceDateHeaderItem = new HeaderItemViewModel(this, "Timestamp", Text.ServiceDate);
            NextServiceDateHeaderItem = new HeaderItemViewModel(this, "NextServiceDate", Text.NextServiceDate);
            ServiceTechnicianNameHeaderItem = new HeaderItemViewModel(this, "ServiceTechnicianName", Text.ServiceTechnician); ;
        }

        public HeaderItemViewModel NameHeaderItem { get; }
        public HeaderItemViewModel ServiceDateHeaderItem { get; }
        public HeaderItemViewModel NextServiceDateHeaderItem { get; }
        public HeaderItemViewModel ServiceTechnicianNameHeaderItem { get; }

        protected override string[] ExportHeader => new[] { Text.Name, Text.ServiceDate, Text.NextServiceDate, Text.ServiceTechnician };

        /// <summary>
        /// Each service record becomes exactly one row, with both dates in the current culture's
        /// short date format. Any item that is not an IServiceHistoryItem throws ArgumentException.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<string[]> ExportItem(IHistoryItem item)
        {
            var serviceHistoryItem = item as IServiceHistoryItem;
            if (serviceHistoryItem == null)
            {
                throw new ArgumentException("item");
            }

            return new[] { new[] { serviceHistoryItem.Name, serviceHistoryItem.Timestamp.ToShortDateString(), serviceHistoryItem.NextServiceDate.ToShortDateString(), serviceHistoryItem.ServiceTechnicianName } };
        }

    }
}
