using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using inMotionService;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.ModifyData;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.DeviceTypeRackType
{
    using DeviceType = global::EModernTimes_DeviceType;
    using RackType = global::EModernTimes_RackType;

    /// <summary>
    /// Wizard step that detects the fitted function board and the current device and rack type. It
    /// offers only the device and rack choices valid for that board and writes the chosen pair to
    /// the instrument.
    /// </summary>
    public class DeviceTypeRackTypeActivity : InMotionModifyDataActivity
    {
        private readonly ICore _core;
        private Record.IRecordService _recordService;
        private InMotionInstrumentInfo _instrumentInfo;

        private DeviceType _initialDeviceType;

        private DeviceType _selectedDeviceType;

        public DeviceType SelectedDeviceType
        {
            get { return _selectedDeviceType; }
            set
            {
                // The rack list is rebuilt before the field changes. GenerateRackTypesCollection
                // then checks the old rack selection against the new list and falls back to its
                // first entry when the old rack does not fit the new device.
                GenerateRackTypesCollection(value);
                _selectedDeviceType = value;
                // This raises State rather than SelectedDeviceType. It still fires
                // PropertyChanged, and the view model listens for that to refresh its instruction
                // text, which compares SelectedDeviceType with StoredDeviceType.
                RaisePropertyChanged(nameof(State));
            }
        }

        private RackType _initialRackType;

        private RackType selectedRackType;

        public RackType SelectedRackType
        {
            get { return selectedRackType; }
            set
            {
                selectedRackType = value;
                RaisePropertyChanged("SelectedRackType");
            }
        }

        public ObservableCollection<DeviceType> DeviceTypes { get; } = new ObservableCollection<DeviceType>();
        public ObservableCollection<RackType> RackTypes { get; } = new ObservableCollection<RackType>();
        private DeviceType storedDeviceType;
        public DeviceType StoredDeviceType
        {
            get { return storedDeviceType;  }
            set { storedDeviceType = value; RaisePropertyChanged("StoredDeviceType"); }
        }

        public override string Name
        {
            get { return InMotionText.SetDeviceTypeTitle; }
        }

        public override string PropertyName
        {
            get { return CommonBaseClassesText.LoadSerialNumberTitle; }
        }

        /// <summary>
        /// The record key and PropertyName reuse the serial-number entries, matching
        /// ActPropertyType set in the constructor.
        /// </summary>
        protected override string RecordKeyPropertyName
        {
            get { return "Activities:SerialNumber"; }
        }

        private readonly IInMotionCommunication _inMotionCommunication;

        public DeviceTypeRackTypeActivity(
            ICore core,
            IInMotionCommunication inMotionCommunication,
            Record.IRecordService recordService)
            : base(core, inMotionCommunication, recordService)
        {
            ActPropertyType = PropertyType.SerialNumber;
            _inMotionCommunication = inMotionCommunication;
            _recordService = recordService;
            _core = core;
        }

        bool _hasPxBoard;
        bool _hasKfBoard;
        bool _hasGtBoard;

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            DeviceTypeProperty prop = new DeviceTypeProperty(PropertyName, "0", "");

            SingleStringProperty = new SingleStringProperty(prop);
            try
            {
                // Board detection is exclusive. The KF board is checked first, PX only when KF is
                // absent, and GT is assumed when neither answers. So exactly one of the three
                // flags ends up true.
                var hasKf = await Task.Run(async () => await _inMotionCommunication.HasKfFunctionBoardAsync(cancellationToken), CancellationTokenSource.Token);

                if (hasKf)
                {
                    _hasKfBoard = true;
                }
                else if (await Task.Run(async () => await _inMotionCommunication.HasPxFunctionBoardAsync(cancellationToken), CancellationTokenSource.Token))
                {
                    _hasPxBoard = true;
                }

                if (!_hasPxBoard && !_hasKfBoard)
                {
                    _hasGtBoard = true;
                }

                // The detected device type must be set before the detected rack type. Setting it
                // rebuilds RackTypes, and the rack assignment that follows would otherwise be
                // replaced by the list's first entry.
                SelectedDeviceType = await Task.Run(async () => await _inMotionCommunication.DetectDeviceType(cancellationToken), CancellationTokenSource.Token);
                _initialDeviceType = SelectedDeviceType;

                SelectedRackType = await Task.Run(async () => await _inMotionCommunication.DetectRackType(cancellationToken), CancellationTokenSource.Token);
                _initialRackType = SelectedRackType;


                // This must run after both detections because it branches on SelectedDeviceType.
                // It may overwrite the detected device type, so the rack list is rebuilt for the
                // final device afterwards.
                await GenerateDeviceTypesCollection();
                GenerateRackTypesCollection(SelectedDeviceType);

                _instrumentInfo = await Task.Run(async () => await _inMotionCommunication.GetInstrumentInfoAsync(cancellationToken), CancellationTokenSource.Token);

                Reset();
            }
            catch (Exception)
            {
                Result = ExecutorResult.Failed;
                State = ModifyDataState.Error;
            }

            await base.OnInitializeAsync(cancellationToken);
        }




        /// <summary>
        /// Returns a Task that the caller awaits. On the PX branch with an untypified or test
        /// model, the list is filled after the hardware check returns, before OnInitializeAsync
        /// moves on. An exception thrown there is caught by OnInitializeAsync's catch.
        /// </summary>
        private async Task GenerateDeviceTypesCollection()
        {
            DeviceTypes.Clear();

            if (_hasKfBoard)
            {
                if (SelectedDeviceType == DeviceType.KF_250)
                {
                    DeviceTypes.Add(DeviceType.KF_250);
                    StoredDeviceType = SelectedDeviceType;
                }
                else if (SelectedDeviceType == DeviceType.KF_250_Pro)
                {
                    DeviceTypes.Add(DeviceType.KF_250_Pro);
                    StoredDeviceType = SelectedDeviceType;
                }
            }

            if (_hasPxBoard)
            {
                // Only untypified or test units get their type from the hardware components found.
                // Typified units keep the detected type as the only choice.
                if (_core.Connection.DeviceIdentification.ModelName == "InMotion Untypified" || _core.Connection.DeviceIdentification.ModelName.ToLower().Contains("test"))
                {
                    InMotionHWDetectionResults result = await _inMotionCommunication.HwDetectionCheck(CancellationTokenSource.Token);

                    // Component checks run in order and the first match wins. With no rack drive
                    // the result is PX_Single. Otherwise the RFID rack manager wins over the
                    // heating unit, and with neither the result is PX_250.
                    if (!result.componentList.ContainsKey(EInMotionErrorSource.eInMotionErrorSource_Rack))
                    {
                        DeviceTypes.Add(DeviceType.PX_Single);
                        SelectedDeviceType = DeviceType.PX_Single;
                    }
                    else if (result.componentList.ContainsKey(EInMotionErrorSource.eInMotionErrorSource_RFID_Rack_Manager))
                    {
                        DeviceTypes.Add(DeviceType.PX_420);
                        SelectedDeviceType = DeviceType.PX_420;
                    }
                    else if (result.componentList.ContainsKey(EInMotionErrorSource.eInMotionErrorSource_PXHeatingUnit))
                    {
                        DeviceTypes.Add(DeviceType.PX_250H);
                        SelectedDeviceType = DeviceType.PX_250H;
                    }
                    else
                    {
                        DeviceTypes.Add(DeviceType.PX_250);
                        SelectedDeviceType = DeviceType.PX_250;
                    }
                }
                else
                {
                    // On a typified PX unit only the detected type is offered.
                    DeviceTypes.Add(SelectedDeviceType);
                    StoredDeviceType = SelectedDeviceType;
                }
            }

            if (_hasGtBoard)
            {
                if (SelectedDeviceType == DeviceType.Flex)
                {
                    DeviceTypes.Add(DeviceType.Flex);
                    StoredDeviceType = SelectedDeviceType;
                }
                else
                {
                    // Both checks can match. If the model name contains both "Pro" and "Max", the
                    // "Max" check runs last and Max wins. If neither matches, the detected type
                    // stays, even though only Pro and Max are listed.
                    if (_core.Connection.DeviceIdentification.ModelName.Contains("Pro"))
                    {
                        SelectedDeviceType = DeviceType.Pro;
                        StoredDeviceType = SelectedDeviceType;
                    }
                    if (_core.Connection.DeviceIdentification.ModelName.Contains("Max"))
                    {
                        SelectedDeviceType = DeviceType.Max;
                        StoredDeviceType = SelectedDeviceType;
                    }
                    DeviceTypes.Add(DeviceType.Pro);
                    DeviceTypes.Add(DeviceType.Max);
                }
            }

            // For untypified or test units the first listed entry is forced as the selection. On
            // the GT branch that is always Pro, whatever the model name said.
            if (DeviceTypes.Count > 0 && (_core.Connection.DeviceIdentification.ModelName == "InMotion Untypified" || _core.Connection.DeviceIdentification.ModelName.ToLower().Contains("test")))
            {
                SelectedDeviceType = DeviceTypes.First();
            }
        }

        private void GenerateRackTypesCollection(DeviceType selectedDeviceType)
        {
            RackTypes.Clear();

            switch (selectedDeviceType)
            {
                case DeviceType.Flex:
                    RackTypes.Add(RackType.eModernTimes_Rack_1_18_100mL);
                    RackTypes.Add(RackType.eModernTimes_Rack_1_11_250mL);
                    RackTypes.Add(RackType.eModernTimes_Rack_1_15_180mL);
                    RackTypes.Add(RackType.eModernTimes_Rack_1_27_80mL);
                    RackTypes.Add(RackType.eModernTimes_Rack_1_50_25mL);
                    RackTypes.Add(RackType.eModernTimes_Water_Rack_1_18_100mL);
                    break;
                case DeviceType.Pro:
                    RackTypes.Add(RackType.eModernTimes_Rack_3_34_100mL);
                    RackTypes.Add(RackType.eModernTimes_Rack_2_23_180mL);
                    RackTypes.Add(RackType.eModernTimes_Rack_4_69_80mL);
                    RackTypes.Add(RackType.eModernTimes_Rack_5_182_25mL);
                    RackTypes.Add(RackType.eModernTimes_Water_Rack_2_29_100mL);
                    RackTypes.Add(RackType.eModernTimes_Water_Rack_3_61_80mL);
                    break;
                case DeviceType.Max:
                    RackTypes.Add(RackType.eModernTimes_RackMax_3_55_100mL);
                    RackTypes.Add(RackType.eModernTimes_RackMax_2_24_250mL);
                    RackTypes.Add(RackType.eModernTimes_RackMax_2_43_180mL);
                    RackTypes.Add(RackType.eModernTimes_RackMax_4_113_80mL);
                    RackTypes.Add(RackType.eModernTimes_RackMax_6_303_25mL);
                    break;
                case DeviceType.KF_250:
                    RackTypes.Add(RackType.eModernTimes_KF_Rack_Compact_10mL);
                    RackTypes.Add(RackType.eModernTimes_KF_Rack_Compact_10mL_6pos);
                    break;
                case DeviceType.KF_250_Pro:
                    RackTypes.Add(RackType.eModernTimes_KF_Rack_Compact_5mL);
                    RackTypes.Add(RackType.eModernTimes_KF_Rack_Compact_10mL);
                    RackTypes.Add(RackType.eModernTimes_KF_Rack_Compact_20mL);
                    break;
                case DeviceType.PX_Single:
                    RackTypes.Add(RackType.eModernTimes_PX_Rack_Single);
                    break;
                case DeviceType.PX_250:
                    RackTypes.Add(RackType.eModernTimes_PX_Rack_250_46);
                    RackTypes.Add(RackType.eModernTimes_PX_Rack_250_36);
                    break;
                case DeviceType.PX_250H:
                    RackTypes.Add(RackType.eModernTimes_PX_Rack_250_22);
                    break;
                case DeviceType.PX_420:
                    RackTypes.Add(RackType.eModernTimes_PX_Rack_420_72);
                    RackTypes.Add(RackType.eModernTimes_PX_Rack_420_92);
                    RackTypes.Add(RackType.eModernTimes_PX_Rack_420_60);
                    RackTypes.Add(RackType.eModernTimes_PX_Rack_420_32);
                    break;
            }
            // The selection is kept only if it is valid for the new device. A device type missing
            // from the switch leaves RackTypes empty, and First() then throws
            // InvalidOperationException.
            SelectedRackType = RackTypes.Contains(SelectedRackType) ? selectedRackType : RackTypes.First();
        }

        public override async Task Execute()
        {
            // A failed initialization unloads the device before the write is attempted.
            if (State == ModifyDataState.Error)
            {
                await _core.UnloadDeviceAsync(CancellationTokenSource.Token);
            }

            try
            {
                State = ModifyDataState.Loading;


                // The rack type is written even when writing the device type has failed. Any
                // non-zero errorCode marks the step as Error.
                await Task.Run(async () =>
                {
                    var setDeviceTypeResult = await _inMotionCommunication.SetDeviceType(CancellationTokenSource.Token, SelectedDeviceType);

                    if (setDeviceTypeResult.errorCode != 0)
                    {
                        State = ModifyDataState.Error;
                    }

                    var setRackTypeResult = await _inMotionCommunication.SetRackType(CancellationTokenSource.Token, SelectedRackType);

                    if (setRackTypeResult.errorCode != 0)
                    {
                        State = ModifyDataState.Error;
                    }
                });

                if (State == ModifyDataState.Error)
                {
                    Result = ExecutorResult.Failed;
                }
                else
                {
                    Result = ExecutorResult.Passed;
                }

                // The record is created on failure too, so the audit record holds the attempted
                // selection alongside the software version.
                CreateRecord();

                State = ModifyDataState.Finished;
                RaiseCompleted();
            }
            catch (Exception)
            {
                State = ModifyDataState.Error;
            }
        }

        public override void Reset()
        {
            SingleStringProperty.Reset();
            State = ModifyDataState.Editing;
        }

        protected override void CreateRecord()
        {
            _recordService.StartRecord(GetType().FullName);

            FormattedResult result = new FormattedResult();
            // This relies on _instrumentInfo from initialization. If initialization failed before
            // reading it, the value is null and the exception is caught in Execute.
            result.AppendTableRow(new TableRow { Values = new[] { InMotionText.SwVersion, _instrumentInfo.softwareVersion } });
            result.AppendTitle(new Title { Key = " " });

            result.AppendParameter(new Parameter { Key = "InMotion:DeviceType", Value = SelectedDeviceType.GetDescription() });
            result.AppendParameter(new Parameter { Key = "InMotion:RackType", Value = SelectedRackType.GetDescription() });

            _recordService.AppendPart(result);
            _recordService.FinishRecord();
        }

        /// <summary>
        /// This is true once either selection differs from the type detected at initialization,
        /// including changes made automatically by GenerateDeviceTypesCollection.
        /// </summary>
        public override bool HasUnsavedData
        {
            get { return _initialDeviceType != SelectedDeviceType || _initialRackType != SelectedRackType; }
        }
    }
}
