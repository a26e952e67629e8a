/*
 * Compares two HistoryItemViewModel rows by a property of their wrapped items, chosen by name
 * through reflection, for use as a ListCollectionView CustomSort.
 */
using System;
using System.Collections;
using System.Reflection;

namespace PRIRONOR.Lars3.History
{
    public class Sorter : IComparer {

        public enum Direction
        {
            Ascending,
            Descending
        }

        public string SortedProperty { get; set; }
        public Direction SortDirection { get; set; }
        
        int IComparer.Compare(object x, object y)
        {
            // An empty property name is replaced by Name, and the replacement stays in
            // SortedProperty.
            if (String.IsNullOrEmpty(SortedProperty))
                SortedProperty = "Name";

            if (x == null || y == null) throw new ArgumentNullException();
                
            IHistoryItem hx = ((HistoryItemViewModel) x).Item;
            IHistoryItem hy = ((HistoryItemViewModel) y).Item;

            // The property is looked up on each item's runtime type, so both concrete classes must
            // declare it, and its values must implement IComparable.
            PropertyInfo propX = hx.GetType().GetProperty(SortedProperty);
            PropertyInfo propY = hy.GetType().GetProperty(SortedProperty);

            if(propX == null || propY == null)
                throw new ArgumentNullException($"The property name {SortedProperty} is not available on both compared objects.");

            IComparable fx = (IComparable) propX.GetValue(hx);
            IComparable fy = (IComparable) propY.GetValue(hy);

            // Enum values compare by their names as ordinal strings, not by numeric value.
            // Descending swaps the operands: names B and A compare positive when ascending and
            // negative when descending.
            if (fx is Enum) {
                return SortDirection == Direction.Descending
                    ? String.Compare(fy.ToString(), fx.ToString(), StringComparison.Ordinal)
                    : String.Compare(fx.ToString(), fy.ToString(), StringComparison.Ordinal);
            }
            else
                return SortDirection == Direction.Descending
                    ? ((IComparable) propY.GetValue(hy)).CompareTo((IComparable) propX.GetValue(hx))
                    : ((IComparable) propX.GetValue(hx)).CompareTo((IComparable) propY.GetValue(hy));
        }
    }
}
