using System;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Core
{
    // Provides factory methods for serial interface taps and provides list of all currently created ones.
    public class SerialTapService : ISerialInterfaceTapService
    {
        private readonly ICore _core;

        // List of all currently created SerialInterfaceTaps.
        public ObservableCollection<ISerialInterfaceTap> Taps { get; } =
            new ObservableCollection<ISerialInterfaceTap>();

        public SerialTapService(ICore core)
        {
            _core = core;
            // The handler stays subscribed for the life of the core, which keeps this service
            // reachable from the core.
            _core.CoreStateChanged += _core_CoreStateChanged;
        }

        private void _core_CoreStateChanged(object sender, EventArgs e)
        {
            // Taps are dropped whenever the core becomes ready or initialized, so taps created
            // before such a change no longer show in the list even if still in use.
            if (_core.CoreState == CoreState.Ready || _core.CoreState == CoreState.Initialized)
            {
                Taps.Clear();
            }
        }

        // Wrap source serial interface with a wrapper that provides observing capabilities.
        public ISerialInterface CreateTappedProxy(ISerialInterface serialInterface)
        {
            // Every proxy is recorded, so the list grows with each call until the next core state
            // change clears it.
            var result = new SerialInterfaceTap(serialInterface);
            Taps.Add(result);
            return result;
        }
    }
}
