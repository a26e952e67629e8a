using System.Collections.Generic;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// Decodes the bitset of the environment modes a balance offers: bit n set means the EnvironmentMode with id n (the
    /// ids of the SICS weighing setting commands).
    /// </summary>
    public static class EnvironmentModes
    {
        private static readonly EnvironmentMode[] ById =
        {
            EnvironmentMode.NormalEnvironment, EnvironmentMode.Vibrating, EnvironmentMode.Windy, EnvironmentMode.Unstable, EnvironmentMode.Stable
        };

        public static IList<EnvironmentMode> GetEnvironmentModes(int bitset)
        {
            var result = new List<EnvironmentMode>();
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
