/*
 * Keeps one shared cache of Texture objects keyed by string, created lazily through Instance. On
 * first request GetTexture loads a texture, using its key as the path. The string-keyed AddTexture
 * overloads skip a key that already holds a valid id, but replace an entry whose load failed, so a
 * later request retries it. RemoveTexture and Clear delete GL texture names before dropping cache
 * entries, so a GL context must be current when they run.
 */
using System.Collections.Generic;
using Utility.Cache;
using Tao.OpenGl;
using Cricket;

namespace Resources.Textures
{
    class TextureManager
    {
        private static TextureManager manager = null;
        private Cache cache;

        private TextureManager()
        {
            cache = new Cache();
        }

        public static TextureManager Instance
        {
            get
            {
                if (manager == null)
                    manager = new TextureManager();
                return manager;
            }
        }

        public void Clear()
        {
			// The GL names are deleted while the entries are still listed. A texture whose load
			// failed has no IDPtr and is skipped. cache.Clear then drops every entry.
			foreach(string key in cache.List.Keys)
			{
				Texture tex = (Texture)cache.List[key].Value;
				if(tex != null && tex.IDPtr != null)
				{
					Gl.glDeleteTextures(1, tex.IDPtr);
				}
			}
            cache.Clear();
        }

        public void AddTexture(string key, TextureDescription description)
        {
            if (cache.GetItem(key) != null)
            {
                if (!((Texture)cache.GetItem(key).Value).IsIDValid)
                    cache.RemoveItem(key);
                else
                    return;
            }
            cache.AddItem(new CachedValue(key, new Texture(key, description)));
        }

        public void AddTexture(string key, string filename, TextureDescription description)
        {
            if (cache.GetItem(key) != null)
            {
                if (!((Texture)cache.GetItem(key).Value).IsIDValid)
                    cache.RemoveItem(key);
                else
                    return;
            }
            cache.AddItem(new CachedValue(key, new Texture(filename, description)));
        }

        /// <summary>
        /// Unlike the other overloads, this one adds without checking for an existing key.
        /// </summary>
        public void AddTexture(string key, byte[] data, TextureDescription description)
        {
            cache.AddItem(new CachedValue(key, new Texture(data, description)));
        }

        public bool FindTexture(string key)
        {
            return cache.FindItem(key);
        }

        public Texture GetTexture(string key)
        {
            if (!cache.FindItem(key))
                AddTexture(key, new TextureDescription());

            return (Texture)cache.GetItem(key).Value;
        }

        public void RemoveTexture(string key)
        {
            // Deletes the GL texture name before removing the cache entry.
            if (cache.GetItem(key) != null)
            {
                Texture tex = (Texture)cache.GetItem(key).Value;
                if (tex != null && tex.IDPtr != null)
                    Gl.glDeleteTextures(1, tex.IDPtr);
            }
            cache.RemoveItem(key);
        }
    }
}
