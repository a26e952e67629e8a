using System;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace PRIRONOR.Lars3.Localization
{
  /// <summary>
  /// Turns a text key into the text of the current culture. A key is "Prefix:Name": Prefix is the full name of a
  /// resource class, or the short name of one (the "Aquarius" of AquariusText, the "Balance" of
  /// Balance.Properties.Text; "Base" is the framework's own Text); a key that names no resource comes back as it is.
  /// </summary>
  public static class LocalizationManager
  {
    private static readonly ConcurrentDictionary<string, ResourceManager> Managers = new ConcurrentDictionary<string, ResourceManager>();

    public static string Translate(this string key)
    {
      if (string.IsNullOrEmpty(key))
        return key;
      var separator = key.LastIndexOf(':');
      if (separator <= 0)
        return key;
      var manager = Managers.GetOrAdd(key.Substring(0, separator), FindResource);
      return manager?.GetString(key.Substring(separator + 1)) ?? key;
    }

    private static ResourceManager FindResource(string prefix)
    {
      var assembly = typeof(LocalizationManager).Assembly;
      var name = assembly.GetManifestResourceNames()
        .Select(n => n.Substring(0, n.Length - ".resources".Length))
        .FirstOrDefault(n => n == prefix || n.EndsWith("." + prefix + "Text") || n.EndsWith("." + prefix + ".Properties.Text")
          || (prefix == "Base" && n == "PRIRONOR.Lars3.Properties.Text"));
      return name == null ? null : new ResourceManager(name, assembly);
    }
  }

  /// <summary>
  /// The translation key of an enum value: its Display name in its resource class, else the value's name.
  /// </summary>
  public static class EnumToTranslatableKey
  {
    public static string GetKey(this Enum value)
    {
      var display = value.GetType().GetField(value.ToString())?.GetCustomAttribute<DisplayAttribute>();
      if (display?.ResourceType != null)
        return display.ResourceType.FullName + ":" + display.Name;
      return display?.Name ?? value.ToString();
    }
  }
}
