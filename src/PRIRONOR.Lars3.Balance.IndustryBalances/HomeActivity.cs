/*
 * Home screen activity for these balances. On activation it checks that the core is connected,
 * then reads instrument type, Tdnr, software version, model name and serial number through
 * IndustryBalancesState and stores each in a property. The setters of all these properties except
 * ModelName raise PropertyChanged, which HomeActivityViewModel listens to so the view refreshes.
 * Only after all five reads have finished does control pass to the base activation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Home;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics.Balance;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.Balance.IndustryBalances
{
    public class HomeActivity
        : PRIRONOR.Lars3.Balance.Home.HomeActivity
    {
        /// <summary>
        /// Used only to check the connection state on activation; the device reads go through the
        /// state object.
        /// </summary>
        readonly ICore _core;

        readonly IndustryBalancesState _industryBalancesState;

        string _serialNumber;

        string _instrumentType;

        string _tdnr;

        string _swVersion;

        string _modelName;

        public override string Name
        {
            get
            {
                return string.Empty;
            }
        }

        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
            set
            {
                _serialNumber = value; 
                RaisePropertyChanged("SerialNumber");
            }
        }

        public string InstrumentType
        {
            get
            {
                return _instrumentType;
            }
            set
            {
                _instrumentType = value; 
                RaisePropertyChanged("InstrumentType");
            }
        }

        public string Tdnr
        {
            get
            {
                return _tdnr;
            }
            set
            {
                _tdnr = value; 
                RaisePropertyChanged("Tdnr");
            }
        }

        public string SwVersion
        {
            get
            {
                return _swVersion;
            }
            set
            {
                _swVersion = value;
                RaisePropertyChanged("SwVersion");
            }
        }

        public string ModelName
        {
            get
            {
                return _modelName;
            }
            set
            {
                _modelName = value;
            }
        }

        public HomeActivity(ICore core, IndustryBalancesState industryBalancesState)
            : base(core, industryBalancesState)
        {
            _core = core;
            _industryBalancesState = industryBalancesState;
        }

        /// <summary>
        /// The reads run one after another. An exception from any of them, including cancellation,
        /// stops activation before the later properties are set and before base.OnActivateAsync
        /// runs.
        /// </summary>
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Fails fast with ConnectionRequiredException, so no command is sent to a balance that
            // is not connected.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            InstrumentType = await _industryBalancesState.GetInstrumentType(cancellationToken);
            Tdnr = await _industryBalancesState.GetTdnr(cancellationToken);
            SwVersion = await _industryBalancesState.GetSwVersion(cancellationToken);
            ModelName = await _industryBalancesState.GetModelNameAsync(cancellationToken);
            SerialNumber = await _industryBalancesState.GetSerialNumberAsync(cancellationToken);

            // Base activation runs last, so it sees properties that already hold the values read
            // from the balance.
            await base.OnActivateAsync(cancellationToken);
        }
    }
}
