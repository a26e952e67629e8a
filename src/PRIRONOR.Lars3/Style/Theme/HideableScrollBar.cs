using System.Windows;

namespace PRIRONOR.Lars3.Style.Theme
{
  /// <summary>
  /// Marks a view whose scroll bar is to be hidden (HideableScrollBar.IsHidden). The value is only kept:
  /// the shell shows the views without a scroll bar.
  /// </summary>
  public static class HideableScrollBar
  {
    public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.RegisterAttached("IsHidden", typeof(bool), typeof(HideableScrollBar));

    public static bool GetIsHidden(DependencyObject element)
    {
      return (bool)element.GetValue(IsHiddenProperty);
    }

    public static void SetIsHidden(DependencyObject element, bool value)
    {
      element.SetValue(IsHiddenProperty, value);
    }
  }
}
