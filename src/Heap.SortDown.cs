public partial class Heap<T> where T : IHeapItem<T>
{
    /// <summary>
    /// Sinks the item while a child outranks it, swapping with the higher-priority child each
    /// step; only the first Count slots are children.
    /// </summary>
    void SortDown(T item)
    {
        while (true)
        {
            int childIndexLeft = item.heapIndex * 2 + 1;
            int childIndexRight = item.heapIndex * 2 + 2;
            if (childIndexLeft >= currentItemCount)
            {
                return;
            }

            int swapIndex = childIndexLeft;
            // CompareTo > 0 means higher priority, as in SortUp.
            if (childIndexRight < currentItemCount && items[childIndexRight].CompareTo(items[childIndexLeft]) > 0)
            {
                swapIndex = childIndexRight;
            }

            if (item.CompareTo(items[swapIndex]) < 0)
            {
                Swap(item, items[swapIndex]);
            }
            else
            {
                return;
            }
        }
    }
}
