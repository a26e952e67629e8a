/*
 * Runs the set-burette-volume activity on top of the shared modify-module-data base. After the
 * base has initialized, it renames a single found property to the localized burette volume label,
 * or sets an error state when none was found. When a record is created, it looks up the DSM device
 * for each property list's module serial number under the current DSM customer. For each device
 * found, it writes a record titled with the activity name that lists the current and new volume of
 * each property.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyModuleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SetVolume
{
    public class SetVolumeActivity : ModifyModuleDataBaseActivity
    {
        /// <summary>
        /// Kept from the constructor because CreateRecord needs the DSM customer id, the record
        /// service and the device lookup.
        /// </summary>
        private readonly ICore _core;
		private readonly IRecordService _recordService;
		private readonly IArmService _armService;

        public override string ActivityNameTextId => "Aquarius:SetBuretteVolumeTitle";
        /// <summary>
        /// Set only when initialization finds no property to modify, together with the Error state.
        /// </summary>
        public bool NoBuretteError { get; private set; }

        protected override ModuleType ModuleType => ModuleType.Burette;
        public SetVolumeActivity(ISetVolumeProperties propertyList, IConnectedModuleManager moduleManager,
            ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService,
            IArmService armService) : base(propertyList, moduleManager, core,
                deviceCommunication,
                recordService, armService)
        {
            _core = core;
			_recordService = recordService;
			_armService = armService;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            // These checks read PropertiesToModify only after the base call has completed; with
            // two or more entries neither branch applies.
            if (PropertiesToModify.Count == 1)
            {
                PropertiesToModify[0].Name = AquariusText.BuretteVolume;
            }
            if (PropertiesToModify.Count == 0)
            {
                NoBuretteError = true;
                State = ModifyMultipleDataState.Error;
            }
        }

        /// <summary>
        /// Each property list produces at most one record, and only when its module's serial number
        /// resolves to a DSM device.
        /// </summary>
        protected override async void CreateRecord()
        {
            foreach (var propertiesList in PropertiesToModify)
            {
                if (propertiesList is IDevicePropertiesList propObj)
                {
                    // the  device that belongs to the serial number
                    var dsmCustomerId = _core.Context.DsmDevice.DsmCustomer.Id;
                    Device dev = null;
                    try
                    {
                        // Any failure of the lookup is swallowed and leaves dev null, so that
                        // module gets no record.
                        dev = await _armService.GetDeviceAsync(dsmCustomerId, propObj.ModuleData.SerialNumber);
                    }
                    catch { }
                    if (dev != null)
                    {
                        _recordService.StartRecord(GetType().FullName);
                        var value = new Lars3.Record.FormattedResult();
                        value.AppendTitle(new Lars3.Record.Title { Key = ActivityNameTextId });
                        // Adds one current/new pair per property; with the single volume property
                        // the record holds one title and two parameters.
                        foreach (var x in propertiesList.List)
                        {
                            value.AppendParameter(new Lars3.Record.TranslatableParameter
                            {
                                Key = "Aquarius:CurrentBuretteVolumeML",
                                Value = x.CurrentValue
                            });
                            value.AppendParameter(new TranslatableParameter
                            {
                                Key = "Aquarius:NewBuretteVolumeML",
                                Value = x.NewValue
                            });
                        }
                        _recordService.AppendPart(value);
                        _recordService.FinishRecord(dev);
                    }
                    dev = null;
                }
            }
        }
    }
}
