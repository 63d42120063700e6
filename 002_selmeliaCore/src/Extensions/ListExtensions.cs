/*
 * Picks the first element of a given subtype from a sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace selmelia.Core.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Null elements never pass the type test. An empty sequence or one with no match returns
        /// defaultValue, which is the type's default unless a value is passed.
        /// </summary>
        public static TResult FirstOrDefaultOfType<T, TResult>(this IEnumerable<T> list, TResult defaultValue = default(TResult))
            where TResult : T
        {
            var item = list.FirstOrDefault(x => x is TResult);
            if (item is TResult matchingItem)
                return matchingItem;
            return defaultValue;
        }
    }
}
