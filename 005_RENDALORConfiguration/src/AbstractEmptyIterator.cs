/*
 * An enumerator that never yields anything: MoveNext always returns false, Current always throws,
 * and Reset does nothing.
 */
using System;
using System.Collections;

namespace RENDALOR.Configuration
{
    public abstract class AbstractEmptyIterator : IEnumerator
    {
        public object Current
        {
            get { throw new InvalidOperationException("Iterator contains no elements"); }
        }

        public bool MoveNext()
        {
            return false;
        }

        public void Reset()
        {
            // not needed for empty iterator
        }
    }
}
