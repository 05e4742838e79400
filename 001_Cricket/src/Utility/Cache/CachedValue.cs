namespace Utility.Cache
{
    /// <summary>
    /// One cache entry: the key it is stored under and the object itself, which callers cast
    /// back to its type (Texture, Font, Spritesheet, IsoModel).
    /// </summary>
    public class CachedValue
    {
        private string key;
        private object value;

        public CachedValue(string key, object value)
        {
            this.key = key;
            this.value = value;
        }

        public string Key
        {
            get { return key; }
        }

        public object Value
        {
            get { return value; }
        }
    }
}
