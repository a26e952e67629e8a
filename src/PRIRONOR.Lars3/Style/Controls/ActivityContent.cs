using System.Windows.Controls;

namespace PRIRONOR.Lars3.Style.Controls
{
  /// <summary>
  /// The content area of an activity's view (inside its <see cref="ActivityView"/>): a plain content control.
  /// </summary>
  public class ActivityContent : ContentControl
  {
  }
}
