/*
 * Holds the LAN connection settings for the checkweigher: the host, whether a local demo folder is
 * used instead of a device, that folder, and a list of recent hosts. Values are read from the user
 * settings at construction and written back by Save. Setters raise property change notifications
 * for binding and reject invalid host or folder input with ArgumentException.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using PRIRONOR.Lars3.Checkweigher.Properties;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Checkweigher
{
    public class LanConfiguration : ValidatableObservableObject, IConfiguration
    {
        private const string ValidIpAddressRegex = @"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$";

        public AddressMode AddressMode { get; private set; }

        private string _host = "";
        public string Host
        {
            get => _host;
            set
            {
                if (value.Length > 15)
                {
                    throw new ArgumentException(string.Format(Properties.CheckweigherConnectorText.InputLengthMustBeSmaller, 16));
                }

                if (value.Length < 1)
                {
                    throw new ArgumentException(string.Format(Properties.CheckweigherConnectorText.InputLengthMustBeGreater, 0));
                }

                AddressMode = Regex.IsMatch(value, ValidIpAddressRegex) ? AddressMode.IpAddress : AddressMode.DnsName;
                _host = value;
                RaisePropertyChanged(nameof(Host));
            }
        }

        /// <summary>
        /// Null until Save runs if the setting has no stored value, since it has no default.
        /// </summary>
        public StringCollection RecentHosts { get; private set; }

        private bool _useLocalDemo;
        private string _localFilePath;

        public LanConfiguration()
        {
            // Skipped for an empty stored value, because the Host setter rejects empty text.
            if (!string.IsNullOrEmpty(CheckweigherSettings.Default.Host))
            {
                Host = CheckweigherSettings.Default.Host;
            }

            // Set before UseLocalDemo so that an empty stored folder is accepted; the
            // LocalFilePath check applies only while the demo is on. Restoring UseLocalDemo as
            // true then replaces the stored Host with a local IPv4 address.
            LocalFilePath = CheckweigherSettings.Default.LocalDemoFolder;
            RecentHosts = CheckweigherSettings.Default.RecentHosts;
            UseLocalDemo = CheckweigherSettings.Default.UseLocalDemo;
        }

        public string LocalFilePath
        {
            get => _localFilePath;
            set
            {
                if (value.Length < 1 && UseLocalDemo)
                {
                    throw new ArgumentException(string.Format(Properties.CheckweigherConnectorText.InputLengthMustBeGreater, 0));
                }
                
                _localFilePath = value;
                RaisePropertyChanged(nameof(LocalFilePath));
            }
        }

        public bool UseLocalDemo
        {
            get => _useLocalDemo;
            set
            {
                // Returning early keeps the host lookup and notifications from running when
                // nothing changes. Turning the demo off leaves Host as it is.
                if (_useLocalDemo == value) return;
                _useLocalDemo = value;
                if (_useLocalDemo)
                {
                    try
                    {
                        // If the user selects the local demo, update the host to the current IP address
                        var host = Dns.GetHostEntry(Dns.GetHostName());
                        // The first IPv4 (InterNetwork) address of this machine is used. If there
                        // is none or the lookup throws, Host keeps its value.
                        foreach (var ip in host.AddressList)
                        {
                            if (ip.AddressFamily == AddressFamily.InterNetwork)
                            {
                                Host = ip.ToString();
                                break;
                            }
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                }
                
                RaisePropertyChanged(nameof(UseLocalDemo));
                RaisePropertyChanged(nameof(Host));
            }
        }

        public void Save()
        {
            CheckweigherSettings.Default.Host = Host;
            CheckweigherSettings.Default.UseLocalDemo = UseLocalDemo;
            // The demo folder is stored only while the demo is on, so turning it off keeps the
            // last saved folder.
            if (UseLocalDemo)
            {
                CheckweigherSettings.Default.LocalDemoFolder = LocalFilePath;
            }

            if (CheckweigherSettings.Default.RecentHosts == null)
            {
                CheckweigherSettings.Default.RecentHosts = new StringCollection();
            }

            // New hosts go to the front and the list is cut to 10 entries, dropping the oldest:
            // with 10 stored, inserting an 11th removes the entry at index 10. A host already in
            // the list keeps its position.
            if (!CheckweigherSettings.Default.RecentHosts.Contains(Host))
            {
                CheckweigherSettings.Default.RecentHosts.Insert(0, Host);
                while (CheckweigherSettings.Default.RecentHosts.Count > 10)
                {
                    CheckweigherSettings.Default.RecentHosts.RemoveAt(10);
                }
            }

            CheckweigherSettings.Default.Save();
            RecentHosts = CheckweigherSettings.Default.RecentHosts;
            RaisePropertyChanged(nameof(RecentHosts));
        }
    }
}
