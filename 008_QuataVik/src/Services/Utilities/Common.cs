/*
 * Sorts an ObservableCollection in place by copying a sorted list, clearing the collection and
 * refilling it, so the same instance stays bound.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuataVik.Services.Utilities;

public static class Common
{
    public static void SortBy<TSource, TKey>(this ObservableCollection<TSource> source, Func<TSource, TKey> keySelector)
    {
        // OrderBy is stable, so items with equal keys keep their order.
        var sortedItems = source.OrderBy(keySelector).ToList();
        source.Clear();
        foreach (var item in sortedItems)
            source.Add(item);
    }
    public static void SortByDescending<TSource, TKey>(this ObservableCollection<TSource> source, Func<TSource, TKey> keySelector)
    {
        var sortedItems = source.OrderByDescending(keySelector).ToList();
        source.Clear();
        foreach (var item in sortedItems)
            source.Add(item);
    }
}
