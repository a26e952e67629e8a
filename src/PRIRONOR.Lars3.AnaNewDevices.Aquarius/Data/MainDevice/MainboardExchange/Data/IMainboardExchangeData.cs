using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.BoardExchange.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.MainDevice.MainboardExchange.Data
{
    /// <summary>
    /// The values a new mainboard of the titrator must get.
    /// </summary>
    public interface IMainboardExchangeData : IBoardExchangeBaseData
    {
    }
}
