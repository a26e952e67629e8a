/*
 * A plain pair of settable strings, a name and a value, with no behavior.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.Dmm
{
    #region Using Directives

    #endregion

    public class OptionItem
    {
        #region Properties

        public string Name { get; set; }

        public string Value { get; set; }

        #endregion
    }
}
