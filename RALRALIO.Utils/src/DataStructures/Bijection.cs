/*
 * Two-way map held as a pair of mirrored dictionaries, one from K to V and one from V to K.
 * Lookups read one side. Each Add call builds a new Bijection from the Insert results of both
 * sides rather than assigning the fields.
 */
namespace RALRALIO.Utils.DataStructures
{
    public class Bijection<K, V>
    {
        private ImmutableDictionary<K, V> forward;
        private ImmutableDictionary<V, K> backward;

        public Bijection()
        {
            forward = new ImmutableDictionary<K, V>();
            backward = new ImmutableDictionary<V, K>();
        }

        private Bijection(ImmutableDictionary<K, V> forward, ImmutableDictionary<V, K> backward)
        {
            this.forward = forward;
            this.backward = backward;
        }

        public V Forward(K key)
        {
            return forward[key];
        }
        public K Backward(V key)
        {
            return backward[key];
        }

        public Bijection<K, V> AddForward(K key, V value)
        {
            return new Bijection<K, V>(forward.Insert(key, value), backward.Insert(value, key));
        }
        /// <summary>
        /// AddBackward(v, k) produces the same pair as AddForward(k, v).
        /// </summary>
        public Bijection<K, V> AddBackward(V key, K value)
        {
            return new Bijection<K, V>(forward.Insert(value, key), backward.Insert(key, value));
        }

    }
}
