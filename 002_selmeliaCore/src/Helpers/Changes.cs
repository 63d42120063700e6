/*
 * Computes which items were added to and removed from one sequence to reach another. It uses set
 * differences under the type's default equality and keeps both results as lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace selmelia.Core.Helpers
{
    public class Changes<T>
    {
        public static Changes<T> From(System.Collections.Generic.IEnumerable<T> fromEnumerable, System.Collections.Generic.IEnumerable<T> toEnumerable)
        {
            var currentList = fromEnumerable.ToList();
            var newList = toEnumerable.ToList();
            // Except also drops duplicates: going from [1,2,2] to [2,3] gives Removed [1] and
            // Added [3]. Both queries are deferred until the constructor copies them into lists.
            var removed = currentList.Except(newList);
            var added = newList.Except(currentList);
            return new Changes<T>(added, removed);
        }

        public List<T> Added { get; }
        public List<T> Removed { get; }

        private Changes(IEnumerable<T> added, IEnumerable<T> removed)
        {
            Added = added.ToList();
            Removed = removed.ToList();
        }
    }
}
