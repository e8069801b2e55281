/*
 * A read-only view of configuration values keyed by string: only code in the same assembly can add
 * entries, through AddReflective, and all other code can only look entries up or enumerate them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrisaLio.Core.Configuration
{
    [Serializable]
    public class XConfigurationDictionary<T> : IEnumerable<KeyValuePair<string, T>>
    {
        private readonly Dictionary<string, T> _innerDictionary = new Dictionary<string, T>();

        /// <summary>
        /// As with Dictionary.Add, a duplicate key throws ArgumentException and a null key throws
        /// ArgumentNullException.
        /// </summary>
        internal void AddReflective(string key, T value)
        {
            _innerDictionary.Add(key, value);
        }

        public bool ContainsKey(string key)
        {
            return _innerDictionary.ContainsKey(key);
        }

        /// <summary>
        /// Like GetValue, throws KeyNotFoundException for a missing key; TryGetValue avoids the
        /// exception.
        /// </summary>
        public T this[string key]
        {
            get { return _innerDictionary[key]; }
        }

        public T GetValue(string key)
        {
            return _innerDictionary[key];
        }

        public bool TryGetValue(string key, out T value)
        {
            return _innerDictionary.TryGetValue(key,out value);
        }

        /// <summary>
        /// Lazy projections over the live dictionary, so they reflect entries added later and throw
        /// if an entry is added during enumeration.
        /// </summary>
        public IEnumerable<string> Keys
        {
            get { return _innerDictionary.Select(kvp => kvp.Key); }
        }

        public IEnumerable<T> Values
        {
            get { return _innerDictionary.Select(kvp => kvp.Value); }
        }

        public IEnumerator<KeyValuePair<string, T>> GetEnumerator()
        {
            return _innerDictionary.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _innerDictionary.GetEnumerator();
        }
    }
}
