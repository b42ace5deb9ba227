// Stand-in for NGUI's BetterList<T>: a growable buffer with a public size.
public class BetterList<T>
{
    public T[] buffer = new T[8];
    public int size;

    public void Add(T item)
    {
        if (size == buffer.Length) System.Array.Resize(ref buffer, size * 2);
        buffer[size++] = item;
    }
}
