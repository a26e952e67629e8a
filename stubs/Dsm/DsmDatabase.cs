// Stand-in for the device database server (DSM) and its asset and records service (ARM): an
// in-memory store of customers, devices, the signed-in technician, service events and files,
// written from this program's calls. It is compiled into the program (see PRIRONOR.Lars3.csproj),
// because it implements the program's interfaces IDsmService and IArmService.
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace Stubs.Dsm
{
  /// <summary>
  /// The data of the stand-in server. DsmServiceStandIn and ArmServiceStandIn share one instance.
  /// </summary>
  public class DsmDatabase
  {
    private readonly object _lock = new object();
    private readonly List<DsmCustomerRecord> _customers = new List<DsmCustomerRecord>();
    private readonly List<DsmDeviceRecord> _devices = new List<DsmDeviceRecord>();
    private readonly List<ServiceEvent> _serviceEvents = new List<ServiceEvent>();
    private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, ServiceDocumentType> _documentTypes = new Dictionary<string, ServiceDocumentType>();
    private readonly List<Tuple<string, string, ConfigurationWeighing>> _weighingConfigurations = new List<Tuple<string, string, ConfigurationWeighing>>();
    private long _nextDeviceId = 1;

    /// <summary>
    /// Version the server reports with each session.
    /// </summary>
    public string Version { get; set; } = "4.0 (stand-in)";

    /// <summary>
    /// The signed-in technician; null when nobody is signed in.
    /// </summary>
    public DsmUserRecord User { get; set; }

    public DsmCustomerRecord AddCustomer(string id, string name)
    {
      var customer = new DsmCustomerRecord(id, name);
      lock (_lock)
        _customers.Add(customer);
      return customer;
    }

    /// <summary>
    /// Adds a device record of a customer and gives it the next free id. Modules of a system carry
    /// the serial number of the system's main device as systemName; the main device of a system
    /// has a system number.
    /// </summary>
    public DsmDeviceRecord AddDevice(DsmCustomerRecord customer, string serialNumber, string modelType, string modelName,
      string manufacturer = "", string systemName = "", string systemNumber = "")
    {
      if (customer == null)
        throw new ArgumentNullException(nameof(customer));

      lock (_lock)
      {
        var device = new DsmDeviceRecord(_nextDeviceId++, customer, serialNumber)
        {
          ModelType = modelType,
          ModelName = modelName,
          Manufacturer = manufacturer,
          SystemName = systemName,
          SystemNumber = systemNumber
        };
        _devices.Add(device);
        return device;
      }
    }

    public IList<DsmCustomerRecord> Customers
    {
      get { lock (_lock) return _customers.ToList(); }
    }

    public IList<DsmDeviceRecord> Devices
    {
      get { lock (_lock) return _devices.ToList(); }
    }

    /// <summary>
    /// Weighing configuration of a balance model, as the model catalogue of the server holds it.
    /// </summary>
    public void AddModelWeighingConfiguration(string modelName, string manufacturer, ConfigurationWeighing configuration)
    {
      lock (_lock)
        _weighingConfigurations.Add(Tuple.Create(modelName, manufacturer, configuration));
    }

    internal ConfigurationWeighing[] GetWeighingConfigurations(string modelName, string manufacturer)
    {
      lock (_lock)
        return _weighingConfigurations
          .Where(c => c.Item1 == modelName && c.Item2 == manufacturer)
          .Select(c => c.Item3)
          .ToArray();
    }

    internal void AddServiceEvent(ServiceEvent serviceEvent)
    {
      lock (_lock)
        _serviceEvents.Add(serviceEvent);
    }

    /// <summary>
    /// Service events in the order they were added, i.e. oldest first.
    /// </summary>
    public ServiceEvent[] GetServiceEvents(string customerId, string serialNumber)
    {
      lock (_lock)
        return _serviceEvents
          .Where(e => e.CustomerId == customerId && e.SerialNumber == serialNumber)
          .ToArray();
    }

    /// <summary>
    /// Stores a file on the server under a path such as "Records/file.xml".
    /// </summary>
    public void StoreFile(string serverPath, byte[] content)
    {
      lock (_lock)
        _files[NormalizePath(serverPath)] = content;
    }

    public byte[] GetFile(string serverPath)
    {
      lock (_lock)
      {
        byte[] content;
        return _files.TryGetValue(NormalizePath(serverPath), out content) ? content : null;
      }
    }

    public IList<string> FilePaths
    {
      get { lock (_lock) return _files.Keys.ToList(); }
    }

    /// <summary>
    /// The server's document types; a name it does not know yet is added to its catalogue.
    /// </summary>
    internal ServiceDocumentType GetDocumentType(string name)
    {
      if (string.IsNullOrEmpty(name))
        return null;

      lock (_lock)
      {
        ServiceDocumentType documentType;
        if (!_documentTypes.TryGetValue(name, out documentType))
        {
          documentType = new ServiceDocumentType { Id = _documentTypes.Count + 1, Name = name };
          _documentTypes.Add(name, documentType);
        }
        return documentType;
      }
    }

    /// <summary>
    /// Server paths use '/' between folders, whichever separator the caller gave.
    /// </summary>
    internal static string NormalizePath(string path)
    {
      return (path ?? string.Empty).Replace('\\', '/').TrimStart('/');
    }
  }

  /// <summary>
  /// A customer of the stand-in database.
  /// </summary>
  public class DsmCustomerRecord : IDsmCustomer
  {
    public DsmCustomerRecord(string id, string name)
    {
      Id = id;
      Name = name;
    }

    public string Id { get; }

    public string Name { get; }
  }

  /// <summary>
  /// A device record of the stand-in database.
  /// </summary>
  public class DsmDeviceRecord : IDsmDevice
  {
    public DsmDeviceRecord(long id, DsmCustomerRecord customer, string serialNumber)
    {
      Id = id;
      Customer = customer;
      SerialNumber = serialNumber;
    }

    public long Id { get; }

    public DsmCustomerRecord Customer { get; }

    public IDsmCustomer DsmCustomer => Customer;

    public string SerialNumber { get; }

    public string ModelType { get; set; }

    public string ModelName { get; set; }

    public string Manufacturer { get; set; }

    public string SystemName { get; set; }

    public string SystemNumber { get; set; }

    public string Building { get; set; }

    /// <summary>
    /// Capacities of a balance; null for other devices.
    /// </summary>
    public DeviceConfigurationWeighing WeighingData { get; set; }

    /// <summary>
    /// The record as the ARM service hands it out: a copy, so changes of the caller stay local.
    /// </summary>
    public Device ToArmDevice()
    {
      return new Device
      {
        Id = Id,
        CustomerId = Customer.Id,
        SerialNumber = SerialNumber,
        ModelName = ModelName,
        ModelType = ModelType,
        Manufacturer = Manufacturer,
        SystemName = SystemName,
        Building = Building,
        DeviceConfigurationWeighingData = WeighingData
      };
    }
  }

  /// <summary>
  /// The technician signed in to the stand-in database, with the rights the rights document of
  /// the server grants: each entry is a path below the DRM root and the text of its node.
  /// </summary>
  public class DsmUserRecord : IDsmUser
  {
    public DsmUserRecord(string technicianId, string firstName, string lastName)
    {
      TechnicianId = technicianId;
      FirstName = firstName;
      LastName = lastName;
    }

    public string TechnicianId { get; }

    public string FirstName { get; }

    public string LastName { get; }

    public string DisplayName => (FirstName + " " + LastName).Trim();

    public IList<string> SkillList { get; } = new List<string>();

    public IEnumerable<string> Skills => SkillList;

    /// <summary>
    /// Rights per tool: node path below DRM (e.g. "ApplicationSettings/Application/View1/ServiceDocument87")
    /// and its text (e.g. "True").
    /// </summary>
    public IDictionary<ServiceTools, IDictionary<string, string>> Rights { get; } = new Dictionary<ServiceTools, IDictionary<string, string>>();

    /// <summary>
    /// Name of the technician's signature file, given in the rights document as
    /// UserDetails/SignatureFile; null when the technician has none.
    /// </summary>
    public string SignatureFile { get; set; }

    public void Grant(ServiceTools tool, string path, string value = "True")
    {
      IDictionary<string, string> rights;
      if (!Rights.TryGetValue(tool, out rights))
      {
        rights = new Dictionary<string, string>();
        Rights.Add(tool, rights);
      }
      rights[path] = value;
    }
  }
}
