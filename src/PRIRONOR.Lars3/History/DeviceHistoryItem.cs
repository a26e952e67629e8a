/*
 * Represents one service event in a device's history and loads its details on demand from an XML
 * record file in the file store's Records partition. The provider sets Name, Timestamp, HasDetails
 * and ServiceEvent. The detail getters then call ReadDetails, which parses the Header element
 * through DeserializeHeaderInformation and deserializes the FormattedResult element. HasDetails
 * and IsDownloading also raise a change for the derived HasNoDetails, so bindings stay in step
 * while a download runs.
 */
using System;
using System.IO;
using System.Xml;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.History
{
    public class DeviceHistoryItem : ObservableObject, IHistoryItem
    {
        private readonly ICore _core;
        private readonly IFileStore _fileStore;
        /// <summary>
        /// Becomes true only after a parse finishes without an exception. Until then every detail
        /// getter calls ReadDetails again, so a missing file or a false HasDetails means another
        /// attempt on each access.
        /// </summary>
        private bool _hasDetails;
        private bool _isDownloading;
        private bool _detailsRead;
        private FormattedResult _formattedResult;
        private string _model;
        private string _serialNumber;
        private string _activity;
        private string _context;
        private static readonly ILogger Logger = new Logger();

        public string Name { get; internal set; }
        public DateTime Timestamp { get; internal set; }

        public bool HasNoDetails => !HasDetails && !IsDownloading;

        internal DSM.Arm.V1.ServiceEvent ServiceEvent { get; set; }

        public bool HasDetails
        {
            get { return _hasDetails; }
            internal set
            {
                _hasDetails = value;
                RaisePropertyChanged(@"HasDetails");
                RaisePropertyChanged(@"HasNoDetails");
            }
        }

        public bool IsDownloading
        {
            get { return _isDownloading; }
            internal set
            {
                _isDownloading = value;
                RaisePropertyChanged(@"IsDownloading");
                RaisePropertyChanged(@"HasNoDetails");
            }
        }

        public FormattedResult FormattedResult
        {
            get
            {
                if (!_detailsRead && HasDetails)
                    ReadDetails();
                return _formattedResult;
            }
        }

        public string Model
        {
            get
            {
                // ReadDetails throws InvalidOperationException while ServiceEvent is unset, so
                // this getter and the ones below may only be read after the provider has assigned
                // it.
                if (!_detailsRead)
                    ReadDetails();

                return _model;
            }
        }

        public string SerialNumber
        {
            get
            {
                if (!_detailsRead)
                    ReadDetails();

                return _serialNumber;
            }
        }

        public string Activity
        {
            get
            {
                if (!_detailsRead)
                    ReadDetails();

                return _activity;
            }
        }

        public string Context
        {
            get
            {
                if (!_detailsRead)
                    ReadDetails();

                return _context;
            }
        }

        public DeviceHistoryItem(ICore core, IFileStore fileStore)
        {
            _core = core;
            _fileStore = fileStore;
        }

        public void ReadDetails()
        {
            if (ServiceEvent == null)
                throw new InvalidOperationException();

            // Returning here leaves _detailsRead false and the header fields null, so a later
            // access reads the file once HasDetails has become true.
            if (!HasDetails)
                return;

            try
            {
                using (var stringReader = new StringReader(_fileStore.ReadAllText(FileStorePartition.Records, ServiceEvent.File)))
                using (var reader = XmlReader.Create(stringReader))
                {
                    // MoveToContent positions the reader on the root element. The loop then walks
                    // the descendant nodes and acts only on start tags named Header or
                    // FormattedResult.
                    reader.MoveToContent();
                    while (reader.Read())
                    {
                        if (reader.NodeType != XmlNodeType.Element)
                            continue;

                        if (reader.Name == "Header")
                            DeserializeHeaderInformation(reader.ReadSubtree());

                        // ReadInnerXml passes the element's inner markup as a string to
                        // FormattedResult.Deserialize and moves the reader past the element.
                        if (reader.Name == "FormattedResult")
                            _formattedResult = FormattedResult.Deserialize(reader.ReadInnerXml());
                    }
                }

                _detailsRead = true;
            }
            catch (FileStoreFileNotFoundException)
            {
                // A record that is absent from the store is not logged. _detailsRead stays false,
                // so the next access tries again.
                _formattedResult = null;
            }
            catch (Exception exception)
            {
                // Any other failure, such as malformed XML, is logged and also leaves
                // _formattedResult null. Header values assigned before the failure are kept.
                Logger.Error(exception);

                _formattedResult = null;
            }
        }

        private void DeserializeHeaderInformation(XmlReader reader)
        {
            string contextType = null;

            while (reader.Read())
            {
                if (!reader.IsStartElement())
                    continue;

                switch (reader.Name)
                {
                    case @"Type":
                        contextType = reader.ReadElementContentAsString();
                        break;
                    case @"Task":
                        _activity = LocalizationManager.Translate(reader.ReadElementContentAsString());
                        Name = _activity;
                        break;
                    case @"ContextType":
                        _context = _core.GetActivityDisplayName(reader.ReadElementContentAsString());
                        break;
                    case @"Model":
                        _model = LocalizationManager.Translate(reader.ReadElementContentAsString());
                        break;
                    case @"SerialNumber":
                        _serialNumber = LocalizationManager.Translate(reader.ReadElementContentAsString());
                        break;
                }
            }

            // Without a Task element, the activity and Name come from the Type value. If Type is
            // also absent, GetActivityDisplayName receives null.
            if (_activity == null)
            {
                _activity = _core.GetActivityDisplayName(contextType);
                Name = _activity;
            }
        }
    }
}
