/*
 * Builds the observable list of device history items from service events fetched through the ARM
 * service, and downloads record files for those items on request. ReadHistoryAsync clears the list
 * and gathers events for the current device alone, or for every customer device belonging to its
 * system. It keeps only events named LARS and creates a DeviceHistoryItem for each, reading its
 * details at once. Whether details exist depends on finding the record file under the
 * application-data DSM Records folder. DownloadDetails requests that file and polls until it
 * appears.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.History
{
    public class DeviceHistoryProvider : IDeviceHistoryProvider
    {
        private readonly ObservableCollection<IHistoryItem> _historyItems;
        private readonly ICore _core;
        private readonly IFileStore _fileStore;
        private readonly IArmService _armService;

        /// <summary>
        /// This is the local DSM folder under the roaming application-data directory. HasDetails
        /// and the download polling look for record files in its Records subfolder.
        /// </summary>
        private readonly string _dsmPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            @"PelnoTro\DSM\LARS III");

        private readonly string _recordsDirectory = "Records";

        public ObservableCollection<IHistoryItem> HistoryItems => _historyItems;

        public DeviceHistoryProvider(ICore core, IFileStore fileStore, IArmService armService)
        {
            if (core == null)
                throw new ArgumentNullException(nameof(core));

            if (fileStore == null)
                throw new ArgumentNullException(nameof(fileStore));

            if (armService == null)
                throw new ArgumentNullException(nameof(armService));

            _core = core;
            _fileStore = fileStore;
            _armService = armService;

            _historyItems = new ObservableCollection<IHistoryItem>();
        }

        public async Task ReadHistoryAsync(CancellationToken cancellationToken)
        {
            if (_core.Context == null || _core.Context.DsmDevice == null)
                throw new InvalidOperationException();

            // The list is cleared before any service call, so bound views show an empty history
            // while loading and after a failure.
            _historyItems.Clear();

            try {
                // An empty SystemNumber means only the device's own serial number is queried.
                // Otherwise the events of every device in the system are merged.
                if (_core.Context.DsmDevice.SystemNumber == "")
                {
                    var serviceEvents =
                        await
                            _armService.GetAllServiceEventsAsync(_core.Context.DsmDevice.DsmCustomer.Id,
                                _core.Context.DsmDevice.SerialNumber);

                    // Events are added in the reverse of the order the service returns them. The
                    // order shown on screen is decided later by the view's sorter.
                    foreach (var serviceEvent in serviceEvents.Reverse())
                    {
                        if (serviceEvent.EventName != "LARS")
                            continue;

                        var item = new DeviceHistoryItem(_core, _fileStore) {
                            Name = serviceEvent.EventName,
                            Timestamp = serviceEvent.TimeStamp,
                            HasDetails = HasDetails(serviceEvent),
                            ServiceEvent = serviceEvent,
                        };
                        // ReadDetails runs before the item is added, so Name is already replaced
                        // by the translated task or activity name when the record file is
                        // readable.
                        item.ReadDetails();
                        _historyItems.Add(item);
                    }
                }
                else
                {
                    Device[] devices = (await _armService.GetFastAllDevicesAsync(_core.Context.DsmDevice.DsmCustomer.Id)).ToList().Select(i => i).ToArray();
                    List<Device> systemDevices = new List<Device>();
                    foreach (var device  in devices.ToList())
                    {
                        // A device belongs to the system when its own serial number, or its
                        // SystemName, equals the current device's serial number.
                        if (device.SerialNumber == _core.Context.DsmDevice.SerialNumber || device.SystemName == _core.Context.DsmDevice.SerialNumber)  {  systemDevices.Add(device);  }
                    }

                    ServiceEvent[] serviceEvents = new ServiceEvent[0];

                    foreach (var device in systemDevices)
                    {
                        var deviceServiceEvents = await _armService.GetAllServiceEventsAsync(_core.Context.DsmDevice.DsmCustomer.Id, device.SerialNumber);

                        // Events are appended device by device in the order of systemDevices, so
                        // after the reversal below the last device's events come first.
                        serviceEvents = serviceEvents.Concat(deviceServiceEvents).ToArray();
                    }

                    foreach (var serviceEvent in serviceEvents.Reverse())
                    {
                        if (serviceEvent.EventName != "LARS")
                            continue;

                        var item = new DeviceHistoryItem(_core, _fileStore) {
                            Name = serviceEvent.EventName,
                            Timestamp = serviceEvent.TimeStamp,
                            HasDetails = HasDetails(serviceEvent),
                            ServiceEvent = serviceEvent,
                        };
                        item.ReadDetails();
                        _historyItems.Add(item);
                    }

                }
            } catch (EndpointNotFoundException endpointNotFoundException) {
                // A missing endpoint is rethrown wrapped in DsmNoServiceException. Other
                // exceptions pass through unchanged.
                throw new DsmNoServiceException(endpointNotFoundException);
            }
        }

        public bool HasDetails(DeviceHistoryItem item)
        {
            return HasDetails(item.ServiceEvent);
        }

        private bool HasDetails(ServiceEvent serviceEvent)
        {
            // Only the file-name part of the event's File path is used. A missing Records folder
            // or a missing file both mean no details.
            if (!Directory.Exists(Path.Combine(_dsmPath, _recordsDirectory)))
                return false;

            string fileNameWithExtension = Path.GetFileName(serviceEvent.File);

            return fileNameWithExtension != null && File.Exists(Path.Combine(_dsmPath, _recordsDirectory, fileNameWithExtension));
        }

        public async Task DownloadDetails(DeviceHistoryItem item)
        {
            // IsDownloading is set first so HasNoDetails turns false in bound views. Every exit
            // path below sets it back to false.
            item.IsDownloading = true;

            string fileNameWithExtension = Path.GetFileName(item.ServiceEvent.File);

            if (fileNameWithExtension == null)
            {
                item.IsDownloading = false;
                throw new ArgumentNullException();
            }

            try {
                // The same relative path, Records plus the file name, is passed as both arguments.
                // A false result is raised as InvalidOperationException.
                if (!await _armService.DownloadSpecificFileAsync(ServiceTools.Lars,
                    Path.Combine(_recordsDirectory, fileNameWithExtension),
                    Path.Combine(_recordsDirectory, fileNameWithExtension)))
                {
                    item.IsDownloading = false;
                    throw new InvalidOperationException();
                }
            } catch (EndpointNotFoundException endpointNotFoundException) {
                item.IsDownloading = false;
                throw new DsmNoServiceException(endpointNotFoundException);
            }

            string downloadedFile = Path.Combine(_dsmPath, _recordsDirectory, fileNameWithExtension);

            // The file is polled every 500 ms until it exists locally. The counter allows 121
            // delays (about 60.5 s); the 122nd check throws TimeoutException and marks the item as
            // having no details.
            int timeoutCounter = 0;
            while (!File.Exists(downloadedFile))
            {
                if (timeoutCounter++ > 120)
                {
                    item.IsDownloading = false;
                    item.HasDetails = false;
                    throw new TimeoutException();
                }
                await Task.Delay(500);
            }

            item.IsDownloading = false;
            // HasDetails is now true while the item's _detailsRead is still false, so the next
            // detail access reads the newly downloaded file.
            item.HasDetails = true;
        }
    }
}
