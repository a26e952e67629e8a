using System.Collections.Generic;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.Weighing
{
  /// <summary>
  /// Reads the readabilities a balance allows from the bitset its type data holds (XP0959).
  /// </summary>
  public static class Readabilities
  {
    private const int HighestReadabilityId = 9;

    /// <summary>
    /// One readability per set bit; bit n stands for the readability with id n.
    /// </summary>
    public static IList<Readability> GetReadabilities(int bitset)
    {
      var readabilities = new List<Readability>();
      for (var id = 0; id <= HighestReadabilityId; id++)
      {
        if ((bitset & (1 << id)) != 0)
        {
          readabilities.Add(Converter.ReadabilityFromId(id));
        }
      }

      return readabilities;
    }
  }
}
