using UnityEngine;
using System.Collections.Generic;
using System.Linq;

internal static class ListExtensions
{
    public static void Swap<T>(this List<T> list, int index1, int index2)
    {
        T tmp = list[index1];
        list[index1] = list[index2];
        list[index2] = tmp;
    }
}

/// <summary>
/// Draws values in random order without repeats until every entry has been drawn once, then starts
/// a new round over all of them.
/// </summary>
public class CYREVIO_ShuffleBag<T>
{
    private List<T> values = new List<T>();
    /// <summary>
    /// Indices below cursor are still undrawn and indices from cursor on are drawn; 0 means the
    /// next Get starts a new round.
    /// </summary>
    private int cursor = 0; // Uninitialized, will be assigned at first call

    /// <summary>
    /// Add a new value entry in the bag
    /// </summary>
    /// <param name="value_">Value to shuffle</param>
    public void Add(T value_)
    {
        // Mid-round, the new entry sits past the cursor, so it is only drawn from the next round
        // on.
        values.Add(value_);
    }

    /// <summary>
    /// Add the same value multiple times in the bag
    /// </summary>
    /// <param name="value_">Value to shuffle</param>
    /// <param name="quantity_">Number of times to add the value in the bag</param>
    public void AddMany(T value_, int quantity_)
    {
        for (int i = 0; i < quantity_; i++)
        {
            Add(value_);
        }
    }

    /// <summary>
    /// Extract one value and mark it as extracted
    /// </summary>
    /// <returns>Value</returns>
    public T Get()
    {
        // Get throws on an empty bag.
        if (values.Count == 0)
            throw new UnityException("Shuffle bag is empty");

        // Pick a value not used
        int randomIndex = RandomUnused();

        // Get the value at this position
        T value = values.ElementAt(randomIndex);

        // Put it at the end of unused values
        MarkAsUsed(randomIndex);

        return value;
    }

    /// <summary>
    /// Extract multiple values and mark them as extracted
    /// </summary>
    /// <param name="quantity_">Number of values to extract</param>
    /// <param name="_unique">Does each result must be unique</param>
    /// <returns>Values</returns>
    public List<T> GetMany(int quantity_, bool _unique)
    {
        // With _unique, equal values added by AddMany count once, and quantity_ must not exceed
        // the number of distinct values or the loop never ends.
        List<T> toReturn = new List<T>(quantity_);

        for (int i = 0; i < quantity_; ++i)
        {
            T value = Get();

            if (_unique)
            {
                while (toReturn.Contains(value))
                {
                    value = Get();
                }
            }

            toReturn.Add(value);
        }

        return toReturn;
    }

    private int RandomUnused()
    {
        // With 3 values the draws pick from [0,3), then [0,2), then [0,1), then the range resets
        // to 3.
        if (cursor <= 0) // Equal the first time
            cursor = values.Count;

        // The integer overload excludes the upper bound, so cursor itself is never picked.
        return Random.Range(0, cursor);
    }

    private void MarkAsUsed(int indexOfUsed)
    {
        // Swaps the drawn object with the last unused object
        cursor--;
        // Moves the drawn entry to the cursor slot, just outside the undrawn range.
        values.Swap(indexOfUsed, cursor);
    }
}
