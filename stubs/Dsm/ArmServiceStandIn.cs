// Stand-in for the asset and records service (ARM) of the device database: devices, service
// events, rights documents and file exchange over the in-memory DsmDatabase. Its Encrypt and
// Decrypt are its own reversible encoding; Decrypt only reverses what Encrypt produced.
// Compiled into the program (see PRIRONOR.Lars3.csproj).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace Stubs.Dsm
{
  /// <summary>
  /// IArmService over the stand-in database. Downloaded files are written below a local folder
  /// per tool, by default the folder the program reads records from.
  /// </summary>
  public class ArmServiceStandIn : IArmService
  {
    private const string EncryptionPrefix = "ARM-STANDIN:";

    private readonly DsmDatabase _database;

    public ArmServiceStandIn(DsmDatabase database)
    {
      _database = database;
    }

    /// <summary>
    /// The database the service works on (the file service stand-in shares it).
    /// </summary>
    internal DsmDatabase Database => _database;

    /// <summary>
    /// Local folder the database client copies a tool's downloads to; tools without an entry use
    /// DefaultDownloadFolder.
    /// </summary>
    public IDictionary<ServiceTools, string> DownloadFolders { get; } = new Dictionary<ServiceTools, string>();

    public string DefaultDownloadFolder { get; set; } = Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
      @"PelnoTro\DSM\LARS III");

    public Task<Device> GetDeviceByIdAsync(long id)
    {
      return Task.FromResult(_database.Devices.FirstOrDefault(d => d.Id == id)?.ToArmDevice());
    }

    public Task<Device> GetDeviceAsync(string customerId, string serialNumber)
    {
      return Task.FromResult(GetDevice(customerId, serialNumber));
    }

    public Device GetDevice(string customerId, string serialNumber)
    {
      return _database.Devices
        .FirstOrDefault(d => d.Customer.Id == customerId && d.SerialNumber == serialNumber)
        ?.ToArmDevice();
    }

    public Task<Device[]> GetDevicesAsync(string serialNumber)
    {
      return Task.FromResult(_database.Devices.Where(d => d.SerialNumber == serialNumber).Select(d => d.ToArmDevice()).ToArray());
    }

    public Task<Device[]> GetDevicesByCustomerIdAsync(string customerId)
    {
      return Task.FromResult(DevicesOf(customerId).Select(d => d.ToArmDevice()).ToArray());
    }

    /// <summary>
    /// The stand-in keeps no staff member devices, so includeStaffMembers changes nothing.
    /// </summary>
    public Task<Device[]> GetDevicesByCustomerIdAndModelTypesAsync(string customerId, string[] modelTypes, bool includeStaffMembers)
    {
      return Task.FromResult(DevicesOf(customerId)
        .Where(d => modelTypes != null && modelTypes.Contains(d.ModelType))
        .Select(d => d.ToArmDevice())
        .ToArray());
    }

    public Task<Device[]> GetFastAllDevicesAsync(string customerId)
    {
      return Task.FromResult(DevicesOf(customerId)
        .Select(d => new Device
        {
          Id = d.Id,
          CustomerId = d.Customer.Id,
          SerialNumber = d.SerialNumber,
          ModelName = d.ModelName,
          ModelType = d.ModelType,
          Manufacturer = d.Manufacturer,
          SystemName = d.SystemName
        })
        .ToArray());
    }

    public Task<ConfigurationWeighing[]> GetModelWeighingConfigurationsAsync(string modelName, string manufacturer)
    {
      return Task.FromResult(_database.GetWeighingConfigurations(modelName, manufacturer));
    }

    public Task<ServiceEvent[]> GetAllServiceEventsAsync(string customerId, string serialNumber)
    {
      return Task.FromResult(_database.GetServiceEvents(customerId, serialNumber));
    }

    /// <summary>
    /// Stores the event with the device; the stand-in stores at once, queued or not.
    /// </summary>
    public Task AddServiceEventAsync(string customerId, string serialNumber, ServiceEvent serviceEvent, bool upload)
    {
      if (serviceEvent == null)
        throw new ArgumentNullException(nameof(serviceEvent));

      _database.AddServiceEvent(new ServiceEvent
      {
        CustomerId = customerId,
        SerialNumber = serialNumber,
        EventName = serviceEvent.EventName,
        File = serviceEvent.File,
        DocumentLocation = serviceEvent.DocumentLocation,
        Result = serviceEvent.Result,
        TechnicianId = serviceEvent.TechnicianId,
        TimeStamp = serviceEvent.TimeStamp
      });
      return Task.CompletedTask;
    }

    /// <summary>
    /// The file is read at once and stored on the server as category/file name.
    /// </summary>
    public Task AddFileToUploadQueueAsync(ServiceTools serviceTool, string filePath, string category)
    {
      _database.StoreFile(category + "/" + Path.GetFileName(filePath), File.ReadAllBytes(filePath));
      return Task.CompletedTask;
    }

    /// <summary>
    /// Copies a stored file to targetPath below the tool's download folder.
    /// </summary>
    public Task<bool> DownloadSpecificFileAsync(ServiceTools serviceTool, string sourcePath, string targetPath)
    {
      var content = _database.GetFile(sourcePath);
      if (content == null)
        return Task.FromResult(false);

      string folder;
      if (!DownloadFolders.TryGetValue(serviceTool, out folder))
        folder = DefaultDownloadFolder;

      var target = Path.Combine(folder, DsmDatabase.NormalizePath(targetPath).Replace('/', Path.DirectorySeparatorChar));
      Directory.CreateDirectory(Path.GetDirectoryName(target));
      File.WriteAllBytes(target, content);
      return Task.FromResult(true);
    }

    public Task<ServiceDocumentType> GetServiceDocumentTypeAsync(string name)
    {
      return Task.FromResult(GetServiceDocumentType(name));
    }

    public ServiceDocumentType GetServiceDocumentType(string name)
    {
      return _database.GetDocumentType(name);
    }

    public Task<bool> AddServiceFileAsync(string serialNumber, string customerId, ServiceDocumentType serviceDocumentType, string filePath, ServiceTools serviceTool, string modelCode)
    {
      return Task.FromResult(AddServiceFile(serialNumber, customerId, serviceDocumentType, filePath, serviceTool, modelCode));
    }

    /// <summary>
    /// Files the document under ServiceDocuments/customer/serial number/document type and adds a
    /// service event for it. False when the device or the file is unknown.
    /// </summary>
    public bool AddServiceFile(string serialNumber, string customerId, ServiceDocumentType serviceDocumentType, string filePath, ServiceTools serviceTool, string modelCode)
    {
      if (serviceDocumentType == null || !File.Exists(filePath))
        return false;

      if (!DevicesOf(customerId).Any(d => d.SerialNumber == serialNumber))
        return false;

      var serverPath = string.Join("/", "ServiceDocuments", customerId, serialNumber, serviceDocumentType.Name, Path.GetFileName(filePath));
      _database.StoreFile(serverPath, File.ReadAllBytes(filePath));
      _database.AddServiceEvent(new ServiceEvent
      {
        CustomerId = customerId,
        SerialNumber = serialNumber,
        EventName = serviceDocumentType.Name,
        File = serverPath,
        DocumentLocation = serverPath,
        Result = true,
        TechnicianId = _database.User?.TechnicianId,
        TimeStamp = DateTime.Now
      });
      return true;
    }

    public Task<UserInformation> GetUserInformationAsync()
    {
      var user = _database.User;
      return Task.FromResult(user == null ? null : new UserInformation { TechnicianID = user.TechnicianId });
    }

    /// <summary>
    /// Builds the DRM document of the technician for the tool: UserDetails with the signature
    /// file and one node per granted right. An unknown technician gets a document without rights.
    /// </summary>
    public Task<string> GetRightsManagementDataAsync(string technicianId, ServiceTools serviceTool)
    {
      var root = new XElement("DRM");
      var user = _database.User;

      if (user != null && user.TechnicianId == technicianId)
      {
        var userDetails = new XElement("UserDetails", new XElement("TechnicianId", user.TechnicianId));
        if (user.SignatureFile != null)
          userDetails.Add(new XElement("SignatureFile", user.SignatureFile));
        root.Add(userDetails);

        IDictionary<string, string> rights;
        if (user.Rights.TryGetValue(serviceTool, out rights))
        {
          foreach (var right in rights)
            AddNode(root, right.Key, right.Value);
        }
      }

      return Task.FromResult(root.ToString());
    }

    public string Encrypt(string text)
    {
      if (text == null)
        throw new ArgumentNullException(nameof(text));

      return EncryptionPrefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    public string Decrypt(string text)
    {
      if (text == null || !text.StartsWith(EncryptionPrefix, StringComparison.Ordinal))
        throw new FormatException("The text was not encrypted by this service.");

      return Encoding.UTF8.GetString(Convert.FromBase64String(text.Substring(EncryptionPrefix.Length)));
    }

    private IEnumerable<DsmDeviceRecord> DevicesOf(string customerId)
    {
      return _database.Devices.Where(d => d.Customer.Id == customerId);
    }

    /// <summary>
    /// Creates the elements along path below root (reusing existing ones) and sets the text of the
    /// last one.
    /// </summary>
    private static void AddNode(XElement root, string path, string value)
    {
      var node = root;
      if (path.StartsWith(root.Name.LocalName + "/", StringComparison.Ordinal))
        path = path.Substring(root.Name.LocalName.Length + 1);

      foreach (var name in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
      {
        var child = node.Element(name);
        if (child == null)
        {
          child = new XElement(name);
          node.Add(child);
        }
        node = child;
      }
      node.Value = value ?? string.Empty;
    }
  }
}
