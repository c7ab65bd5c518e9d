/*
 * Yields its single stored value exactly once.
 */
using System;
using System.Collections;

namespace Galbenia.Collections
{
    /// <summary>Enumerates one value.</summary>
    public partial class SingletonEnumerator : IEnumerator
    {
        private readonly object value;
        private int position = -1;

        public SingletonEnumerator(object value)
        {
            this.value = value;
        }

        public bool MoveNext()
        {
            // The first call moves position from -1 to 0 and returns true; later calls move past 0
            // and return false.
            return ++position == 0;
        }

        public void Reset()
        {
            position = -1;
        }

        public object Current
        {
            get
            {
                // Reading Current throws before the first MoveNext and after enumeration has
                // ended.
                if (position != 0) throw new InvalidOperationException();
                return value;
            }
        }
    }
}
