using System.Collections.Generic;

/// <summary>
/// Items with whole-number weights; GetRandomItem draws one with a chance of its weight over the
/// total, and the item stays in for the next draw.
/// </summary>
public class WeightedItems<T>
{
    readonly List<T> _items = new List<T>();
    readonly List<int> _weights = new List<int>();
    int _totalWeight;

    public int Count
    {
        get { return _items.Count; }
    }

    public void Add(T item, int weight)
    {
        _items.Add(item);
        _weights.Add(weight);
        _totalWeight += weight;
    }

    public T GetRandomItem()
    {
        int roll = UnityEngine.Random.Range(0, _totalWeight);
        for (int i = 0; i < _items.Count; i++)
        {
            roll -= _weights[i];
            if (roll < 0) return _items[i];
        }
        return default(T);
    }
}
