using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Prism.Commands;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect
{
    /// <summary>
    /// View model of a direct connect calibration: the state, the requests of the calibration program and the
    /// tests run; Finish ends the calibration while no test runs.
    /// </summary>
    public abstract class DirectConnectBaseActivityViewModel : ObservableObject, IViewModel
    {
        protected readonly DirectConnectBaseActivity _activity;

        protected DirectConnectBaseActivityViewModel(DirectConnectBaseActivity activity)
        {
            _activity = activity;
            _activity.PropertyChanged += Activity_PropertyChanged;
            FinishCommand = new DelegateCommand(Finish, CanFinish);
        }

        public string Name => _activity.Name;

        public DirectConnectState State => _activity.State;

        public bool RequestInProgress => _activity.Service?.RequestInProgress ?? false;

        /// <summary>The requests of the calibration program, the latest first.</summary>
        public IEnumerable<DirectConnectRequest> Requests =>
            _activity.Service?.Requests.Reverse().ToList() ?? new List<DirectConnectRequest>();

        public Instruction Instruction => State == DirectConnectState.RunningTest
            ? new Instruction(LocalizationManager.Translate("Aquarius:DirectConnectRunningInstruction"))
            : new Instruction(LocalizationManager.Translate("Aquarius:DirectConnectWaitingInstruction"), LocalizationManager.Translate("Aquarius:ClickFinishToEndTheTask"));

        public DelegateCommand FinishCommand { get; }

        protected virtual bool CanFinish()
        {
            return State == DirectConnectState.WaitingForTestOrder;
        }

        protected virtual void Finish()
        {
            _activity.Finish();
        }

        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseAllPropertiesChanged();
            FinishCommand.RaiseCanExecuteChanged();
        }
    }
}
