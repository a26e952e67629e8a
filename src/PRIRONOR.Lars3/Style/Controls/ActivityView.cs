using System.Windows.Controls;

namespace PRIRONOR.Lars3.Style.Controls
{
  /// <summary>
  /// Base of every activity's view: a plain content control whose DataContext is the activity's view model.
  /// </summary>
  public class ActivityView : UserControl
  {
  }
}
