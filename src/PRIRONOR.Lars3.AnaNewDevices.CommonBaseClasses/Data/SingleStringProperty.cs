namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
    /// <summary>
    /// Validatable wrapper of a string based system or user property, as the modify data activities
    /// show it.
    /// </summary>
    public class SingleStringProperty : SingleStringBaseProperty
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleStringProperty"/> class.
        /// </summary>
        /// <param name="property">The wrapped property.</param>
        public SingleStringProperty(StringBaseProperty property) : base(property)
        {
        }
    }
}
