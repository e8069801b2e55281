using System.Collections.Generic;

namespace Helpers.Exceptions
{
    public static class KeyValuePairExtensions
    {
        /// <summary>
        /// True for the default pair, which FirstOrDefault yields on a dictionary when nothing
        /// matches.
        /// </summary>
        public static bool IsEmpty<TKey, TValue>(this KeyValuePair<TKey, TValue> pair)
        {
            return EqualityComparer<TKey>.Default.Equals(pair.Key, default)
                   && EqualityComparer<TValue>.Default.Equals(pair.Value, default);
        }
    }
}
