/*
 * Describes a DSM device record with its customer; only ModelName has a setter.
 */
namespace PRIRONOR.Lars3.DSM
{
  public interface IDsmCustomer
  {
    string Id { get; }

    string Name { get; }
  }

  public interface IDsmDevice
  {
    long Id { get; }

    string SerialNumber { get; }

    string ModelType { get; }

    string ModelName { get; set; }

    IDsmCustomer DsmCustomer { get; }

    string SystemNumber { get; }
  }
}
