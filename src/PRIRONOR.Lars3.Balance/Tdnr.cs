using System;
using System.Globalization;
using System.Linq;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// A type data number: the dot-separated numbers that select the type data elements of a
    /// balance (HW, ZL, QL, ST, KD in that order). Two numbers are equal when their text is.
    /// </summary>
    public class Tdnr : IEquatable<Tdnr>
    {
        private readonly string _text;

        public Tdnr(string text)
        {
            _text = (text ?? string.Empty).Trim();
            Parts = _text.Length == 0 ? new string[0] : _text.Split('.');
        }

        /// <summary>
        /// The numbers of the type data number, as written.
        /// </summary>
        public string[] Parts { get; }

        /// <summary>
        /// The hardware cluster: the first part, or 0 when it is not a number.
        /// </summary>
        public int Cluster
        {
            get { return PartAsNumber(0); }
        }

        /// <summary>
        /// The quality code: the third part, or 0 when it is missing or not a number.
        /// </summary>
        public int QualityCode
        {
            get { return PartAsNumber(2); }
        }

        /// <summary>
        /// True when the number has its five parts and each of them is a number.
        /// </summary>
        public bool IsValidProductTdnr
        {
            get { return Parts.Length == 5 && Parts.All(p => p.Length > 0 && p.All(char.IsDigit)); }
        }

        private int PartAsNumber(int index)
        {
            int value;
            return index < Parts.Length && int.TryParse(Parts[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public bool Equals(Tdnr other)
        {
            return !ReferenceEquals(other, null) && _text == other._text;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Tdnr);
        }

        public override int GetHashCode()
        {
            return _text.GetHashCode();
        }

        public static bool operator ==(Tdnr left, Tdnr right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(Tdnr left, Tdnr right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
