using System.Collections.Generic;

namespace evdaro.Assorted;

public class ConcurrentList<T> : IList<T>
{
    private readonly List<T> ccr = new();

    public int IndexOf(T item)
    {
        lock (ccr) return ccr.IndexOf(item);
    }

    public void Insert(int index, T item)
    {
        lock (ccr) ccr.Insert(index, item);
    }

    public void RemoveAt(int index)
    {
        lock (ccr) ccr.RemoveAt(index);
    }

    public T this[int index]
    {
        get
        {
            lock (ccr) return ccr[index];
        }
        set
        {
            lock (ccr) ccr[index] = value;
        }
    }

    public void Add(T item)
    {
        lock (ccr) ccr.Add(item);
    }

    public void Clear()
    {
        lock (ccr) ccr.Clear();
    }

    public bool Contains(T item)
    {
        lock (ccr) return ccr.Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        lock (ccr) ccr.CopyTo(array, arrayIndex);
    }

    public int Count
    {
        get
        {
            lock (ccr) return ccr.Count;
        }
    }

    public bool IsReadOnly
    {
        get
        {
            lock (ccr) return false;
        }
    }

    public bool Remove(T item)
    {
        lock (ccr) return ccr.Remove(item);
    }

    public IEnumerator<T> GetEnumerator()
    {
        lock (ccr) return new List<T>(ccr).GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        lock (ccr) return new List<T>(ccr).GetEnumerator();
    }
}
