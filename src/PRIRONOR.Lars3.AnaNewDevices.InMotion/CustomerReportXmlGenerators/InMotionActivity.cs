using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using BalanceText = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.CustomerReportXmlGenerators
{
    /// <summary>
    /// The InMotion activities that write a section of the customer report. The member name is the
    /// section's id; the display name is the activity's name on the report, by which
    /// InMotionChecklistBaseActivity finds its member.
    /// </summary>
    public enum InMotionActivity
    {
        [Display(Name = "BasicTestsTitle", ResourceType = typeof(InMotionText))]
        BasicTests,
        [Display(Name = "MechanicsTestsTitle", ResourceType = typeof(InMotionText))]
        MechanicsTests,
        [Display(Name = "SensorsTestsTitle", ResourceType = typeof(InMotionText))]
        SensorsTests,
        [Display(Name = "OptionsTestsTitle", ResourceType = typeof(InMotionText))]
        OptionsTests,
        [Display(Name = "CoverUpTestTitle", ResourceType = typeof(InMotionText))]
        CoverUpTest,
        [Display(Name = "PumpTestTitle", ResourceType = typeof(InMotionText))]
        PumpTest,
        [Display(Name = "StirrerTestTitle", ResourceType = typeof(InMotionText))]
        StirrerTest,
        [Display(Name = "KfSpecificTestsManualTitle", ResourceType = typeof(InMotionText))]
        KfSpecificTestsManual,
        [Display(Name = "PumpTestTitleManual", ResourceType = typeof(InMotionText))]
        PxPumpTestManual,
        [Display(Name = "PxManualValveTestsTitle", ResourceType = typeof(InMotionText))]
        PxManualValveTests,
        [Display(Name = "PxPressureLeakageTestsTitle", ResourceType = typeof(InMotionText))]
        PxPressureLeakageTests,
        [Display(Name = "ArmRackAdjustmentTitle", ResourceType = typeof(InMotionText))]
        ArmRackAdjustment,
        [Display(Name = "TowerAdjustmentTitle", ResourceType = typeof(InMotionText))]
        TowerAdjustment,
        [Display(Name = "RotationPositionAdjustmentTitle", ResourceType = typeof(InMotionText))]
        RotationPositionAdjustment,
        [Display(Name = "VisualChecksTitle", ResourceType = typeof(InMotionText))]
        VisualChecks,
        [Display(Name = "CleaningTitle", ResourceType = typeof(BalanceText))]
        Cleaning,
        [Display(Name = "ServiceDateTitle", ResourceType = typeof(BalanceText))]
        NextServiceDate,
        [Display(Name = "ResetStatisticsTitle", ResourceType = typeof(InMotionText))]
        ResetStatistics
    }
}
