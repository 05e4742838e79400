/*
 * Keeps loaded Font objects in a cache under string keys, behind a single lazily created instance,
 * so the program shares one texture per font.
 */
using Tao.OpenGl;
using Utility.Cache;


namespace Resources.Fonts
{
    public class FontManager
    {
        private FontManager()
        {
            cache = new Cache();
        }


        public static FontManager Instance
        {
            get
            {
                if (manager == null)
                {
                    manager = new FontManager();
                }
                return manager;
            }
        }


        public void Clear()
        {
            cache.Clear();
        }


        /// <summary>
        /// The key is handed to Font as the glyph image path and filename as the metrics file path,
        /// so the key must name the image file.
        /// </summary>
        public void AddFont(string key, string filename)
        {
            cache.AddItem(new CachedValue(key, new Font(key, filename)));
        }


        public bool FindFont(string key)
        {
            return cache.FindItem(key);
        }
        
        
        public Font GetFont(string key)
        {
            return (Font)cache.GetItem(key).Value;
        }


        public void RemoveFont(string key)
        {
            cache.RemoveItem(key);
        }


        private static FontManager manager;
        private Cache cache;
    }
}
