using System.Windows;

namespace PRIRONOR.Lars3.Style
{
  /// <summary>
  /// Names the style an element of the markup asks for (StyleHelper.StyleKey). The value is only kept:
  /// the program defines no style under such a key.
  /// </summary>
  public static class StyleHelper
  {
    public static readonly DependencyProperty StyleKeyProperty = DependencyProperty.RegisterAttached("StyleKey", typeof(string), typeof(StyleHelper));

    public static string GetStyleKey(DependencyObject element)
    {
      return (string)element.GetValue(StyleKeyProperty);
    }

    public static void SetStyleKey(DependencyObject element, string value)
    {
      element.SetValue(StyleKeyProperty, value);
    }
  }
}
