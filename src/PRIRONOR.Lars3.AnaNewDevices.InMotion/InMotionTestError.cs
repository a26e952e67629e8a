namespace PRIRONOR.Lars3.AnaNewDevices.InMotion
{
    /// <summary>
    /// An error row of a test, see IInMotionTestError.
    /// </summary>
    public class InMotionTestError : IInMotionTestError
    {
        public string ItemText1 { get; set; }
        public string ItemText2 { get; set; }
        public string ItemText3 { get; set; }
        public string ItemText4 { get; set; }
        public string ItemText5 { get; set; }
    }
}
