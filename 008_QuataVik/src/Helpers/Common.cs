/*
 * Adds ObservableCollection extensions that reorder the items in place by a key, either ascending
 * or descending.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuataVik.Helpers
{
    public static class Common
    {

        public static void SortBy<TSource, TKey>(this ObservableCollection<TSource> source, Func<TSource, TKey> keySelector)
        {
            // The sorted copy is materialized with ToList before Clear, otherwise the lazy query
            // would read the emptied collection. The stable sort keeps equal keys in their order,
            // and each item is re-added with its own Add notification.
            var sorted = source.OrderBy(keySelector).ToList();
            source.Clear();
            foreach (var item in sorted)
            {
                source.Add(item);
            }
        }

        public static void SortByDescending<TSource, TKey>(this ObservableCollection<TSource> source, Func<TSource, TKey> keySelector)
        {
            var sorted = source.OrderByDescending(keySelector).ToList();
            source.Clear();
            foreach (var item in sorted)
            {
                source.Add(item);
            }
        }
    }
}
