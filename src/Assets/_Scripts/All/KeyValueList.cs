using System.Collections.Generic;

namespace Assets._Scripts.All
{
    /// <summary>
    /// Pairs kept in insertion order, with Keys and Values as parallel lists: the value of Keys[i]
    /// is Values[i], so both can be walked by index.
    /// </summary>
    public class KeyValueList<TKey, TValue>
    {
        public readonly List<TKey> Keys = new List<TKey>();
        public readonly List<TValue> Values = new List<TValue>();

        public int Count
        {
            get { return Keys.Count; }
        }

        public void Add(TKey key, TValue value)
        {
            Keys.Add(key);
            Values.Add(value);
        }

        /// <summary>
        /// Replaces the value of a key that is there and adds a key that is not.
        /// </summary>
        public TValue this[TKey key]
        {
            set
            {
                var index = Keys.IndexOf(key);
                if (index < 0)
                {
                    Add(key, value);
                    return;
                }
                Values[index] = value;
            }
        }
    }
}
