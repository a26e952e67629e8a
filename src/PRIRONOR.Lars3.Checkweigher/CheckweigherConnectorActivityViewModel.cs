/*
 * Backs the connect screen. It exposes the connector's host, demo flag and local file path as
 * validated properties. ConnectCommand is enabled only while there are no validation errors and
 * the core is Ready or Disconnected. An Instruction line is built from the last connect error or,
 * failing that, the current core state. Any property change on the activity refreshes the command
 * and the state-derived properties, and connect failures are caught and shown as the instruction
 * instead of escaping.
 */
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace PRIRONOR.Lars3.Checkweigher
{
    /// <summary>
    /// View model for CheckweigherConnectorActivity
    /// </summary>
    public class CheckweigherConnectorActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private readonly CheckweigherConnectorActivity _activity;
        /// <summary>
        /// Message of the last failed connect, which overrides the state-based instruction while it
        /// is non-null. It is cleared at the start of each Connect.
        /// </summary>
        private string                                 _errorMessage;

        public CheckweigherConnectorActivityViewModel(CheckweigherConnectorActivity activity)
        {
            _activity = activity;

            // CanConnect is re-queried whenever Host or LocalFilePath changes. It is also
            // re-queried on any activity property change, such as CoreState, through
            // _activity_PropertyChanged.
            ConnectCommand = new DelegateCommand(Connect, CanConnect).ObservesProperty(() => Host).ObservesProperty(() => LocalFilePath);
            _activity.PropertyChanged += _activity_PropertyChanged;
            // The registered names match the Host, UseLocalDemo and LocalFilePath properties
            // below, which read and write through GetProperty and SetProperty.
            RegisterProperty<string>(LanConfiguration, nameof(LanConfiguration.Host));
            RegisterProperty<bool>(LanConfiguration, nameof(LanConfiguration.UseLocalDemo));
            RegisterProperty<string>(LanConfiguration, nameof(LanConfiguration.LocalFilePath));
        }

        protected LanConfiguration LanConfiguration { get { return _activity.Configuration; } }

        /// <summary>
        /// Initiate connection to the Checkweigher
        /// </summary>
        public DelegateCommand ConnectCommand { get; }


        /// <summary>
        /// Get summarizing instructions for current situation
        /// </summary>
        public Instruction Instruction
        {
            get
            {
               
                // A stored error wins over every core state until the next Connect clears it.
                if (_errorMessage != null)
                {
                    return new Instruction(_errorMessage, InstructionCharacter.Error);
                }

                // Ready and Disconnected share the ready text, and Connecting and
                // ScanningForDevice share the connecting text. Other states, such as Connected,
                // fall through to an empty instruction.
                switch (_activity.CoreState) 
                {
                    case CoreState.Ready:
                    case CoreState.Disconnected:
                        return new Instruction(Properties.CheckweigherConnectorText.ConnectReadyInstruction);
                    case CoreState.LoadingDevice:
                        return new Instruction(PRIRONOR.Lars3.Properties.Text.CoreStateLoadingDevice);
                    case CoreState.Connecting:
                    case CoreState.ScanningForDevice:
                        return new Instruction(PRIRONOR.Lars3.Properties.Text.CoreStateConnecting);
                }
                // Unknown state
                return new Instruction("");
            }
        }

        /// <summary>
        /// Get and Set host address
        /// </summary>
        public string Host
        {
            get
            {
                return GetProperty<string>();
            }
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Get the list of recent host addresses
        /// </summary>
        public StringCollection RecentHosts
        {
            get { return LanConfiguration.RecentHosts; }
        }

        /// <summary>
        /// Get and Set the local file path.
        /// </summary>
        public string LocalFilePath
        {
            get { return GetProperty<string>(); }
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Get and Set value to use Host as File drive or as a ftp address.
        /// </summary>
        public bool UseLocalDemo
        {
            get
            {
                return GetProperty<bool>();
            }
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(() => IsEditable);

                // Switching between demo folder and FTP re-validates Host. The local file path is
                // validated only in demo mode, and its error is cleared otherwise.
                Validate(() => Host, true);

                if (!UseLocalDemo)
                {
                    //if not using the local demo then there's no point in complaining
                    //about the local file path.
                    ClearError(() => LocalFilePath);
                }
                else
                {
                    Validate(() => LocalFilePath, true);
                }
            }
        }

        /// <summary>
        /// Gets whether the configuration can be edited
        /// </summary>
        public bool IsEditable
        {
            get
            {
                // Editing is allowed in exactly the two states in which CanConnect can also be
                // true.
                return _activity.CoreState == CoreState.Ready ||
                       _activity.CoreState == CoreState.Disconnected;
            }
        }

        /// <summary>
        /// Name of the activity
        /// </summary>
        public string Name
        {
            get { return _activity.Name; }
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The activity raises this for CoreState, so a state change re-enables or disables the
            // command and refreshes the text, editability and host list.
            ConnectCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => Instruction);
            RaisePropertyChanged(() => IsEditable);
            RaisePropertyChanged(() => RecentHosts);
        }

        /// <summary>
        /// Because this is async void, the catch block is the only place a connect failure can be
        /// handled. The failure is stored and shown through Instruction.
        /// </summary>
        private async void Connect()
        {
            try
            {
                _errorMessage = null;
                await _activity.Connect();
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                RaisePropertyChanged(() => Instruction);
            }
        }

        private bool CanConnect()
        {
            // HasErrors blocks connecting while any registered property has a validation error.
            return !HasErrors &&
                    (_activity.CoreState == CoreState.Ready ||
                    _activity.CoreState == CoreState.Disconnected);
        }
    }
}
