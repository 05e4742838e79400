using System.Collections.Generic;

namespace Utility.Cache
{
    /// <summary>
    /// Keyed store of CachedValue entries shared by the texture, font, sprite sheet and model
    /// managers. GetItem returns null for a missing key; AddItem and SetItem replace an entry
    /// already stored under the same key.
    /// </summary>
    public class Cache
    {
        private Dictionary<string, CachedValue> list;

        public Cache()
        {
            list = new Dictionary<string, CachedValue>();
        }

        public Dictionary<string, CachedValue> List
        {
            get { return list; }
        }

        public void AddItem(CachedValue item)
        {
            list[item.Key] = item;
        }

        public bool FindItem(string key)
        {
            return list.ContainsKey(key);
        }

        public CachedValue GetItem(string key)
        {
            CachedValue item;
            if (list.TryGetValue(key, out item))
                return item;
            return null;
        }

        public void SetItem(string key, CachedValue item)
        {
            list[key] = item;
        }

        public void RemoveItem(string key)
        {
            list.Remove(key);
        }

        public void Clear()
        {
            list.Clear();
        }
    }
}
