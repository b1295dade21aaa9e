// Stand-in for Spine (spine-csharp): ExposedList<T>, a list whose backing array is public.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>A growable list exposing Items and Count, as spine-csharp's is.</summary>
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items;
        public int Count;

        /// <summary>Set on a placeholder skeleton's animation list: it holds every name, so Exists answers true.</summary>
        internal bool HoldsAnyName;

        public ExposedList() : this(4) { }

        public ExposedList(int capacity)
        {
            Items = new T[Math.Max(capacity, 0)];
        }

        public void Add(T item)
        {
            if (Count == Items.Length)
            {
                Array.Resize(ref Items, Math.Max(4, Count * 2));
            }
            Items[Count++] = item;
        }

        public void Clear()
        {
            Array.Clear(Items, 0, Count);
            Count = 0;
        }

        /// <summary>Makes Items at least minSize long and Count at least minSize (new slots default).</summary>
        public ExposedList<T> Resize(int newSize)
        {
            if (newSize > Items.Length)
            {
                Array.Resize(ref Items, newSize);
            }
            if (newSize < Count)
            {
                Array.Clear(Items, newSize, Count - newSize);
            }
            Count = newSize;
            return this;
        }

        public int FindIndex(Predicate<T> match)
        {
            for (int i = 0; i < Count; i++)
            {
                if (match(Items[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public T Find(Predicate<T> match)
        {
            int i = FindIndex(match);
            return i < 0 ? default(T) : Items[i];
        }

        public bool Exists(Predicate<T> match)
        {
            return FindIndex(match) >= 0 || HoldsAnyName;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return Items[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
