using System;
using System.IO.Ports;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// A serial port (RS232 or the virtual port of a USB balance) as byte interface of a SICS
    /// processor. Read returns 0 when nothing arrived within <see cref="ReadTimeoutMs"/>.
    /// </summary>
    public class ComPortInterface : ISerialInterface
    {
        private readonly SerialPort _serialPort;

        public ComPortInterface(string portName, Handshake handshake = Handshake.None)
        {
            if (string.IsNullOrEmpty(portName)) throw new ArgumentNullException(nameof(portName));

            _serialPort = new SerialPort(portName)
            {
                BaudRate = 9600,
                DataBits = 8,
                Parity = Parity.None,
                StopBits = StopBits.One,
                Handshake = handshake,
                ReadTimeout = ReadTimeoutMs,
                WriteTimeout = 2000
            };
        }

        public const int ReadTimeoutMs = 200;

        public string Name => _serialPort.PortName;

        public bool IsOpen => _serialPort.IsOpen;

        public int Baudrate
        {
            get { return _serialPort.BaudRate; }
            set { _serialPort.BaudRate = value; }
        }

        public Parity Parity
        {
            get { return _serialPort.Parity; }
            set { _serialPort.Parity = value; }
        }

        public int DataBits
        {
            get { return _serialPort.DataBits; }
            set { _serialPort.DataBits = value; }
        }

        public Task Open()
        {
            try
            {
                if (!_serialPort.IsOpen)
                {
                    _serialPort.Open();
                }
            }
            catch (Exception e)
            {
                throw new ConnectorException("The port " + Name + " cannot be opened: " + e.Message, e);
            }

            return Task.CompletedTask;
        }

        public Task Close()
        {
            if (_serialPort.IsOpen)
            {
                _serialPort.Close();
            }

            return Task.CompletedTask;
        }

        public int Read(byte[] buffer)
        {
            try
            {
                return _serialPort.Read(buffer, 0, buffer.Length);
            }
            catch (TimeoutException)
            {
                return 0;
            }
            catch (Exception) when (!_serialPort.IsOpen)
            {
                return 0;
            }
        }

        public async Task WriteAsync(byte[] buffer, object options = null)
        {
            try
            {
                await _serialPort.BaseStream.WriteAsync(buffer, 0, buffer.Length);
            }
            catch (Exception e)
            {
                throw new ConnectorException("Writing to " + Name + " failed: " + e.Message, e);
            }
        }

        public void Dispose()
        {
            _serialPort.Dispose();
        }
    }
}
