// Stand-in for the URandom asset's ShuffleBagCollection (the asset is not part of this project).
using System;
using System.Collections.Generic;

namespace URandom
{
    /// <summary>
    /// A shuffle bag: an item added with a count goes in that many times, and Next draws the items
    /// at random without putting them back until the bag is empty, when every item goes back in.
    /// So over one round each item comes out exactly as often as its count. Adding starts a new round.
    /// </summary>
    public class ShuffleBagCollection<T>
    {
        readonly Random _rand;
        readonly List<T> _items;
        // Items at indexes 0.._left-1 are still in the bag for this round.
        int _left;

        public ShuffleBagCollection(Random rand)
            : this(0, rand)
        {
        }

        public ShuffleBagCollection(int initCapacity, Random rand)
        {
            _rand = rand;
            _items = new List<T>(Math.Max(0, initCapacity));
        }

        /// <summary>Number of items in the bag, counting each copy.</summary>
        public int Size
        {
            get { return _items.Count; }
        }

        public void Add(T item)
        {
            Add(item, 1);
        }

        /// <summary>Puts count copies of item in the bag; a count of 0 or less adds nothing.</summary>
        public void Add(T item, int count)
        {
            for (int i = 0; i < count; i++)
            {
                _items.Add(item);
            }
            _left = _items.Count;
        }

        /// <summary>Draws the next item; an empty bag gives default(T).</summary>
        public T Next()
        {
            if (_items.Count == 0)
            {
                return default(T);
            }
            if (_left == 0)
            {
                _left = _items.Count;
            }
            int pick = _rand.Next(_left);
            T item = _items[pick];
            // The drawn item moves to the end of the remaining part, out of this round.
            _items[pick] = _items[_left - 1];
            _items[_left - 1] = item;
            _left--;
            return item;
        }
    }
}
