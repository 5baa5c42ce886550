using System;
using System.Collections;
using System.Collections.Generic;

namespace RALRALIO.Utils.DataStructures
{
    /// <summary>
    /// Persistent singly linked list: each change returns a new list and shares the untouched
    /// tail with this one. Add puts the item in front.
    /// </summary>
    public class SingleLinkedList<T> : IEnumerable<T>
    {
        private readonly bool empty;
        private readonly T head;
        private readonly SingleLinkedList<T> tail;

        public SingleLinkedList()
        {
            empty = true;
        }

        private SingleLinkedList(T head, SingleLinkedList<T> tail)
        {
            this.head = head;
            this.tail = tail;
        }

        public SingleLinkedList<T> Add(T item)
        {
            return new SingleLinkedList<T>(item, this);
        }

        /// <summary>
        /// Drops every item that matches.
        /// </summary>
        public SingleLinkedList<T> RemoveBy(Func<T, bool> matches)
        {
            if (empty)
                return this;
            var rest = tail.RemoveBy(matches);
            if (matches(head))
                return rest;
            return rest == tail ? this : new SingleLinkedList<T>(head, rest);
        }

        /// <summary>
        /// Replaces the first matching item by its mutation; without a match the list stays as it is.
        /// </summary>
        public SingleLinkedList<T> MutateFirst(Func<T, bool> matches, Func<T, T> mutator)
        {
            if (empty)
                return this;
            if (matches(head))
                return new SingleLinkedList<T>(mutator(head), tail);
            var rest = tail.MutateFirst(matches, mutator);
            return rest == tail ? this : new SingleLinkedList<T>(head, rest);
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (var node = this; !node.empty; node = node.tail)
                yield return node.head;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
