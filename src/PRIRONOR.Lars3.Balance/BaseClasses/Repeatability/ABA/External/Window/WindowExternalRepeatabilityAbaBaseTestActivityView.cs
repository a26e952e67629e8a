/*
 * Window-mode view that adds nothing to the inherited external ABA view.
 */
using System.Windows;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.External.Window
{
    public class WindowExternalRepeatabilityAbaBaseTestActivityView : ExternalRepeatabilityAbaBaseTestActivityView
    {
    }
}
