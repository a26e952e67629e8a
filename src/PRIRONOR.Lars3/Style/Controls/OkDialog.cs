using Prism.Interactivity.InteractionRequest;

namespace PRIRONOR.Lars3.Style.Controls
{
  /// <summary>
  /// A message with only an OK button, raised through an InteractionRequest&lt;IConfirmation&gt;:
  /// the user acknowledges it, there is nothing to decline.
  /// </summary>
  public class OkDialog : Confirmation
  {
    public OkDialog() : base(ConfirmationMode.Notify)
    {
    }
  }
}
