namespace PRIRONOR.Lars3.Checkweigher.Calibration
{
    /// <summary>
    /// Represents a calibration.
    /// </summary>
    public class Calibration : ObservableObject
    {
        /// <summary>
        /// Order.
        /// </summary>
        private CalibrationOrder _order;
        /// <summary>
        /// Result.
        /// </summary>
        private CalibrationResult _result;

        /// <summary>
        /// Gets the order.
        /// </summary>
        public CalibrationOrder Order
        {
            get
            {
                return _order;
            }
            // Only the assembly can replace the order. Each change raises PropertyChanged so that
            // bound views update.
            internal set
            {
                _order = value;
                RaisePropertyChanged(nameof(Order));
            }
        }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        public CalibrationResult Result
        {
            get
            {
                return _result;
            }

            internal set
            {
                _result = value;
                RaisePropertyChanged(nameof(Result));
            }
        }
    }
}
namespace PRIRONOR.Lars3.Checkweigher.Calibration
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Activity;

    /// <summary>
    /// Represents the calibration activity.
    /// </summary>
    public class CalibrationActivity : BaseActivity
    {
        /// <summary>
        /// The calibration manager.
        /// </summary>
        private readonly ICalibrationManager _calibrationManager;

        /// <summary>
        /// The core.
        /// </summary>
        private readonly ICore _core;

        /// <summary>
        /// The calibration.
        /// </summary>
        private Calibration _calibration;

        /// <summary>
        /// The mode.
        /// </summary>
        private CalibrationActivityMode _mode;

        /// <summary>
        /// The order export file.
        /// </summary>
        private string _orderExportFile;

        /// <summary>
        /// The result import file.
        /// </summary>
        private string _resultImportFile;

        /// <summary>
        /// The state.
        /// </summary>
        private CalibrationActivityState _state;

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationActivity" /> class.
        /// </summary>
        /// <param name="calibrationManager">The calibration manager.</param>
        /// <param name="core">The core.</param>
        public CalibrationActivity(ICalibrationManager calibrationManager, ICore core)
        {
            _calibrationManager = calibrationManager;
            _core = core;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return PRIRONOR.Lars3.Checkweigher.Properties.CheckweigherText.CalibrationActivityTitle;
            }
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        public CalibrationActivityState State
        {
            get
            {
                return _state;
            }

            private set
            {
                // A notification is raised only on a real change, so setting the same state twice
                // does not update bound views again.
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        /// <summary>
        /// Gets the mode.
        /// </summary>
        public CalibrationActivityMode Mode
        {
            get
            {
                return _mode;
            }

            private set
            {
                if (value != _mode)
                {
                    _mode = value;
                    RaisePropertyChanged(nameof(Mode));
                }
            }
        }

        /// <summary>
        /// Gets or sets the order export file.
        /// </summary>
        public string OrderExportFile
        {
            get
            {
                return _orderExportFile;
            }

            set
            {
                // In Manual mode the export path is required, because ExportOrder writes to it. In
                // AutoSendReceive mode, empty values are allowed.
                if (Mode == CalibrationActivityMode.Manual && string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException(PRIRONOR.Lars3.Properties.Text.ArgumentExceptionCannotBeEmpty);
                }

                _orderExportFile = value;
                RaisePropertyChanged(nameof(OrderExportFile));
            }
        }

        /// <summary>
        /// Gets or sets the result import file.
        /// </summary>
        public string ResultImportFile
        {
            get
            {
                return _resultImportFile;
            }

            set
            {
                // In Manual mode the import path is required, because ImportResults reads from it.
                if (Mode == CalibrationActivityMode.Manual && string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException(PRIRONOR.Lars3.Properties.Text.ArgumentExceptionCannotBeEmpty);
                }

                _resultImportFile = value;
                RaisePropertyChanged(nameof(ResultImportFile));
            }
        }

        /// <summary>
        /// Gets the calibration.
        /// </summary>
        public Calibration Calibration
        {
            get
            {
                return _calibration;
            }

            private set
            {
                _calibration = value;
                RaisePropertyChanged(nameof(Calibration));
            }
        }

        /// <summary>
        /// Gets a value indicating whether there is a newer order.
        /// </summary>
        public bool HasNewerOrder { get; private set; }

        /// <summary>
        /// Called when the activity is being initialized.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task.</returns>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Initialize runs on a worker thread so that it does not block the UI.
                // Cancellation before it starts skips the mode and the loading.
                await Task.Run(() =>
                {
                    _calibrationManager.Initialize();
                }, cancellationToken);
                // Automatic transfer is used only while the core is connected to the checkweigher. Otherwise
                // orders and results go through exported and imported files.
                Mode = _core.CoreState == CoreState.Connected ? CalibrationActivityMode.AutoSendReceive : CalibrationActivityMode.Manual;

                LoadCalibration();
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Loads the calibration.
        /// </summary>
        private void LoadCalibration()
        {
            var newOrder = _calibrationManager.GetNewOrders().ToList();
            var pendingOrder = _calibrationManager.GetPendingOrders().ToList();

            // A pending order takes priority over new ones. Any new orders are not deleted here,
            // only flagged through HasNewerOrder.
            if (pendingOrder.Any())
            {
                HasNewerOrder = newOrder.Any();
                Calibration = pendingOrder.First();
                if (pendingOrder.First().Order.IsExpired)
                {
                    State = CalibrationActivityState.OrderExpired;
                }
                else
                {
                    State = CalibrationActivityState.OrderTransferred;
                }
            }
            else if (newOrder.Any())
            {
                HasNewerOrder = false;
                Calibration = newOrder.First();

                // Only the first new order is kept. All later ones are deleted from the manager.
                for (int i = 1; i < newOrder.Count; i++)
                {
                    _calibrationManager.Delete(newOrder[i]);
                }

                if (Calibration.Order.IsExpired)
                {
                    State = CalibrationActivityState.OrderExpired;
                }
                else
                {
                    State = CalibrationActivityState.OrderReady; 
                }
            }
            else
            {
                State = CalibrationActivityState.NoOrder;
            }
        }

        /// <summary>
        /// Finishes this instance.
        /// </summary>
        public void Finish()
        {
            // Expired orders are removed when the activity finishes. Other orders are kept for
            // later runs.
            if (State == CalibrationActivityState.OrderExpired)
            {
                _calibrationManager.Delete(_calibration);
            }

            State = CalibrationActivityState.Finished;

            RaiseCompleted();
        }

        /// <summary>
        /// Transfers the order.
        /// </summary>
        /// <returns>The task.</returns>
        /// <exception cref="System.InvalidOperationException"></exception>
        public async Task TransferOrder()
        {
            // An order can be sent only from OrderReady. On any failure, the state goes back to
            // OrderReady so the send can be retried, and the exception is passed on.
            if (State != CalibrationActivityState.OrderReady)
            {
                throw new InvalidOperationException();
            }

            try
            {
                if (Mode == CalibrationActivityMode.AutoSendReceive)
                {
                    State = CalibrationActivityState.OrderTransferring;
                    await _calibrationManager.TransferOrder(Calibration, CancellationTokenSource.Token);

                    State = CalibrationActivityState.OrderTransferred;
                }
                else
                {
                    await _calibrationManager.ExportOrder(Calibration, OrderExportFile, CancellationTokenSource.Token);
                    State = CalibrationActivityState.OrderTransferred;
                }
            }
            catch (Exception)
            {
                State = CalibrationActivityState.OrderReady;
                throw;
            }
        }

        /// <summary>
        /// Transfers the results.
        /// </summary>
        /// <returns>The task.</returns>
        /// <exception cref="System.InvalidOperationException"></exception>
        public async Task TransferResults()
        {
            // Results can be fetched after a transfer, or again after an earlier attempt found no
            // results or failed.
            if (State != CalibrationActivityState.OrderTransferred && State != CalibrationActivityState.NoResultsAvailable && State != CalibrationActivityState.ResultTransferFailed)
            {
                throw new InvalidOperationException();
            }

            try
            {
                if (Mode == CalibrationActivityMode.AutoSendReceive)
                {
                    State = CalibrationActivityState.CheckingForResults;
                    await _calibrationManager.TransferResults(Calibration, CancellationTokenSource.Token);
                    State = CalibrationActivityState.ResultsTransferred;
                }
                else
                {
                    await _calibrationManager.ImportResults(Calibration, ResultImportFile, CancellationTokenSource.Token);

                    State = CalibrationActivityState.ResultsTransferred;
                }
            }
            catch (InvalidOperationException)
            {
                State = CalibrationActivityState.NoResultsAvailable;
                throw;
            }
            catch (Exception)
            {
                State = CalibrationActivityState.ResultTransferFailed;
                throw;
            }
        }

        /// <summary>
        /// Creates a fake order.
        /// </summary>
        /// <returns>The task.</returns>
        public async Task CreateFakeOrder()
        {
            await _calibrationManager.CreateFakeOrder();
        }

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        public void Delete()
        {
            // Loading again right after the delete selects the next pending or new order, or
            // NoOrder.
            _calibrationManager.Delete(Calibration);
            LoadCalibration();
        }
    }
}
namespace PRIRONOR.Lars3.Checkweigher.Calibration
{
    using Microsoft.Win32;
    using System.Windows;

    /// <summary>
    /// The calibration activity view.
    /// </summary>
    public partial class CalibrationActivityView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationActivityView" /> class.
        /// </summary>
        public CalibrationActivityView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Buttons the browse export location on click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonBrowseExportLocation_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog
            {
                FileName = ((CalibrationActivityViewModel)DataContext).Order.Order.FileName,
                DefaultExt = ".xml",
                Filter = "XML documents (.xml)|*.xml",
                InitialDirectory = @"c:\"
            };

            if (dialog.ShowDialog() == true)
            {
                ((CalibrationActivityViewModel)DataContext).OrderExportFile = dialog.FileName;
            }
        }

        /// <summary>
        /// Buttons the browse import location on click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonBrowseImportLocation_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Multiselect = false,
                DefaultExt = ".xml",
                Filter = "XML documents (.xml)|*.xml"
            };

            if (dialog.ShowDialog() == true)
            {
                ((CalibrationActivityViewModel)DataContext).ResultImportFile = dialog.FileName;
            }
        }

        private void ActivityView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void ActivityView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
