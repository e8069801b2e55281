using System;
using System.Collections;
using System.Collections.Generic;

namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// A read-only list property of a configuration item; XConfigurationListValueParser fills it
    /// through AddReflective.
    /// </summary>
    [Serializable]
    public class XConfigurationList<T> : IEnumerable<T>
    {
        private readonly List<T> _innerList = new List<T>();

        internal void AddReflective(T value)
        {
            _innerList.Add(value);
        }

        public int Count { get { return _innerList.Count; } }

        public T this[int index] { get { return _innerList[index]; } }

        public IEnumerator<T> GetEnumerator()
        {
            return _innerList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _innerList.GetEnumerator();
        }
    }
}
