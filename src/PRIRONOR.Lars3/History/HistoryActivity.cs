/*
 * Abstract activity that loads history through an IHistoryProvider when activated. It exposes the
 * provider's own item collection, so views see the items the provider adds.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.History
{
    public abstract class HistoryActivity : BaseActivity
    {
        private readonly IHistoryProvider _historyProvider;

        public abstract override string Name { get; }

        protected IHistoryProvider HistoryProvider
        {
            get { return _historyProvider; }
        }

        public HistoryActivity(IHistoryProvider historyProvider)
        {
            if (historyProvider == null)
                throw new ArgumentNullException(nameof(historyProvider));

            _historyProvider = historyProvider;
        }

        public ObservableCollection<IHistoryItem> HistoryItems => _historyProvider.HistoryItems;

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                await _historyProvider.ReadHistoryAsync(cancellationToken);
            } catch (ConnectorException) {
                // A ConnectorException from the provider surfaces as ConnectionRequiredException.
                // Other exceptions propagate unchanged.
                throw new ConnectionRequiredException();
            }
        }

        public void Finish()
        {
            // The view model's close command ends the activity through this call.
            RaiseCompleted();
        }
    }
}
