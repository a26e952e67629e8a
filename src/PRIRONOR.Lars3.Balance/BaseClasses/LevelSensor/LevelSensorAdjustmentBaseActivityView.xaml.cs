/*
 * Code-behind for the level sensor adjustment view; its constructor only loads the XAML-defined
 * components.
 */
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.BaseClasses.LevelSensor
{
	public partial class LevelSensorAdjustmentBaseActivityView : ActivityView
	{
		public LevelSensorAdjustmentBaseActivityView()
		{
			InitializeComponent();
		}
	}
}
