/*
 * Keeps the customer report that is built during a workflow in a binary temp file, and publishes
 * the finished XML report through the ARM service. CreateFile picks the current report type and
 * starts an empty CustomerReport. AddDataToFile then reads, extends and rewrites that file for
 * each item. The report type and the device are static, so all instances share them and the last
 * constructor or CreateFile call wins. Subclasses produce the XML in CreateDefReportXmlAsync,
 * after which ExportReport or ExportReportAsync uploads it with the device's serial number,
 * customer id and model name.
 */
namespace PRIRONOR.Lars3.WorkflowBase.CustomerReportFileHandler
{
  using System;
  using System.IO;
  using System.Threading.Tasks;
  using System.Xml;
  using CustomerReportFunctions;
  using CustomerReportGenerators.StdSerializer;
  using DSM;
  using DSM.Arm.V1;
  using Logging;

  public abstract class CustomerReportBaseFileHandler : ICustomerReportFileHandler, ISharedExtension
  {
    /// <summary>
    /// Current report type shared by all instances; it selects both the temp file and the final XML
    /// name.
    /// </summary>
    private static TypeOfReport actTypeOfReport = TypeOfReport.None;
    private static readonly ILogger Logger = new Logger();

    /// <summary>
    /// Static, so each new handler replaces the device for all existing ones.
    /// </summary>
    private static IDsmDevice _actualDsmDevice;
    private readonly ICore _core;
    private readonly IArmService _armService;

    /// <summary>
    /// Fixed export folder under the user's roaming application data; CreateFile creates it on
    /// demand.
    /// </summary>
    private readonly string OutputPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PelnoTro", "LARS III", "Export");

    public CustomerReportBaseFileHandler(ICore core, IArmService armService)
    {
      _actualDsmDevice = core.Context.DsmDevice;
      _core = core;
      _armService = armService;
    }
    private string GetTempFilePath(TypeOfReport typeOfReport = TypeOfReport.None) 
    {
      // None means use the current type. Example: device Id 7 with current type None gives
      // Export\7_None.bin.
      if (typeOfReport != TypeOfReport.None)
      {
        return Path.Combine(OutputPath, _actualDsmDevice.Id.ToString() + "_" + typeOfReport.ToString() + ".bin");
      }
      return Path.Combine(OutputPath, _actualDsmDevice.Id.ToString() + "_" + actTypeOfReport.ToString() + ".bin");
    }

    /// <summary>
    /// Unlike the temp file, the final XML name holds no device id, only the type name plus .xml.
    /// </summary>
    protected string GetFinalizedReportPath() => Path.Combine(OutputPath, actTypeOfReport.ToString() + ".xml");

    protected virtual string GetDocumentTypeString() => actTypeOfReport.ToString();

    public async Task ExportReportAsync() 
    {
      try
      {
        ServiceDocumentType serviceDocumentType = await _armService.GetServiceDocumentTypeAsync(GetDocumentTypeString());
        // An unknown document type ends the export silently, without upload or exception.
        if (serviceDocumentType == null)
        {
          return;
        }

        string serialNumber = _core.Context.DsmDevice.SerialNumber;
        string dsmCustomer = _core.Context.DsmDevice.DsmCustomer.Id;
        string modelCode = _core.Context.DsmDevice.ModelName;

        if (!await _armService.AddServiceFileAsync(serialNumber, dsmCustomer, serviceDocumentType, GetFinalizedReportPath(), ServiceTools.LarsGerMaintenanceII, modelCode))
        {
          throw new Exception("Adding service file failed.");
        }

      }
      catch (Exception e)
      {
        // Failures are logged and rethrown so the caller still sees them.
        Logger.Error("Report creation failed", e);
        throw;
      }

    }

    public void ExportReport()
    {
      try
      {
        // The synchronous path uses the type name directly, not GetDocumentTypeString, so
        // overrides of that method only affect ExportReportAsync.
        ServiceDocumentType serviceDocumentType = _armService.GetServiceDocumentType(actTypeOfReport.ToString());
        if (serviceDocumentType == null)
        {
          return;
        }

        string serialNumber = _core.Context.DsmDevice.SerialNumber;
        string dsmCustomer = _core.Context.DsmDevice.DsmCustomer.Id;
        string modelCode = _core.Context.DsmDevice.ModelName;

        if (!_armService.AddServiceFile(serialNumber, dsmCustomer, serviceDocumentType, GetFinalizedReportPath(), ServiceTools.LarsGerMaintenanceII, modelCode))
        {
          throw new Exception("Adding service file failed.");
        }

      }
      catch (Exception e)
      {
        Logger.Error("Report creation failed", e);
        throw;
      }

    }

    public void DeleteFile(TypeOfReport reportType) 
    {
      try
      {
        // Running pending finalizers first gives unreachable objects that still hold the file a
        // chance to release it. Any deletion error is ignored.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        File.Delete(GetTempFilePath(reportType));
      }
      catch (Exception) {}
    }

    public async Task CreateDefReportXmlAsync()
    {
      // Forwards to the subclass overload with the current report type.
      await CreateDefReportXmlAsync(actTypeOfReport);
    }

    public abstract Task CreateDefReportXmlAsync(TypeOfReport typeOfReport);

    public virtual void CreateFile(TypeOfReport reportType) 
    {
      // The type is stored before anything else, so later path lookups refer to the new file even
      // if the file steps below fail.
      actTypeOfReport = reportType;
      try 
      {
        File.Delete(GetTempFilePath());
      }
      catch (Exception) 
      { 
      }

      try 
      {          
        if (!Directory.Exists(OutputPath))
        {
          Directory.CreateDirectory(OutputPath);
        }

        File.Create(GetTempFilePath()).Close();
        // Seeds the temp file with an empty report. All errors here are swallowed, so a failed
        // setup only shows up when later reads fail.
        BinarySerializer.WriteToBinaryFile(GetTempFilePath(), new CustomerReport(), false);
      }
      catch (Exception) { }
    }

    public CustomerReport GetActCustomerReport() 
    {
      try
      {
        // A missing or unreadable temp file yields an empty report instead of an exception.
        return BinarySerializer.ReadFromBinaryFile<CustomerReport>(GetTempFilePath());
      }
      catch (Exception)
      {
        return new CustomerReport();
      }      
    }

    public void SetActTypeOfCustomerReport(TypeOfReport reportType) 
    {
      actTypeOfReport = reportType;
    }

    public TypeOfReport GetActTypeOfCustomerReport() {
      return actTypeOfReport;
    }

    public void AddDataToFile<T>(T objectToAdd) 
    {
      try 
      {
        // Each item costs a read-modify-write of the whole file; if reading fails, the item is
        // dropped without notice.
        CustomerReport actCustomerReport = BinarySerializer.ReadFromBinaryFile<CustomerReport>(GetTempFilePath());
        actCustomerReport.addItemToMainContent((CustomerReportFunctions.Interfaces.ICustomerReportItem)objectToAdd);
        BinarySerializer.WriteToBinaryFile(GetTempFilePath(), actCustomerReport, false);
      }
      catch (Exception) { }
    }

    public bool WasSuspended()
    {
      var report = GetActCustomerReport();
      if (report == null)
      {
        return false;
      }

      int childrenCount = report.getNoOfChildren();
      int i = 0;
      CustomerReportFunctions.Interfaces.ICustomerReportItem itemMainContent = null;
      // Stops at the first MainContent child, then looks inside it for any WorkflowControl item
      // titled Suspend.
      for (bool keepGoing = false; i < childrenCount && !keepGoing; i++)
      {
        if (report.getChild(i).getClassName() == "MainContent")
        {
          itemMainContent = report.getChild(i);
          keepGoing = true;
        }
      }
      if (itemMainContent != null)
      {
        childrenCount = itemMainContent.getNoOfChildren();
        i = 0;
        for ( ; i < childrenCount; i++)
        {
          if (itemMainContent.getChild(i).getItemId() == TypeOfControl.WorkflowControl.ToString())
          {
            if (itemMainContent.getChild(i).getTitle() == TypeOfWorkflowControl.Suspend.ToString())
            {
              return true;
            }
          }
        }
      }
      return false;
    }

    public async Task<string> GetSignatureFile()
    {
      UserInformation userInformation = await _armService.GetUserInformationAsync();
      if (userInformation == null)
      {
        throw new DsmNoUserException();
      }
      
      string xml = await _armService.GetRightsManagementDataAsync(userInformation.TechnicianID, ServiceTools.LarsGerMaintenanceII);
      var rightsManagementXml = new XmlDocument();
      // LoadXml throws XmlException if the returned rights data is not well-formed.
      rightsManagementXml.LoadXml(xml);
      XmlNode signatureNode = rightsManagementXml.SelectSingleNode("DRM/UserDetails/SignatureFile");
      if (signatureNode == null)
      {
        // A rights document without DRM/UserDetails/SignatureFile is reported as a service
        // provider error, just as a missing user is reported as DsmNoUserException.
        throw new DsmServiceProviderException();
      }

      return signatureNode.InnerText;
    }

    protected async Task<Device> GetDeviceInformation()
    {
      return await _armService.GetDeviceByIdAsync(_core.Context.DsmDevice.Id);
    }
  }
}
