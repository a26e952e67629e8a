using System;

namespace PRIRONOR.Lars3.Style
{
  /// <summary>
  /// Markers for the localization of the program's texts.
  /// </summary>
  public static class LocalizationPrefix
  {
    /// <summary>
    /// Marks a class or member whose texts (under the given prefix) are not taken into the tool files.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class DoNotUseInToolFilesAttribute : Attribute
    {
      public DoNotUseInToolFilesAttribute()
      {
      }

      public DoNotUseInToolFilesAttribute(string prefix)
      {
        Prefix = prefix;
      }

      public string Prefix { get; }
    }
  }
}
