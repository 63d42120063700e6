/*
 * Closed range over comparable values with both bounds inclusive. Every range check returns false
 * when either range has Minimum above Maximum.
 */
using System;

namespace selmelia.Dfu.Utilities {
    public class Range<T> where T : IComparable<T> {
        public T Minimum { get; set; }
        public T Maximum { get; set; }

        public override string ToString() {
            return $"[{Minimum} - {Maximum}]";
        }

        public bool IsValid() {
            return Minimum.CompareTo(Maximum) <= 0;
        }

        public bool ContainsValue(T value) {
            return (Minimum.CompareTo(value) <= 0) && (value.CompareTo(Maximum) <= 0);
        }

        /// <summary>
        /// True when this range lies within the given one; ContainsRange is the same test with the
        /// roles swapped.
        /// </summary>
        public bool IsInsideRange(Range<T> range) {
            return IsValid() && range.IsValid() && range.ContainsValue(Minimum) && range.ContainsValue(Maximum);
        }

        public bool ContainsRange(Range<T> range) {
            return IsValid() && range.IsValid() && ContainsValue(range.Minimum) && ContainsValue(range.Maximum);
        }
    }
}
