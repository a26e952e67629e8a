/*
 * Abstracts a serial port that opens, closes and writes asynchronously and reads into a buffer,
 * returning a count. A tap is a serial interface that listeners attach to, receiving received and
 * transmitted buffers with their valid length. The tap service creates tapped proxies and lists
 * the taps.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Connector
{
  public interface ISerialInterface : IDisposable
  {
    string Name { get; }

    bool IsOpen { get; }

    Task Open();

    Task Close();

    int Read(byte[] buffer);

    Task WriteAsync(byte[] buffer, object options = null);
  }

  public interface ISerialInterfaceTap : ISerialInterface, IDisposable
  {
    void AttachListener(ISerialInterfaceTapListener listener);

    void DetachListener(ISerialInterfaceTapListener listener);
  }

  public interface ISerialInterfaceTapListener
  {
    void OnReceive(byte[] buffer, int length);

    void OnTransmit(byte[] buffer, int length);
  }

  public interface ISerialInterfaceTapService
  {
    ObservableCollection<ISerialInterfaceTap> Taps { get; }

    ISerialInterface CreateTappedProxy(ISerialInterface serialInterface);
  }

}
