/*
 * Keeps one shared cache of Spritesheet objects, created lazily through Instance. GetSpriteSheet
 * loads a sheet on first request through AddSpriteSheet, so later calls with the same key return
 * the cached object. ReloadSpritesheet builds a fresh sheet and puts it in place of the cached
 * entry, after asking TextureManager to remove the old sheet's texture.
 */
using Resources.Textures;
using Cricket;
using Utility.Cache;

namespace Resources.Sprites
{
    class SpritesheetManager
    {
        private static SpritesheetManager manager;
        private Cache cache;

        private SpritesheetManager()
        {
            cache = new Cache();
        }

        public static SpritesheetManager Instance
        {
            get {
                if (manager == null)
                    manager = new SpritesheetManager();
                return manager;
            }
        }

        public void Clear()
        {
            cache.Clear();
        }

        public Spritesheet AddSpriteSheet(string key)
        {
            Spritesheet sheet = new Spritesheet(key);
            // The entry is keyed by the sheet's Name, not by the key passed in, and GetSpriteSheet
            // then looks it up by key.
            cache.AddItem(new CachedValue(sheet.Name, sheet));
            return sheet;
        }

        public void ReloadSpritesheet(string key)
        {
            Spritesheet sheet = new Spritesheet(key);

            CachedValue val = cache.GetItem(sheet.Name);
            if (val != null && sheet != null)
                TextureManager.Instance.RemoveTexture(((Spritesheet)val.Value).Texture);
            cache.SetItem(sheet.Name, new CachedValue(sheet.Name, sheet));
        }

        public void AddSpriteSheet(string key, byte[] data)
        {
            // Unlike the string-only overload, this one stores the sheet under the caller's key
            // and returns nothing.
            cache.AddItem(new CachedValue(key, new Spritesheet(data)));
        }

        public bool FindSpriteSheet(string key)
        {
            return cache.FindItem(key);
        }

        public Spritesheet GetSpriteSheet(string key)
        {
            if (!cache.FindItem(key))
                AddSpriteSheet(key);
            return (Spritesheet)cache.GetItem(key).Value;
        }

        public void RemoveSpriteSheet(string key)
        {
            cache.RemoveItem(key);
        }
    }
}
