using System.Collections.Generic;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// Decodes the bitset of the weighing modes a balance offers: bit n set means the WeighingMode with id n (the
    /// ids of the SICS weighing setting commands).
    /// </summary>
    public static class WeighingModes
    {
        private static readonly WeighingMode[] ById =
        {
            WeighingMode.NormalWeighing, WeighingMode.DynamicWeighing, WeighingMode.Dosing, WeighingMode.CheckWeighing, WeighingMode.FixedFilter
        };

        public static IList<WeighingMode> GetWeighingModes(int bitset)
        {
            var result = new List<WeighingMode>();
            for (int id = 0; id < ById.Length; id++)
            {
                if ((bitset & (1 << id)) != 0)
                {
                    result.Add(ById[id]);
                }
            }

            return result;
        }
    }
}
