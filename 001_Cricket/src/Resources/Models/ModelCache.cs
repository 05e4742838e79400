using System.Collections.Generic;

namespace Resources.Models
{
    /// <summary>
    /// Cache of loaded animated models
    /// </summary>
    public class ModelCache
    {
        /// <summary>
        /// Dictionary of models
        /// </summary>
        public static Dictionary<string, AnimatedModel> cache = new Dictionary<string, AnimatedModel>();

        /// <summary>
        /// Closes all loaded models
        /// </summary>
        public static void Clear()
        {
            // Models are closed and removed from the dictionary, so their keys load afresh
            // afterwards.
            foreach (string key in cache.Keys)
            {
                cache[key].Close();
            }
            cache.Clear();
        }

        /// <summary>
        /// Adds a model with the specified key
        /// </summary>
        /// <param name="key">Key to store the model with</param>
        /// <param name="model">Model to store</param>
        public static void AddModel(string key, AnimatedModel model)
        {
            // An existing entry is replaced without closing the model it held.
            if (!cache.ContainsKey(key))
            {
                cache.Add(key, model);
            }
            else
            {
                cache[key] = model;
            }
        }

        /// <summary>
        /// Loads a new model
        /// </summary>
        /// <param name="filename">Filepath of model</param>
        /// <param name="key">Key to reference model with</param>
        /// <param name="scale">Scale to render model with</param>
        /// <param name="swap">Whether to swap the y and z axis</param>
        /// <returns>The loaded model</returns>
        public static AnimatedModel LoadModel(string filename, string key, float[] scale, bool swap)
        {
            // If the key is already present, the cached model is returned and filename, scale and
            // swap are ignored, so the first load under a key decides its data.
            if (!cache.ContainsKey(key))
            {
                cache.Add(key, new AnimatedModel(filename, scale, swap));
                return cache[key];
            }
            else
            {
                return cache[key];
            }
        }

        /// <summary>
        /// Fetches a model from cache
        /// </summary>
        /// <param name="key">Key of model</param>
        /// <returns>The model</returns>
        public static AnimatedModel FetchModel(string key)
        {
            // Returns null whenever 3D display is off, even if the key is cached, so callers must
            // handle null in both cases.
            if (!Cricket.Main.GameObject.OptionsManager.Instance.Use3D)
            {
                return null;
            }

            if (cache.ContainsKey(key))
            {
                return cache[key];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Removes a model
        /// </summary>
        /// <param name="key">Key of model</param>
        public static void UnloadModel(string key)
        {
            // The entry is removed without calling Close on the model; a missing key does nothing.
            if (cache.ContainsKey(key))
            {
                cache.Remove(key);
            }
        }
    }
}
