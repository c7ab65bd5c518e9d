/*
 * An IEnumerator over no items: MoveNext always returns false, Reset does nothing, and reading
 * Current throws InvalidOperationException.
 */
using System;
using System.Collections;

namespace Galbenia.Collections
{
    public partial class EmptyEnumerator : IEnumerator
    {
        public bool MoveNext()
        {
            return false;
        }

        public void Reset()
        {
        }

        public object Current
        {
            get { throw new InvalidOperationException(); }
        }
    }
}
