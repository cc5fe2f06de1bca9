/*
 * Wraps a List<T> so every IList<T> member runs under a lock on that inner list. Enumerators walk
 * a copy taken under the lock, so changes made during a foreach do not reach it. Each call locks
 * separately, so reading Count and then indexing can see another thread's change in between.
 */
using System.Collections.Generic;

namespace evdaro.Assorted;

public class ConcurrentList<T> : IList<T>
{
    /// <summary>
    /// Holds the items and is also the lock object; it is private, so no outside code can take this
    /// lock.
    /// </summary>
    private readonly List<T> list = new();

    public int IndexOf(T item)
    {
        lock (list) return list.IndexOf(item);
    }

    public void Insert(int index, T item)
    {
        lock (list) list.Insert(index, item);
    }

    public void RemoveAt(int index)
    {
        lock (list) list.RemoveAt(index);
    }

    public T this[int index]
    {
        get
        {
            lock (list) return list[index];
        }
        set
        {
            lock (list) list[index] = value;
        }
    }

    public void Add(T item)
    {
        lock (list) list.Add(item);
    }

    public void Clear()
    {
        lock (list) list.Clear();
    }

    public bool Contains(T item)
    {
        lock (list) return list.Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        lock (list) list.CopyTo(array, arrayIndex);
    }

    public int Count
    {
        get
        {
            lock (list) return list.Count;
        }
    }

    public bool IsReadOnly
    {
        get
        {
            lock (list) return false;
        }
    }

    public bool Remove(T item)
    {
        lock (list) return list.Remove(item);
    }

    public IEnumerator<T> GetEnumerator()
    {
        lock (list) return new List<T>(list).GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        lock (list) return new List<T>(list).GetEnumerator();
    }
}
