/*
 * Aquarius mainboard exchange step built on the shared board exchange activity. It turns off the
 * base class's current-model-type check and factory value update, and once the base has updated
 * the properties it disconnects from the device through the core, so later steps start without an
 * open connection.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.MainDevice.MainboardExchange.Data;
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.BoardExchange;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.BoardExchange.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.Configuration;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.MainDevice.MainboardExchange
{
    public class MainboardExchangeActivity : BoardExchangeBaseActivity
    {
        private readonly ICore _core;
        
        protected override bool CheckCurrentModelType => false;
        protected override bool UpdateFactoryValues => false;

        public override string ActivityNameTextId => "Aquarius:MainboardExchangeTitle";
        
        public MainboardExchangeActivity(IMainboardExchangeData mainboardExchangeData, ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService)
            :base(mainboardExchangeData, core, deviceCommunication, recordService, armService)
        {
            _core = core;
        }

        /// <summary>
        /// The disconnect runs only after the base update completes; if the update throws, no
        /// disconnect is made.
        /// </summary>
        protected override async Task UpdateProperties(CancellationToken cancellationToken)
        {
            await base.UpdateProperties(cancellationToken);
            await _core.DisconnectAsync(cancellationToken);
        }
    }
}
