using System.Windows;

namespace PRIRONOR.Lars3.Style.Behaviors
{
  /// <summary>
  /// The opacity the markup gives an element's background (BackgroundHelper.Opacity). The value is only
  /// kept: the background is drawn as the element sets it.
  /// </summary>
  public static class BackgroundHelper
  {
    public static readonly DependencyProperty OpacityProperty = DependencyProperty.RegisterAttached("Opacity", typeof(double), typeof(BackgroundHelper),
      new PropertyMetadata(1.0));

    public static double GetOpacity(DependencyObject element)
    {
      return (double)element.GetValue(OpacityProperty);
    }

    public static void SetOpacity(DependencyObject element, double value)
    {
      element.SetValue(OpacityProperty, value);
    }
  }
}
