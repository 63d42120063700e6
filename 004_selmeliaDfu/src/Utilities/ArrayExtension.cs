using System;

namespace selmelia.Dfu.Utilities {
    public static class ArrayExtension {
        /// <summary>
        /// Copies length elements from index; out-of-range bounds throw from Array.Copy.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length) {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        public static T[] SubArray<T>(this T[] data, Range<int> range) {
            // Maximum is treated as an end index, so the length is Maximum - Minimum.
            return SubArray(data, range.Minimum, range.Maximum - range.Minimum);
        }
    }
}
