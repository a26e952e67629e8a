using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Interactivity.InteractionRequest;
using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.DSM;

namespace PRIRONOR.Lars3.Shell
{
    /// <summary>
    /// Asks the user which DSM record belongs to the connected instrument when the core could not
    /// tell it by serial number and model. Only records of supported models are offered.
    /// </summary>
    public class IdentificationRequestViewModel : Notification, IConfirmation
    {
        private readonly ICoreManager _core;
        private readonly IDsmService _dsmService;

        public IdentificationRequestViewModel(ICoreManager core, IDsmService dsmService)
        {
            _core = core;
            _dsmService = dsmService;
            Title = "Identify device";
        }

        public bool Confirmed { get; set; }

        public IList<IDsmDevice> Devices { get; private set; } = new List<IDsmDevice>();

        public IDsmDevice SelectedDevice { get; set; }

        /// <summary>
        /// Loads the DSM records of the connected instrument's serial number (of every instrument
        /// when the connection reports none or there is no connection).
        /// </summary>
        public async Task Initialize()
        {
            var identification = _core.Connection?.DeviceIdentification;
            var devices = await _dsmService.GetDsmDevices(identification?.SerialNumber ?? "");
            Devices = devices.Where(_core.IsSupportedDevice).ToList();
            Content = identification == null
                ? "Select the service record of the instrument."
                : "Select the service record of the instrument " + identification.ModelName + " " + identification.SerialNumber + ".";
        }
    }
}
