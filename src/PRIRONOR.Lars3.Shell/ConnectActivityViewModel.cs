using System;
using System.Collections.Generic;
using Prism.Commands;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Shell
{
    /// <summary>
    /// View model of the ConnectActivity: the connectors to choose from, the configuration of the
    /// chosen one for the view to edit, the connect command (no connector chosen: every connector
    /// that needs no configuration is tried) and the offline load.
    /// </summary>
    public class ConnectActivityViewModel : ObservableObject, IViewModel
    {
        private readonly ConnectActivity _activity;
        private bool _isConnecting;
        private string _errorMessage;
        private IConnector _selectedConnector;

        public ConnectActivityViewModel(ConnectActivity activity)
        {
            _activity = activity;
            ConnectCommand = new DelegateCommand<IConnector>(Connect, c => !IsConnecting);
            LoadOfflineCommand = new DelegateCommand(LoadOffline, () => !IsConnecting);
        }

        public string Name => _activity.Name;

        public IEnumerable<IConnector> Connectors => _activity.Connectors;

        public DelegateCommand<IConnector> ConnectCommand { get; }

        public DelegateCommand LoadOfflineCommand { get; }

        public IConnector SelectedConnector
        {
            get { return _selectedConnector; }
            set
            {
                _selectedConnector = value;
                RaisePropertyChanged(nameof(SelectedConnector));
                RaisePropertyChanged(nameof(Configuration));
            }
        }

        /// <summary>
        /// The settings of the chosen connector (e.g. host and port of a LAN connector), edited in
        /// the view before connecting; null when it needs none.
        /// </summary>
        public IConfiguration Configuration => _selectedConnector?.Configuration;

        public bool IsConnecting
        {
            get { return _isConnecting; }
            private set
            {
                _isConnecting = value;
                RaisePropertyChanged(nameof(IsConnecting));
                ConnectCommand.RaiseCanExecuteChanged();
                LoadOfflineCommand.RaiseCanExecuteChanged();
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set
            {
                _errorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        private async void Connect(IConnector connector)
        {
            IsConnecting = true;
            ErrorMessage = null;
            try
            {
                await _activity.ConnectAsync(connector);
            }
            catch (Exception exception)
            {
                ErrorMessage = exception.Message;
            }
            finally
            {
                IsConnecting = false;
            }
        }

        private void LoadOffline()
        {
            ErrorMessage = null;
            try
            {
                _activity.LoadOffline();
            }
            catch (Exception exception)
            {
                ErrorMessage = exception.Message;
            }
        }
    }
}
