using System.ComponentModel;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.DirectConnect
{
    /// <summary>
    /// Binds the direct connect screen to the activity: the verification results and the Proceed
    /// command.
    /// </summary>
    public class DirectConnectMiraCalActivityViewModel : ObservableObject, IViewModel
    {
        #region Fields
        protected readonly DirectConnectMiraCalActivity _activity;
        #endregion

        #region Properties
        public string Name => _activity.Name;

        public DirectConnectMiraCalState State => _activity.State;

        public VerifyStatus SerialNumberStatus => _activity.SerialNumberStatus;

        public VerifyStatus InstrumentTypeStatus => _activity.InstrumentTypeStatus;

        public VerifyStatus MeasurementUnitStatus => _activity.MeasurementUnitStatus;

        public VerifyStatus ReadabilityStatus => _activity.ReadabilityStatus;

        public VerifyStatus LevelStatus => _activity.LevelStatus;

        public virtual bool MeasurementUnitStatusVisible { get { return true; } }

        public virtual bool ReadabilityStatusVisible { get { return true; } }

        public virtual bool LevelStatusVisible { get { return true; } }

        public bool RequestInProgress => _activity.RequestInProgress;

        public DelegateCommand ProceedCommand { get; }
        #endregion

        #region Constructors
        public DirectConnectMiraCalActivityViewModel(DirectConnectMiraCalActivity activity)
        {
            _activity = activity;
            _activity.PropertyChanged += Activity_PropertyChanged;
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
        }
        #endregion

        #region BaseActivityViewModelOverrides

        /// <summary>
        /// Proceeding is blocked while the activity is busy verifying, switching or starting the
        /// service.
        /// </summary>
        public virtual bool CanProceed()
        {
            switch (_activity.State)
            {
                case DirectConnectMiraCalState.Verifying:
                case DirectConnectMiraCalState.SwitchingBalanceMode:
                case DirectConnectMiraCalState.StartingService:
                case DirectConnectMiraCalState.RestartPending:
                    return false;
                default:
                    return true;
            }
        }

        public virtual void Proceed()
        {
            _activity.Proceed();
        }

        #endregion

        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every activity change may touch a status row, so all bindings are refreshed.
            RaiseAllPropertiesChanged();
            ProceedCommand.RaiseCanExecuteChanged();
        }
    }
}
