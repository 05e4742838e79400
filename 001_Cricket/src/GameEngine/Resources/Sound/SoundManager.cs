/*
 * Keeps one shared cache of Sound instances keyed by file path, allowing up to four instances per
 * file so the same effect can overlap. PlaySound reuses a stopped or looped instance or creates a
 * new one, then trims the cache. Update is called each frame: it advances fades, restarts looped
 * music that has stopped, and plays queued commentary files one after another. Each file starts
 * after the previous one stops or its duration passes. The constructor preloads the commentary
 * folder, and Instance creates the manager on first access.
 */
using System;
using System.Collections.Generic;
using IrrKlang;
using System.IO;
using Cricket.Main.GameObject;
using Cricket.Main;

namespace GameEngine.Resources.Sound {
    public class SoundManager {
        /// <summary>
        /// When true, PlaySound returns null for any request.
        /// </summary>
        public static bool Disable = false;
        private static SoundManager manager       = null;
        private static int MAX_SIMULTANEOUS       = 4;
        private static int MAX_CACHE_SIZE         = 32;
        /// <summary>
        /// In milliseconds, six minutes: instances not played for this long are dropped by
        /// RefreshCache.
        /// </summary>
        private static int MAX_TIME_IN_CACHE      = 360000;

        /// <summary>
        /// Maps a file path to the Sound instances made for it; the key is the path exactly as
        /// passed, so two spellings of one file get separate entries.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Sound>> cache;
        private Sound queued;
        private System.Collections.Generic.Queue<string> queue = new System.Collections.Generic.Queue<string>();
        private System.DateTime queueStart = System.DateTime.Now;
        /// <summary>
        /// Starts at -1 so the first elapsed-time check in Update passes at once.
        /// </summary>
        private long queueDuration = -1;
        public ISoundEngine engine = new ISoundEngine();
        private SoundManager() {
            this.cache = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Sound>>();
            this.queue = new System.Collections.Generic.Queue<string>();
            // The path is relative to the working directory, not to the executable's folder.
            string[] list = System.IO.Directory.GetFiles(@".\sounds\commentary", "*.ogg");
            int i = 0;
            foreach (string file in list)
            {
                Game.UpdateBar(i, list.Length, "Loading [sounds]");
                // Mono lists the files as ".\sounds\commentary/name.ogg", so the name starts after
                // the last separator of either kind.
                string name = @".\sounds\commentary\" + file.Substring(file.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
                // The ID is the file name after the last backslash, with dots and spaces turned
                // into underscores, so "four runs.ogg" gives "four_runs_ogg".
                string id = name.Substring(name.LastIndexOf(@"\")+1).Replace('.', '_').Replace(' ', '_');
                Sound s = new Sound { Filename = name, ID = id, Loop = false };
                // The instance is left Paused, which PlaySound does not treat as free, so a first
                // request for the file creates a second instance. This one never gets LastPlayed
                // set, so the first RefreshCache removes it.
                s.Open(engine);
                s.Volume = 0;
                s.Pause();
                cache.Add(name, new System.Collections.Generic.List<Sound>());
                cache[name].Add(s);
                i++;
            }
        }
        public static SoundManager Instance {
            get {
                // Built on first access, which also loads the commentary files and updates the
                // loading bar.
                if (manager == null) {
                    manager = new SoundManager();
                }
                return manager;
            }
        }
        public bool AnyQueued {
            get  { 
                return queue.Count > 0;  
            }
        }
        /// <summary>
        /// Stops every cached instance but leaves them in the cache.
        /// </summary>
        public void Close() {
            foreach (string sName in cache.Keys) {
                for (int i = 0; i < cache[sName].Count; i++) {
                    cache[sName][i].Stop();
                }
            }
        }

        private void RemoveDuplicates() {
        }
        /// <summary>
        /// Runs after each PlaySound that returns a sound. Instances idle for MAX_TIME_IN_CACHE are
        /// stopped and removed. Their indices are collected first and removed from the highest
        /// down, so the earlier indices stay valid. Instances never played keep the default
        /// LastPlayed and expire on the first refresh.
        /// </summary>
        private void RefreshCache() {
            RemoveDuplicates();
            System.Collections.Generic.List<string> empty = new System.Collections.Generic.List<string>();
            foreach (string sName in cache.Keys) {
                System.Collections.Generic.List<int> deleteList = new System.Collections.Generic.List<int>();
                for (int i = 0; i < cache[sName].Count; i++) {
                    if ((System.DateTime.Now - cache[sName][i].LastPlayed).TotalMilliseconds >= MAX_TIME_IN_CACHE) {
                        deleteList.Add(i);
                    }
                }
                for (int i = deleteList.Count - 1; i >= 0; i--) {
                    cache[sName][deleteList[i]].Stop();
                    cache[sName].RemoveAt(deleteList[i]);
                }

                if (cache[sName].Count == 0)
                    empty.Add(sName);
            }

            // With more than MAX_CACHE_SIZE file keys, the instance with the oldest LastPlayed
            // across all files is stopped; it stays cached and becomes free for reuse.
            if (cache.Keys.Count > MAX_CACHE_SIZE) {
                string toDel = null;
                int toDelID = -1;
                System.DateTime lastPlayed = System.DateTime.Now;
                foreach (string sName in cache.Keys) {
                    for (int i = 0; i < cache[sName].Count; i++) {
                        if (cache[sName][i].LastPlayed < lastPlayed) {
                            lastPlayed = cache[sName][i].LastPlayed;
                            toDelID = i;
                            toDel = sName;
                        }
                    }
                }
                if (toDel != null) {
                    cache[toDel][toDelID].Stop();
                }
            }
        }


        public Sound PlaySound(string filename, float volume, bool loop = false) {
            if (!File.Exists(filename)) {
                return null;
            }
            if (Disable) {
                return null;
            }
            // Silent one-shot sounds are skipped, but looped music still starts at zero volume so
            // it can be faded in.
            if (volume <= 0 && !loop) {
                return null;
            }
            // Uses the same ID scheme as the constructor.
            string id = filename.Substring(filename.LastIndexOf("\\")+1).Replace('.', '_').Replace(' ', '_');

            Sound sound = null;
            bool open = false;
            if (cache.ContainsKey(filename)) {
                 int index = -1;
                 for (int i = 0; i < cache[filename].Count; i++) {
                     // A looped instance is taken even while it is playing, so asking again for
                     // looped music restarts that instance rather than layering a copy.
                     if (cache[filename][i].Status == Sound.SoundStatus.Stopped || cache[filename][i].Loop) {
                         index = i;
                         break;
                     }
                 }
                 if (index != -1) {
                     sound = cache[filename][index];
                     sound.Volume = volume;
                 }
                 else {
                      // A new instance is made only for a one-shot request while fewer than
                      // MAX_SIMULTANEOUS exist. Otherwise sound stays null and the call returns
                      // null, including a looped request for a file whose instances are all busy
                      // one-shots.
                      if (cache[filename].Count < MAX_SIMULTANEOUS && !loop) {
                          sound = new Sound { Filename = filename, ID = id + "_" + cache[filename].Count, Loop = loop };
                          sound.Open(engine);
                          sound.Volume = volume;
                          sound.Play();
                          cache[filename].Add(sound);
                          open = true;
                      }
                      //else, no cached sounds to put on other sounds, using this sound would be too
                      //expensive, so don't.
                      else {
                          System.Console.WriteLine();
                      }
                 }
            }
            else {
                sound = new Sound { Filename = filename, ID = id, Loop = loop };
                sound.Open(engine);
                sound.Volume = volume;
                sound.Play();
                cache.Add(filename, new System.Collections.Generic.List<Sound>());
                cache[filename].Add(sound);
                open = true;
            }
            if (sound != null) {
                // For a fresh instance the sound object already exists, so Open only pauses and
                // rewinds it and Play starts it again from zero; a reused instance gets the new
                // volume and a restart.
                if (open) {
                    sound.Open(engine);
                    sound.Play();
                }
                else {
                    sound.Volume = volume;
                    sound.Play();
                }
                this.RefreshCache();
            }
            return sound;
        }
        /// <summary>
        /// Returns the first playing instance of the file, else the first cached one; a file with
        /// no cache entry, or an empty list, gives null.
        /// </summary>
        public Sound FindSound(string filename) {
            if (cache.ContainsKey(filename)) {
                for (int i = 0; i < cache[filename].Count; i++) {
                    if (cache[filename][i].Status == Sound.SoundStatus.Playing) {
                        return cache[filename][i];
                    }
                }
                if (cache[filename].Count > 0) { return cache[filename][0]; }
                return null;
            }
            return null;
        }

        public void ClearQueue() {
            this.queue.Clear();
        }
        public void Update(float ratio) {
            foreach (string sName in cache.Keys) {
                for (int i = 0; i < cache[sName].Count; i++) {
                    // Paused instances are updated too, though fades advance only while Playing.
                    if (cache[sName][i].Status != Sound.SoundStatus.Stopped) {
                        cache[sName][i].Update(ratio);
                    }
                    else {
                        // Stopped instances are muted, and looped ones are restarted through
                        // PlaySound, which picks this same instance because it loops.
                        cache[sName][i].Volume = 0;
                        if (cache[sName][i].Loop) {
                            this.PlaySound(sName, OptionsManager.Instance.MusicVolume, true);
                        }
                    }
                }
            }
            // Commentary advances only while its volume is above 0.01; below that the queue waits
            // untouched.
            if (queue != null && queue.Count > 0 && OptionsManager.Instance.CommentaryVolume > 0.01) {
                // The next file plays when nothing is current, the current one has stopped, or its
                // Duration in milliseconds has passed since it began.
                if (queued == null || queued.Status == Sound.SoundStatus.Stopped || System.DateTime.Now.Subtract(queueStart).TotalMilliseconds >= queueDuration) {
                    if (queue.Count > 0) {
                        string queuedSound = queue.Dequeue();
                        // If PlaySound returns null, queued becomes null and the next Update moves
                        // on to the following file.
                        queued = PlaySound(queuedSound, OptionsManager.Instance.CommentaryVolume, false);
                        if (queued != null) {
                            queueDuration = queued.Duration;
                            queueStart = System.DateTime.Now;
                        }
                    }
                }
            }
            this.RemoveDuplicates();
        }
        /// <summary>
        /// Moves every path from the given queue into the manager's in order, leaving the caller's
        /// queue empty.
        /// </summary>
        public void Queue(System.Collections.Generic.Queue<string> filename) {
            while (filename.Count > 0) {
                queue.Enqueue(filename.Dequeue());
            }
        }
        #region Properties
        /// <summary>
        /// Write-only: sets the volume of every looped instance, since looped sounds are the music.
        /// </summary>
        public float MusicVolume {
            set {
                foreach (string file in cache.Keys) {
                    foreach (Sound song in cache[file]) {
                        if (song.Loop) {
                            song.Volume = value;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
