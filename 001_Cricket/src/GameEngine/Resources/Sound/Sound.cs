/*
 * Wraps one IrrKlang sound with its playback state, looping flag, volume and a timed fade. Open
 * loads the file paused at the start. Play starts the sound, or restarts it from the beginning.
 * Update is called each frame with the elapsed milliseconds: it steps any fade and marks the sound
 * Stopped once the library reports it finished. Status is kept here rather than read from the
 * library, so it changes only through these methods.
 */
using IrrKlang;
using Cricket.Main;
using Cricket.Main.GameObject;

namespace GameEngine.Resources.Sound {
    public class Sound {

        public enum SoundStatus { Playing, Paused, Stopped };
        public SoundStatus Status { get; set; }
        public bool Loop { get; set; }
        public string Filename { get; set; }
        public string ID { get; set; }
        public enum FadeEffect { None, FadeIn, FadeOut };
        public FadeEffect Fade { get; set; }
        public float FadeSpeed { get; set; }
        /// <summary>
        /// Set on each Play; the manager compares it with the current time to expire old instances
        /// or pick one to stop.
        /// </summary>
        public System.DateTime LastPlayed { get; set; }

        public ISound Obj { get; set; }
        public ISoundEngine Engine { get; set; }

        #region Controller Methods
        public void Stop() {
            Obj.Stop();
            Status = SoundStatus.Stopped;
        }
        /// <summary>
        /// Play length as reported by IrrKlang, in milliseconds; the manager uses it to time queued
        /// commentary.
        /// </summary>
        public long Duration
        {
            get { return Obj.PlayLength;  }
        }
        public void Open(ISoundEngine engine) {
            if (Obj == null) {
                // A path beginning with a dot is made absolute by dropping its first two
                // characters and joining the rest to the executable's folder, so ".\sounds\a.ogg"
                // becomes that folder plus "\sounds\a.ogg".
                if (Filename.StartsWith("."))
                {
                    string dir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    Filename = dir + @"\" + Filename.Substring(2);
                }
                // Play2D starts playback at once, so the two lines after this block pause and
                // rewind it; they also run when the object already exists, resetting it to the
                // start.
                Obj = engine.Play2D(Filename);
                Engine = engine;
            }
            Obj.Paused = true;
            Obj.PlayPosition = 0;
        }
        public void Play() {

            // A finished sound object is disposed and rebuilt through Open with the engine stored
            // by the first Open, so Open must have run before Play.
            if (Obj.Finished) {
                  Obj.Dispose();
                  Obj = null;
                  Open(Engine);

            }

            Obj.Paused = false;
            Obj.PlayPosition = 0;
            Obj.Looped = Loop;
            Status = SoundStatus.Playing;
            // Reassigning the stored volume pushes it onto the sound object, which may have just
            // been rebuilt above.
            Volume = Volume;
            LastPlayed = System.DateTime.Now;
        }
        public void Pause() {
            Obj.Paused = true;
            Status = SoundStatus.Paused;
        }
        public void Resume() {
            Obj.Paused = false;
            Status = SoundStatus.Playing;
        }
        #endregion
        #region Volume
        private float _volume;
        public float Volume {
            get { return _volume; }

            set {
                Obj.Volume = value;
                _volume = value;
            }
        }
        #endregion
        public void FadeIn(float spd)
        {
            Volume = 0;
            Fade = FadeEffect.FadeIn;
            // The fade rate is the target volume times spd per millisecond, so the fade lasts
            // 1/spd ms whatever the target. With a target of 0.8 and spd 0.001, FadeSpeed is
            // 0.0008 and Update reaches 0.8 after 1000 ms. Looped sounds fade toward the music
            // volume, others toward the sound volume.
            FadeSpeed = (Loop ? OptionsManager.Instance.MusicVolume : OptionsManager.Instance.SoundVolume) * spd;
        }
        public void FadeOut(float spd) {
            Fade = FadeEffect.FadeOut;
            // Scaling by the current volume makes fading out also take 1/spd milliseconds.
            FadeSpeed = Volume * spd;
        }
        public void Update(float ms) {
            if (Status == SoundStatus.Playing) {
                if (Fade == FadeEffect.FadeIn) {
                    Volume += FadeSpeed * ms;
                    // Overshoot is clamped to the target volume and the fade ends.
                    if (Volume > (Loop ? OptionsManager.Instance.MusicVolume : OptionsManager.Instance.SoundVolume)) {
                        Volume = Loop ? OptionsManager.Instance.MusicVolume : OptionsManager.Instance.SoundVolume;
                        Fade = FadeEffect.None;
                    }
                }
                else if (Fade == FadeEffect.FadeOut) {
                    Volume -= FadeSpeed * ms;
                    if (Volume < 0) {
                        Volume = 0;
                        Fade = FadeEffect.None; 
                        // Looped sounds keep playing at zero volume; the early return skips the
                        // finished check below.
                        if (!Loop) {
                            Stop();
                        }
                       return;
                    }
                }
            }
            // Keeps Status in step with the library even when no fade is running.
            if (Obj.Finished) {
                Status = SoundStatus.Stopped;
            }
        }
    }
}
