/*
 * A persistent dictionary kept as a single linked list of key-value pairs. Mutate, Remove and
 * Insert never change this instance; each wraps the list returned by the backing list's operation
 * in a new dictionary. Every lookup scans the list from its head, so Get, ContainsKey and Count
 * take time linear in the number of pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RALRALIO.Utils.DataStructures
{
    public class ImmutableDictionary<K, V> : IEnumerable<KeyValuePair<K, V>>
    {
        private SingleLinkedList<KeyValuePair<K, V>> backing;

        public ImmutableDictionary()
        {
            this.backing = new SingleLinkedList<KeyValuePair<K, V>>();
        }

        private ImmutableDictionary(SingleLinkedList<KeyValuePair<K, V>> backing)
        {
            this.backing = backing;
        }

        /// <summary>
        /// Applies mutator to the value of the first pair whose key equals key, and keeps that key.
        /// </summary>
        public ImmutableDictionary<K, V> Mutate(K key, Func<V, V> mutator)
        {
            var backNew = this.backing.MutateFirst(
                    pair => pair.Key.Equals(key),
                    pair => new KeyValuePair<K, V>(pair.Key, mutator(pair.Value)));
            return new ImmutableDictionary<K, V>(backNew);
        }

        public ImmutableDictionary<K, V> Remove(K key)
        {
            var backNew = this.backing.RemoveBy(pair => pair.Key.Equals(key));
            return new ImmutableDictionary<K, V>(backNew);
        }
       
        public ImmutableDictionary<K, V> Insert(K k, V v)
        {
            // For a value-type K this comparison is always false, so only reference and nullable
            // keys are rejected.
            if (k == null)
            {
                throw new ArgumentNullException("Key must be non-null");
            }
            // The duplicate check scans every key before Add. This keeps each key present at most
            // once, which lets Get take the first match.
            if (ContainsKey(k))
            {
                throw new ArgumentException("Dictionary already contains key " + k);
            }

            var backNew = this.backing.Add(new KeyValuePair<K, V>(k, v));
            return new ImmutableDictionary<K, V>(backNew);
        }

        public V this[K key]
        {
            get
            {
               return Get(key);
            }
        }

        public V Get(K key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("Key must be non-null");
            }

            // Stored keys are never null because Insert rejects them, so calling Equals on them
            // cannot fail.
            var asSeq = from pair in backing where pair.Key.Equals(key) select pair.Value;
            // The query is enumerated twice, once by Count and once by First.
            if (asSeq.Count() == 0)
            {
                throw new ArgumentException("Dictionary does not contain key " + key);
            }

            return asSeq.First();
        }

        public bool ContainsKey(K k)
        {
            return this.Keys.Any(key => key.Equals(k));
        }

        public IEnumerable<V> Values
        {
            get { return from pair in backing select pair.Value; }
        }

        public IEnumerable<K> Keys
        {
            get { return from pair in backing select pair.Key; }
        }

        public bool Empty
        {
            get { return Count == 0; }
        }

        public int Count
        {
            get { return backing.Count(); }          
        }

        public IEnumerator<KeyValuePair<K, V>> GetEnumerator()
        {
            return this.backing.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.backing.GetEnumerator();
        }
    }
}
