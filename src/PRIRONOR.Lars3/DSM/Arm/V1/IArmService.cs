using System.Threading.Tasks;

namespace PRIRONOR.Lars3.DSM.Arm.V1
{
  /// <summary>
  /// The asset and records service of the device database: device data, service events, rights
  /// of the technician and the exchange of files with the database. Methods throw
  /// System.ServiceModel.EndpointNotFoundException when the service cannot be reached.
  /// </summary>
  public interface IArmService
  {
    Task<Device> GetDeviceByIdAsync(long id);

    Task<Device> GetDeviceAsync(string customerId, string serialNumber);

    Device GetDevice(string customerId, string serialNumber);

    /// <summary>
    /// Devices of all customers with this serial number.
    /// </summary>
    Task<Device[]> GetDevicesAsync(string serialNumber);

    Task<Device[]> GetDevicesByCustomerIdAsync(string customerId);

    /// <summary>
    /// Devices of the customer whose model type is one of modelTypes.
    /// </summary>
    Task<Device[]> GetDevicesByCustomerIdAndModelTypesAsync(string customerId, string[] modelTypes, bool includeStaffMembers);

    /// <summary>
    /// All devices of the customer with their identity data only.
    /// </summary>
    Task<Device[]> GetFastAllDevicesAsync(string customerId);

    /// <summary>
    /// The weighing configurations the database holds for a balance model.
    /// </summary>
    Task<ConfigurationWeighing[]> GetModelWeighingConfigurationsAsync(string modelName, string manufacturer);

    /// <summary>
    /// Service events of one device, oldest first.
    /// </summary>
    Task<ServiceEvent[]> GetAllServiceEventsAsync(string customerId, string serialNumber);

    Task AddServiceEventAsync(string customerId, string serialNumber, ServiceEvent serviceEvent, bool upload);

    /// <summary>
    /// Queues a local file for upload to the database, into the folder category of the tool.
    /// </summary>
    Task AddFileToUploadQueueAsync(ServiceTools serviceTool, string filePath, string category);

    /// <summary>
    /// Asks the database to copy a file of the tool to the local database folder; the file
    /// arrives later at targetPath under that folder. False when the database has no such file.
    /// </summary>
    Task<bool> DownloadSpecificFileAsync(ServiceTools serviceTool, string sourcePath, string targetPath);

    Task<ServiceDocumentType> GetServiceDocumentTypeAsync(string name);

    ServiceDocumentType GetServiceDocumentType(string name);

    /// <summary>
    /// Files a document of the given type with the device. False when it was not accepted.
    /// </summary>
    Task<bool> AddServiceFileAsync(string serialNumber, string customerId, ServiceDocumentType serviceDocumentType, string filePath, ServiceTools serviceTool, string modelCode);

    bool AddServiceFile(string serialNumber, string customerId, ServiceDocumentType serviceDocumentType, string filePath, ServiceTools serviceTool, string modelCode);

    /// <summary>
    /// The signed-in technician; null when nobody is signed in.
    /// </summary>
    Task<UserInformation> GetUserInformationAsync();

    /// <summary>
    /// The rights document (XML, root element DRM) of a technician for a tool.
    /// </summary>
    Task<string> GetRightsManagementDataAsync(string technicianId, ServiceTools serviceTool);

    string Encrypt(string text);

    /// <summary>
    /// Reverses Encrypt; throws when the text was not encrypted by the service.
    /// </summary>
    string Decrypt(string text);
  }
}
