namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
    /// <summary>
    /// Validatable wrapper of an enum based system or user property, as the modify data activities
    /// show it.
    /// </summary>
    public class SingleEnumProperty : SingleEnumBaseProperty
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleEnumProperty"/> class.
        /// </summary>
        /// <param name="property">The wrapped property.</param>
        public SingleEnumProperty(EnumBaseProperty property) : base(property)
        {
        }
    }
}
