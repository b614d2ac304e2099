using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is a generic collection type. It's an array that can 'wrap-around'. 
/// Imagine taking a sheet of paper and rolling it into a tube - you could just keep writing forever around and around 
/// on it! The buffer grows when it is full.
/// </summary>  
public class CircularBuffer<T> where T : IClearable, new()
{
    /// <summary>
    /// Returns a positive number when left should come after right.
    /// </summary>
    public delegate int CompareFunc( T left, T right );
    T[] buffer = null;

    public int size = 0;
    public int offset = 0;

    /// <summary>
    /// returns an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>A CircularBuffer.Enumerator for the CircularBuffer.</returns>
    public IEnumerator<T> GetEnumerator()
    {
        if (buffer != null)
        {
            for (int i = 0; i < size; i++)
                yield return buffer[((i + offset) % buffer.Length)];
        }
    }

    /// <summary>
    /// gets the element at the specified index.
    /// </summary>
    /// <param name="i">The element to get.</param>
    public T this[int i]
    {
        // Index i is logical, counted from offset. There is no bounds check, so indexes at or
        // above size return stale slots.
        get { return buffer[(i + offset) % buffer.Length]; }
        set { buffer[(i + offset) % buffer.Length] = value; }
    }

    // tries to get elements at index.. if this index is outsdie of our arrays range 
    // it returns an empty object (or 0 if it's a number):
    public T TryGet(int i)
    {
        // check our index is inside the arrays range
        if (i < 0 || i >= size)
        {
            // no it's not? return 'empty':
            return default(T);
        }

        // it is? return the item 
        return this[i];
    }

    /// <summary>
    /// Allocates more memory for the buffer.
    /// </summary>
    void AllocateMore()
    {
        int oldSize = (buffer != null) ? buffer.Length : 0;
        // Capacity doubles, starting at 8. Existing elements are unrolled to start at 0, then new
        // slots are filled with fresh T instances.
        int newSize = (buffer != null) ? Mathf.Max( buffer.Length << 1, 8 ) : 8;
        var newBuffer = new T[ newSize ];
        if ( buffer != null && size > 0 )
        {
            for ( int i = 0; i < buffer.Length; ++i )
            {
                newBuffer[i] = buffer[( i + offset ) % buffer.Length];
            }
            offset = 0;
        }

        // create new els by using the overloaded new() which you must write for any class used with this array
        buffer = newBuffer;
        // The new slots hold default T objects, which lets AddToFront and AddToBack reserve a slot
        // without an item.
        for ( var i = oldSize; i < buffer.Length; ++i )
        {
            buffer[i] = new T();
        }
    }

    /// <summary>
    /// Trims the beginning and end of the buffer, removing non-allocated elements.
    /// </summary>
    void Trim()
    {
        if (size > 0)
        {
            // Trim copies to an array exactly size long starting at index 0. An empty buffer
            // becomes null, so ToArray returns null.
            if (size < buffer.Length)
            {
                // trim our buffer down to last index of the data
                T[] Newbuffer = new T[size];
                for (int i = 0; i < size; i++)
                {
                    Newbuffer[i] = buffer[(i + offset) % buffer.Length];
                }
                buffer = Newbuffer;
                offset = 0;
            }
        }
        else
        {
            buffer = null;
        }
    }

    /// <summary>
    /// Clears the buffer.
    /// </summary>
    public void Clear()
    {
        // The capacity and element objects are kept, so later adds reuse the old T instances.
        size = 0;
        offset = 0;
    }

    /// <summary>
    /// Releases the buffer.
    /// </summary>
    public void Release()
    {
        size = 0;
        offset = 0;
        buffer = null;
    }

    /// <summary>
    /// Adds a new spot to the front of the buffer.
    /// </summary>
    public void AddToFront()
    {
        if (buffer == null || size == buffer.Length)
            AllocateMore();
        // The logical front moves back one slot, wrapping to the end of the array.
        offset--;
        if (offset < 0)
            offset = buffer.Length - 1;
        size++;
    }

    /// <summary>
    /// Adds a new spot to the back of the buffer.
    /// </summary>
    public void AddToBack()
    {
        if (buffer == null || size == buffer.Length)
            AllocateMore();
        size++;
    }

    /// <summary>
    /// Inserts an item into the buffer.
    /// </summary>
    /// <param name="index">The index at which to insert the item.</param>
    /// <param name="item">The item to insert.</param>
    public void Insert(int index, T item)
    {
        if (buffer == null || size == buffer.Length)
            AllocateMore();
        if (index > size)
            index = size;
        for (int i = size; i > index; --i)
        {
            // Elements after index are shifted up one, from the back, so none is overwritten
            // before it moves.
            buffer[(i + offset) % buffer.Length] = buffer[(i + offset + buffer.Length - 1) % buffer.Length];
        }
        buffer[(index + offset) % buffer.Length] = item;
        size++;
    }

    /// <summary>
    /// Checks to see if the buffer contains the given item.
    /// </summary>
    /// <param name="item">The item to check.</param>
    /// <returns>True if the buffer contains the item, false if it does not.</returns>
    public bool Contains(T item)
    {
        if (buffer == null) return false;
        for (int i = 0; i < size; ++i)
        {
            // Equals is called on the stored element, which AllocateMore always sets to a new T.
            if (buffer[(i + offset) % buffer.Length].Equals(item))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Removes the first instance of the given item.
    /// </summary>
    /// <param name="item">The item to remove.</param>
    /// <returns>True if the item was removed.</returns>
    public bool Remove(T item)
    {
        if (buffer != null)
        {
            EqualityComparer<T> comp = EqualityComparer<T>.Default;

            for (int i = 0; i < size; ++i)
            {
                if (comp.Equals(buffer[(i + offset) % buffer.Length], item))
                {
                    // Later items are shifted down one, and the slot freed at the old end is
                    // cleared.
                    size--;
                    T removed = buffer[(i + offset) % buffer.Length];
                    removed.Clear();
                    for (int b = i; b < size; b++)
                    {
                        buffer[(b + offset) % buffer.Length] = buffer[(b + 1 + offset) % buffer.Length];
                    }
                    buffer[(size + offset) % buffer.Length] = removed;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Removes an item at the given index.
    /// </summary>
    /// <param name="index">The index of the item to remove.</param>
    public void RemoveAt(int index)
    {
        if (index == 0)
        {
            // pop off the top.
            buffer[offset].Clear();
            // Removing index 0 only advances offset. This path does not check size or null.
            offset = (offset + 1) % buffer.Length;
            size--;
            return;
        }

        if (buffer != null && index < size)
        {
            size--;
            T removed = buffer[(index + offset) % buffer.Length];
            removed.Clear();
            for (int i = index; i < size; ++i)
            {
                buffer[(i + offset) % buffer.Length] = buffer[(i + 1 + offset) % buffer.Length];
            }
            buffer[(size + offset) % buffer.Length] = removed;
        }
    }

    /// <summary>
    /// Removes the last item from the buffer.
    /// </summary>
    public void PopFromBack()
    {
        if (buffer != null && size != 0)
            buffer[((--size) + offset) % buffer.Length].Clear();
    }

    /// <summary>
    /// Removes the first item from the buffer.
    /// </summary>
    public void PopFromFront()
    {
        if (buffer != null && size != 0)
        {
            buffer[offset].Clear();
            offset = (offset + 1) % buffer.Length;
            --size;
        }
    }

    /// <summary>
    /// Returns the last element from the buffer.
    /// </summary>
    /// <returns>The last element from the buffer.</returns>
    public T Last()
    {
        if (buffer != null && size != 0)
        {
            return buffer[(size - 1 + offset) % buffer.Length];
        }
        return default(T);
    }

    /// <summary>
    /// Returns the first element from the buffer.
    /// </summary>
    /// <returns>The first element from the buffer.</returns>
    public T First()
    {
        if (buffer != null && size != 0)
        {
            return buffer[offset];
        }
        return default(T);
    }

    /// <summary>
    /// Returns the circular buffer as a managed array.
    /// </summary>
    /// <returns>The buffer in managed array form.</returns>
    public T[] ToArray()
    {
        Trim();
        return buffer;
    }

    /// <summary>
    /// Sorts the array using the specified sorting method.
    /// </summary>
    /// <param name="comparer">The method by which to sort the array.</param>
    public void Sort( CompareFunc comparer )
    {
        // based on the bubble sort method.

        int left = 0;
        // Bubble sort over logical positions. left moves forward to just before the first swap so
        // already-ordered elements aren't scanned again.
        int right = size - 1;
        bool swapped = true;

        while ( swapped )
        {
            swapped = false;

            for ( int i = left; i < right; ++i )
            {
                if ( comparer( buffer[ ( i + offset ) % buffer.Length ], buffer[ ( i + 1 + offset ) % buffer.Length ] ) > 0 )
                {
                    T tmp = buffer[ ( i + offset ) % buffer.Length ];
                    buffer[( i + offset ) % buffer.Length] = buffer[( i + 1 + offset ) % buffer.Length];
                    buffer[( i + 1 + offset ) % buffer.Length] = tmp;
                    swapped = true;
                }
                else if ( !swapped ) // swapping will start from here afterwards.
                {
                    left = ( i==0 ) ? 0 : i - 1;
                }
            }
        }
    }
}
