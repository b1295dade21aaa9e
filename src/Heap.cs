/*
 * Array-backed binary heap that keeps the item ranked highest by CompareTo at index 0; the A* open
 * set uses it this way. Each item stores its own slot in heapIndex. That lets Contains check
 * membership with a single lookup, and lets UpdateItem re-sift an item after its cost drops.
 * Capacity is fixed when the heap is built.
 */
using System;
using UnityEngine;

public partial class Heap<T> where T : IHeapItem<T>
{

    T[] items;
    int currentItemCount;

    public Heap(int maxHeapSize)
    {
        items = new T[maxHeapSize];
    }

    public void Add(T item)
    {
        item.heapIndex = currentItemCount;
        items[currentItemCount] = item;
        SortUp(item);
        currentItemCount++;
    }

    public T RemoveFirst()
    {
        T firstItem = items[0];
        // Callers must check Count first, because on an empty heap the index goes negative.
        currentItemCount--;
        items[0] = items[currentItemCount];
        items[0].heapIndex = 0;
        SortDown(items[0]);
        return firstItem;
    }

    public bool Contains(T item)
    {
        return Equals(items[item.heapIndex], item);
    }

    public void UpdateItem(T item)
    {
        SortUp(item);
    }

    public int Count
    {
        get
        {
            return currentItemCount;
        }
    }

    void SortUp(T item)
    {
        // The parent of index i is (i-1)/2, so 5 maps to 2. At the root this truncates to 0, and
        // the item is compared with itself.
        int parentIndex = (item.heapIndex - 1) / 2;

        while (true)
        {
            T parentItem = items[parentIndex];
            if (item.CompareTo(parentItem) > 0)
                Swap(item, parentItem);
            else
                break;

            parentIndex = (item.heapIndex - 1) / 2;
        }
    }

    void Swap(T itemA, T itemB)
    {
        // Both slots are written before the indices are exchanged, because the writes use the old
        // indices.
        items[itemA.heapIndex] = itemB;
        items[itemB.heapIndex] = itemA;
        int itemAIndex = itemA.heapIndex;
        itemA.heapIndex = itemB.heapIndex;
        itemB.heapIndex = itemAIndex;
    }

}
