/*
 * Supplies one shared EmptyIterator through INSTANCE, an enumerator yielding nothing.
 */
using System.Collections;

namespace RENDALOR.Configuration
{
    public class EmptyIterator : AbstractEmptyIterator
    {
        public static readonly IEnumerator INSTANCE = new EmptyIterator();
    }
}
