using System;
using System.Collections.Generic;
using Prism.Commands;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Shell
{
    /// <summary>
    /// View model of the ConnectActivity: the connectors to choose from and the connect command
    /// (no connector chosen: every connector that needs no configuration is tried).
    /// </summary>
    public class ConnectActivityViewModel : ObservableObject, IViewModel
    {
        private readonly ConnectActivity _activity;
        private bool _isConnecting;
        private string _errorMessage;

        public ConnectActivityViewModel(ConnectActivity activity)
        {
            _activity = activity;
            ConnectCommand = new DelegateCommand<IConnector>(Connect, c => !IsConnecting);
        }

        public string Name => _activity.Name;

        public IEnumerable<IConnector> Connectors => _activity.Connectors;

        public DelegateCommand<IConnector> ConnectCommand { get; }

        public bool IsConnecting
        {
            get { return _isConnecting; }
            private set
            {
                _isConnecting = value;
                RaisePropertyChanged(nameof(IsConnecting));
                ConnectCommand.RaiseCanExecuteChanged();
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
    }
}
