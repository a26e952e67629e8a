/*
 * Describes one property during a board exchange, giving its DSM, actual, factory and new values
 * side by side, the factory value to use if the board is exchanged, and whether the initial data
 * is valid.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.BoardExchange.Data
{
    public interface IBoardExchangeBaseProperties : IUniqueExtension
    {
        string PropertyName { get; }
        SingleStringBaseDeviceProperty DsmValue { get; }
        SingleStringBaseDeviceProperty ActualValue { get; }
        SingleStringBaseDeviceProperty FactoryValue { get; }
        SingleStringBaseDeviceProperty NewValue { get; }

        string FactoryValueIfExchanged { get; }

        bool IsInitialDataValid { get; }
    }
}
