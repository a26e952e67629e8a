using System;
using System.Collections;
using System.Reflection;

namespace PRIRONOR.Lars3.Checkweigher.Backup
{
    /// <summary>
    /// Sorter that allows the sorting of a CollectionView object by a property name and sorting direction.
    /// </summary>
    public class Sorter : IComparer
    {
        /// <summary>
        /// Enumeration that represents the possible values for the sorting direction.
        /// </summary>
        public enum Direction
        {
            /// <summary>
            /// Ascending direction.
            /// </summary>
            Ascending,

            /// <summary>
            /// Descending direction.
            /// </summary>
            Descending
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Sorter"/> class.
        /// Will sort with the given property name and direction.
        /// </summary>
        /// <param name="sortedProperty">Name of the property to sort on.</param>
        /// <param name="sortDirection">Sort the items in ascending or descending order.</param>
        public Sorter(string sortedProperty, Direction sortDirection)
        {
            SortedProperty = sortedProperty;
            SortDirection = sortDirection;
        }

        /// <summary>
        /// Gets or sets the property name of the property to sort on.
        /// </summary>
        public string SortedProperty { get; set; }

        /// <summary>
        /// Gets or sets the sorting direction.
        /// </summary>
        public Direction SortDirection { get; set; }

        /// <inheritdoc/>
        int IComparer.Compare(object x, object y)
        {
            // throw if some objects are null.
            if (x == null || y == null)
            {
                // Null items cannot be compared by property, so they are rejected outright; null
                // property values are handled further down.
                throw new ArgumentNullException();
            }

            // retrieve the properties that need to be compared
            PropertyInfo xPropertyValue = x.GetType().GetProperty(SortedProperty);
            PropertyInfo yPropertyValue = y.GetType().GetProperty(SortedProperty);
            // GetProperty returns null when the name is missing on either item's runtime type.
            if (xPropertyValue == null || yPropertyValue == null)
            {
                throw new ArgumentNullException("The property name " + SortedProperty + " is not available on both compared objects.");
            }

            // retrieve the values of these properties
            var xValue = (IComparable)xPropertyValue.GetValue(x);
            // The cast fails when the property type does not implement IComparable.
            var yValue = (IComparable)yPropertyValue.GetValue(y);

            // do a comparison depending on the type of the property
            if (xValue is Enum)
            {
                // if the property is an enumeration, then compare by it's name.
                return SortDirection == Direction.Ascending ? string.Compare(xValue.ToString(), yValue.ToString(), StringComparison.Ordinal) : string.Compare(yValue.ToString(), xValue.ToString(), StringComparison.Ordinal);
            }

            // In ascending order a null value comes last. Example: values null and 5 give 1, so 5
            // sorts first.
            if (xValue == null)
            {
                // null objects are sorted after non-null objects in ascending order
                return yValue == null ? 0 : (SortDirection == Direction.Ascending ? 1 : -1);
            }

            if (yValue == null)
            {
                // non-null objects are sorted before null objects in ascending order
                return SortDirection == Direction.Ascending ? -1 : 1;
            }

            // finally do a normal comparison with the IComparable interface if there is no special comparison available.
            return SortDirection == Direction.Ascending ? xValue.CompareTo(yValue) : yValue.CompareTo(xValue);
        }
    }
}
