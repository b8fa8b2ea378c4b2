using System;
using System.Collections.Generic;

namespace LORVIVIO.Base.Extensions
{
    /// <summary>
    /// Extension methods shared by the editor libraries.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// The value limited to the range min to max.
        /// </summary>
        public static int Clamp(this int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// The value limited to the range min to max.
        /// </summary>
        public static uint Clamp(this uint value, uint min, uint max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// Adds every item to the collection, in order.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// The items with the first one kept for each key.
        /// </summary>
        public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> items, Func<T, TKey> keySelector)
        {
            HashSet<TKey> seen = new HashSet<TKey>();
            foreach (T item in items)
            {
                if (seen.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }
    }
}
