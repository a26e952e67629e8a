using System;
using System.ComponentModel;
using Prism.Commands;
using PRIRONOR.Lars3.Style.Controls;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.BaseClasses.LoadCellData
{
    /// <summary>
    /// View model of the load-cell data activities: the file to load, the cell ids of balance and
    /// file, the instruction of each step and one proceed command.
    /// </summary>
    public class LoadCellDataBaseActivityViewModel : ObservableObject, IViewModel
    {
        private readonly LoadCellDataBaseActivity _activity;
        private readonly IMediaManager _mediaManager;

        public LoadCellDataBaseActivityViewModel(LoadCellDataBaseActivity activity, IMediaManager mediaManager)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            _activity = activity;
            _mediaManager = mediaManager;
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            _activity.PropertyChanged += Activity_PropertyChanged;
        }

        public string Name => _activity.Name;

        public LoadCellDataBaseActivity Activity => _activity;

        public string FileName
        {
            get { return _activity.FileName; }
            set { _activity.FileName = value; }
        }

        public string ActCellId => _activity.ActCellId;

        public string FileCellId => _activity.FileCellId;

        public bool IsFileSelectionEnabled => _activity.State == LoadCellDataState.Ready || _activity.State == LoadCellDataState.Loading;

        public virtual Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case LoadCellDataState.Ready:
                        return _activity.IsWrongFile
                            ? new Instruction(Text.WrongLoadCellDataFileInstruction, InstructionCharacter.Warning)
                            : new Instruction(Text.SelectLoadCellDataFileInstruction);
                    case LoadCellDataState.Loading:
                        return new Instruction(Text.LoadCellDataToBalanceInstruction);
                    case LoadCellDataState.SwitchingMode:
                        return new Instruction(Text.SwitchingToServiceModeInstruction);
                    case LoadCellDataState.AwaitingApprovedModeSwitch:
                        return new Instruction(Text.AwaitingModeSwitchInstruction);
                    case LoadCellDataState.Success:
                    case LoadCellDataState.Finished:
                        return new Instruction(Text.LoadCellDataSucceededInstruction);
                    case LoadCellDataState.ErrorLoading:
                    case LoadCellDataState.Error:
                        return new Instruction(Text.LoadCellDataFailedInstruction, InstructionCharacter.Alert);
                    default:
                        return new Instruction(Text.DownloadingDataInstruction);
                }
            }
        }

        public DelegateCommand ProceedCommand { get; }

        protected virtual void Proceed()
        {
            _activity.Proceed();
        }

        protected virtual bool CanProceed()
        {
            switch (_activity.State)
            {
                case LoadCellDataState.Ready:
                    return !string.IsNullOrEmpty(_activity.FileName);
                case LoadCellDataState.Loading:
                case LoadCellDataState.Success:
                case LoadCellDataState.ErrorLoading:
                case LoadCellDataState.Error:
                    return true;
                default:
                    return false;
            }
        }

        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(IsFileSelectionEnabled));
            ProceedCommand.RaiseCanExecuteChanged();
        }
    }
}
