using System.Collections.Generic;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// Decodes the bitset of the value releases a balance offers: bit n set means the ValueRelease with id n (the
    /// ids of the SICS weighing setting commands).
    /// </summary>
    public static class ValueReleases
    {
        private static readonly ValueRelease[] ById =
        {
            ValueRelease.Quick, ValueRelease.Fast, ValueRelease.Medium, ValueRelease.Strict, ValueRelease.VeryStrict
        };

        public static IList<ValueRelease> GetValueReleases(int bitset)
        {
            var result = new List<ValueRelease>();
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
