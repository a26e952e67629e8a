using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.DeviceProperties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceProvider
{
    /// <summary>
    /// Activity to set service provider data
    /// </summary>
    public class ServiceProviderActivity : ModifyMultipleDataActivity
    {
        /// <summary>
        /// Used only during initialization, to prefill the technician with the logged-in user's
        /// display name.
        /// </summary>
        private readonly IDsmService _dsmService;

        /// <summary>
        /// Gets a override to retrieve the ActivityNameTextId.
        /// </summary>
        public override string ActivityNameTextId => "Aquarius:SetServiceProviderDataTitle";

        /// <summary>
        /// Gets the properties to modify.
        /// </summary>
        public override IReadOnlyList<IDevicePropertiesBaseList> PropertiesToModify => _propertiesToModify;

        /// <summary>
        /// Empty until OnInitializeAsync fills it, so PropertiesToModify returns no entries before
        /// initialization has run.
        /// </summary>
        private readonly List<IDevicePropertiesList> _propertiesToModify =
            new List<IDevicePropertiesList>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceProviderActivity"/> class.
        /// </summary>
        /// <param name="dsmService">Dsm service to retrieve logged in user's information.</param>
        /// <param name="core">Core to get context and shared properties.</param>
        /// <param name="deviceCommunication">DeviceCommuniction to send reply.</param>
        /// <param name="recordService">Record service to write to record.</param>
        /// <param name="armService">Arm service to retrieve customer information.</param>
        /// <exception cref="ArgumentNullException">Thrown when dsmService is null.</exception>
        public ServiceProviderActivity(
            IDsmService dsmService,
            ICore core,
            IDeviceCommunication deviceCommunication,
            IRecordService recordService,
            IArmService armService)
            : base(core, deviceCommunication, recordService, armService)
        {
            // Checked here because the base constructor does not see this service and it is needed
            // later in OnInitializeAsync.
            if (dsmService == null)
            {
                throw new ArgumentNullException(nameof(dsmService));
            }
            _dsmService = dsmService;
        }

        /// <inheritdoc/>
        protected override async Task OnInitializeAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Reads the current session so the technician row starts with the logged-in user's
            // display name.
            var dsmSession = await _dsmService.GetDsmSessionAsync();

            // One list of nine rows: the technician row, then eight contact rows limited to 40
            // characters each by ServiceProviderProperty. Rows with an empty name key are
            // unlabeled continuation lines of the contact information. The template selector picks
            // the technician template by the "Aquarius:ServiceTechnician" key, so that key must
            // stay unchanged.
            var deviceProperties = new List<DevicePropertiesList>
            {
                new DevicePropertiesList(
                    new List<SingleStringBaseDeviceProperty>
                    {
                        new SingleStringDeviceProperty(new DeviceStringProperty("Aquarius:ServiceTechnician", dsmSession.User.DisplayName)),
                        new SingleStringDeviceProperty(new ServiceProviderProperty("Aquarius:ContactInformation", "")),
                        new SingleStringDeviceProperty(new ServiceProviderProperty("", "")),
                        new SingleStringDeviceProperty(new ServiceProviderProperty("", "")),
                        new SingleStringDeviceProperty(new ServiceProviderProperty("", "")),
                        new SingleStringDeviceProperty(new ServiceProviderProperty("", "")),
                        new SingleStringDeviceProperty(new ServiceProviderProperty("", "")),
                        new SingleStringDeviceProperty(new ServiceProviderProperty("", "")),
                        new SingleStringDeviceProperty(new ServiceProviderProperty("Aquarius:EmailAddress", ""))
                    })
            };

            // Adds rather than replaces, so running initialization twice on the same instance
            // would list every row twice.
            _propertiesToModify.AddRange(deviceProperties);
            // Set only after the rows are added, so anything watching the state never sees Ready
            // with an empty list.
            State = ModifyMultipleDataState.Ready;
        }

        /// <summary>
        /// The rows have no device address: the service provider data goes to the service record
        /// only, so nothing is written to the titrator.
        /// </summary>
        protected override IReadOnlyList<SingleStringBaseDeviceProperty> GetPropertiesToModify(IDevicePropertiesBaseList propertiesList)
        {
            return propertiesList.List.Where(property => !string.IsNullOrEmpty(property.PropertyAddress)).ToList();
        }

        /// <inheritdoc/>
        public override async Task Execute()
        {
            await base.Execute();
            // Completion is raised only after the base write has finished; if the base execute
            // throws, completion is not raised.
            RaiseCompleted();
        }
    }
}
