/*
 * Keeps one shared cache of IsoModel objects keyed by string, reached through a static instance
 * that is created on first use. Models are built from the key, optionally with a material, and
 * stored as CachedValue entries under that same key. GetIsoModel loads a missing key on demand,
 * then casts the cached value back to IsoModel.
 */
using System;

using Utility.Cache;

namespace Cricket.Main.GameObject
{
    public class IsoModelManager
    {
        private static IsoModelManager manager;

        private Cache cache;

        private IsoModelManager ()
        {
            cache = new Cache ();
        }

        public static IsoModelManager Instance
        {
            get
            {
                if (manager == null)
                {
                    manager = new IsoModelManager ();
                }
                return manager;
            }
        }

        public void Clear ()
        {
            cache.Clear ();
        }

        public void AddIsoModel (String key)
        {
            IsoModel model = new IsoModel (key);
            cache.AddItem (new CachedValue (key, model));
        }

        public void AddIsoModel (String key, String material)
        {
            IsoModel model = new IsoModel (key, material);
            cache.AddItem (new CachedValue (key, model));
        }

        public void ReloadIsoModel (String key)
        {
            IsoModel model = new IsoModel (key);
            cache.SetItem (key, new CachedValue (key, model));
        }

        public bool FindIsoModel (String key)
        {
            return cache.FindItem (key);
        }

        /// <summary>
        /// A key not yet cached is built with the key-only constructor, so a model first requested
        /// here carries no material.
        /// </summary>
        public IsoModel GetIsoModel (String key)
        {
            if (!cache.FindItem (key)) AddIsoModel (key);
            return (IsoModel)cache.GetItem (key).Value;
        }

        public void RemoveIsoModel (String key)
        {
            cache.RemoveItem (key);
        }
    }
}
