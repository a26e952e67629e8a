using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.BoardExchange.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.BoardExchange
{
    /// <summary>
    /// After a board of the titrator was exchanged, writes the values the new board must hold (e.g.
    /// the serial number of the titrator as DSM has it). The values on the board are read first;
    /// the new values are written on Execute.
    /// </summary>
    public abstract class BoardExchangeBaseActivity : ModifyMultipleDataActivity
    {
        private readonly IBoardExchangeBaseData _boardExchangeData;

        /// <summary>
        /// Gets whether the model type of the titrator is checked before the values are written.
        /// </summary>
        protected abstract bool CheckCurrentModelType { get; }

        /// <summary>
        /// Gets whether the factory values of the board are written too.
        /// </summary>
        protected abstract bool UpdateFactoryValues { get; }

        /// <inheritdoc/>
        protected override bool IsMainDevice => true;

        /// <inheritdoc/>
        public override IReadOnlyList<IDevicePropertiesBaseList> PropertiesToModify => _boardExchangeData.PropertiesList;

        /// <inheritdoc/>
        public override bool HasUnsavedData => _boardExchangeData.HasUnsavedData;

        /// <summary>
        /// Gets whether DSM holds the values the new board must get.
        /// </summary>
        public bool IsInitialDataValid => _boardExchangeData.IsInitialDataValid;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoardExchangeBaseActivity"/> class.
        /// </summary>
        protected BoardExchangeBaseActivity(IBoardExchangeBaseData boardExchangeData, ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService)
            : base(core, deviceCommunication, recordService, armService)
        {
            if (boardExchangeData == null) throw new ArgumentNullException(nameof(boardExchangeData));
            _boardExchangeData = boardExchangeData;
        }

        /// <summary>
        /// Reads the values the board holds now; the new values are not read.
        /// </summary>
        protected override IReadOnlyList<SingleStringBaseDeviceProperty> GetPropertiesToRead(IDevicePropertiesBaseList propertiesList)
        {
            return propertiesList is IBoardExchangeDevicePropertyList list
                ? new[] { list.BoardExchangeData.Properties.First() }
                : base.GetPropertiesToRead(propertiesList);
        }

        /// <summary>
        /// Writes the new values (and the factory values where they are updated).
        /// </summary>
        protected override IReadOnlyList<SingleStringBaseDeviceProperty> GetPropertiesToModify(IDevicePropertiesBaseList propertiesList)
        {
            if (!(propertiesList is IBoardExchangeDevicePropertyList list))
            {
                return base.GetPropertiesToModify(propertiesList);
            }
            var result = new List<SingleStringBaseDeviceProperty> { list.BoardExchangeData.Properties.Last() };
            var factoryValue = UpdateFactoryValues ? list.BoardExchangeData.GetNewFactoryDevicePropertyIfExchanged() : null;
            if (factoryValue != null)
            {
                result.Add(factoryValue);
            }
            return result;
        }

        /// <inheritdoc/>
        protected override void AddResultsToRecord(FormattedResult formattedResult)
        {
            _boardExchangeData.AddResultsToRecord(formattedResult);
        }
    }
}
