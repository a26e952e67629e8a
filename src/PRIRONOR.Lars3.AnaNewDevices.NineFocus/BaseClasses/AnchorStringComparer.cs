/*
 * Sorts strings that parse as numbers by which anchor value they lie closest to, in anchor-list
 * order, and then by numeric value. Strings that do not parse sort after every number, and in
 * ordinal order among themselves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses
{
    public class AnchorStringComparer : IComparer<string>
    {
        private readonly List<double> _anchors;
        public AnchorStringComparer(List<double> anchors)
        {
            _anchors = anchors;
        }

        public int Compare(string x, string y)
        {
            double a, b;
            bool pa = double.TryParse(x, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out a);
            bool pb = double.TryParse(y, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out b);

            if (!pa && !pb) return string.Compare(x, y, StringComparison.Ordinal);
            if (!pa) return 1;
            if (!pb) return -1;

            int anchorIdxA = NearestAnchorIndex(a);
            int anchorIdxB = NearestAnchorIndex(b);

            if (anchorIdxA != anchorIdxB)
                return anchorIdxA.CompareTo(anchorIdxB);
            return a.CompareTo(b);
        }
        /// <summary>
        /// Needs at least one anchor, because _anchors[0] is read before the loop. On equal
        /// distance the earlier index wins, since the test is strict. Example: anchors [7, 4] give
        /// "6" index 0 (distance 1 against 2) and "4.2" index 1 (distance 0.2), so "6" sorts before
        /// "4.2".
        /// </summary>
        private int NearestAnchorIndex(double v)
        {
            int idx = 0;
            double best = Math.Abs(v - _anchors[0]);
            for (int i = 1; i < _anchors.Count; i++)
            {
                double d = Math.Abs(v - _anchors[i]);
                if (d < best)
                {
                    best = d;
                    idx = i;
                }
            }
            return idx;
        }
    }
}
