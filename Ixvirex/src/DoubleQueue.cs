/*
 * A two-lane queue in which items marked new always leave before retry items. Each lane is
 * first-in, first-out.
 */
using System.Collections.Generic;

public class DoubleQueue<T>
{
    #region Variable

    private Queue<T> NewItems = new Queue<T>();
    private Queue<T> RetryItems = new Queue<T>();

    #endregion Variable

    #region Method

    /// <summary>
    /// Items go to the retry lane by default. Pass isNew to put an item ahead of every queued
    /// retry.
    /// </summary>
    public void Enqueue(T item, bool isNew = false)
    {
        if (isNew)
        {
            NewItems.Enqueue(item);
        }
        else
        {
            RetryItems.Enqueue(item);
        }
    }

    public T Dequeue()
    {
        if (NewItems.Count > 0)
        {
            return NewItems.Dequeue();
        }
        else if (RetryItems.Count > 0)
        {
            return RetryItems.Dequeue();
        }
        else
        {
            // An empty queue returns default(T) instead of throwing, so check Continue first when
            // null or zero is a valid item.
            return default(T);
        }
    }

    public bool Continue
    {
        get { return (NewItems.Count > 0) || (RetryItems.Count > 0); }
    }

    #endregion Method
}
