namespace Concurrency
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Queue whose operations are synchronised.
  /// </summary>
  internal class ThreadSafeQueue<T>
  {
    private List<T> mItems;

    public ThreadSafeQueue()
    {
      mItems = new List<T>();
    }

    /// <summary>
    /// Adds an item to the end of the queue.
    /// </summary>
    public void Enqueue(T t)
    {
      lock (mItems)
      {
        mItems.Add(t);
      }
    }

    /// <summary>
    /// Takes the first item from the queue.
    /// </summary>
    public T Dequeue()
    {
      T item;
      lock (mItems)
      {
        if (mItems.Count == 0)
          throw new InvalidOperationException("No items");
        item = mItems[0];
        mItems.RemoveAt(0);
      }
      return item;
    }

    /// <summary>
    /// Gets the number of queued items.
    /// </summary>
    public int Count
    {
      get
      {
        lock (mItems)
        {
          return mItems.Count;
        }
      }
    }

    /// <summary>
    /// Returns true if the item is queued.
    /// </summary>
    public bool Contains(T t)
    {
      lock (mItems)
      {
        return mItems.Contains(t);
      }
    }

    /// <summary>
    /// Removes the first occurrence of the item.
    /// </summary>
    public void Remove(T t)
    {
      lock (mItems)
      {
        int index = mItems.IndexOf(t);
        if (index != -1)
          mItems.RemoveAt(index);
      }
    }

    /// <summary>
    /// Removes all items.
    /// </summary>
    public void Clear()
    {
      lock (mItems)
      {
        mItems.Clear();
      }
    }
  }
}
