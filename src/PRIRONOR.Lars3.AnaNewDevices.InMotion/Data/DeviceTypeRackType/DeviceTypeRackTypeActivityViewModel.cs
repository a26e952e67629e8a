using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.ModifyData;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.DeviceTypeRackType
{
    using DeviceType = global::EModernTimes_DeviceType;
    using RackType = global::EModernTimes_RackType;

    /// <summary>
    /// View model for the device and rack type step. Both selections are mirrored from the activity
    /// through registered properties.
    /// </summary>
    public class DeviceTypeRackTypeActivityViewModel : InMotionModifyDataActivityViewModel
    {
        private DeviceTypeRackTypeActivity _activity;

        protected override string InstructionText
        {
            get { return CommonBaseClassesText.SerialNumberInstruction; }
        }

        public DeviceType SelectedDeviceType
        {
            get { return GetProperty<DeviceType>(nameof(SelectedDeviceType)); }
            set { SetProperty(nameof(SelectedDeviceType), value); }
        }

        public RackType SelectedRackType
        {
            get { return GetProperty<RackType>(nameof(SelectedRackType)); }
            set { SetProperty(nameof(SelectedRackType), value); }
        }

        public ObservableCollection<DeviceType> DeviceTypes
        {
            // The lists are the activity's own collections, so rebuilding them in the activity
            // updates the bound controls directly.
            get { return _activity.DeviceTypes; }
        }

        public ObservableCollection<RackType> RackTypes
        {
            get { return _activity.RackTypes; }
        }

        public override bool ShowResetButton
        {
            get { return false; }
        }

        public ModifyDataState State => _activity.State;

        public override Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    case ModifyDataState.Initializing:
                    case ModifyDataState.Editing:
                        // When the chosen device differs from the one stored for the detected
                        // board, an extra line tells the user the device must be connected.
                        if(_activity.SelectedDeviceType != _activity.StoredDeviceType)
                            return new Instruction(
                                    InMotionText.SelectTheDeviceAndRackType + "\r" + InMotionText.YouMustConnectTheDevice,
                                    InMotionText.ClickFinishToLoad);

                        return new Instruction(
                                    InMotionText.SelectTheDeviceAndRackType,
                                    InMotionText.ClickFinishToLoad);

                    case ModifyDataState.Loading:

                        return new Instruction(Text.DownloadingDataInstruction, CommonBaseClassesText.PleaseWait);
                    case ModifyDataState.Error:
                        return new Instruction(
                            CommonBaseClassesText.FailedInstruction,
                Text.InstrumentBusyInstruction, InstructionCharacter.Warning);

                    default:
                        return new Instruction(string.Empty);
                }
            }
        }

        public DeviceTypeRackTypeActivityViewModel(DeviceTypeRackTypeActivity activity)
            : base(activity)
        {
            _activity = activity;

            RegisterProperty<DeviceType>(_activity, nameof(SelectedDeviceType));
            RegisterProperty<RackType>(_activity, nameof(SelectedRackType));

            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        /// <summary>
        /// Any property change on the activity re-raises State and Instruction. This is how the Instruction text,
        /// which depends on State and the selections, gets refreshed.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(State));
            RaisePropertyChanged(nameof(Instruction));
        }
    }
}
