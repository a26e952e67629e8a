namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow
{
    /// <summary>
    /// Request ids of the workflow configuration objects of the NineFocus workflows; the
    /// maintenance workflow uses the same numbers (1 to 3), and FunctionalTestsChapter asks for 3.
    /// </summary>
    public enum WF_CHAPTER_ID_CODE
    {
        MODULE_SELECTION_RESULT = 1,
        SELECTED_MODULES = 2,
        FUNCTIONAL_TEST_FINISHED = 3
    }
}
