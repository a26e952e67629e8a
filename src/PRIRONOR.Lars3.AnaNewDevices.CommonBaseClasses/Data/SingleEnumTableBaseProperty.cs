namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data
{
    /// <summary>
    /// Stores information about a validatable enum based system and user property.
    /// </summary>
    public abstract class SingleEnumTableBaseProperty : SingleEnumBaseProperty
    {
        /// <summary>
        /// Holds the table typed property so the title can be read without a cast.
        /// </summary>
        private readonly EnumTableBaseProperty _property;

        /// <summary>
        /// The title of the table containing the enum values.
        /// </summary>
        public string TableTitle
        {
            get { return _property.TableTitle; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleEnumTableBaseProperty"/> class.
        /// </summary>
        /// <param name="property">The property associated to this property.</param>
        public SingleEnumTableBaseProperty(EnumTableBaseProperty property) : base(property)
        {
            _property = property;
        }
    }
}
