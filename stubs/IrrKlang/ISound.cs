// Stand-in for the irrKlang sound library's ISound (irrKlang .NET, namespace IrrKlang), which no
// package registry serves. No audio is produced: the object keeps the play position in
// milliseconds, advancing with wall-clock time while it is neither paused nor stopped, so
// Finished, PlayPosition and PlayLength behave as for a sound that is really playing. Only the
// members the game calls exist.
using System.Diagnostics;

namespace IrrKlang
{
    public class ISound
    {
        private uint playLength;
        // Position at the moment the clock was last reset.
        private long startPosition;
        private Stopwatch clock = new Stopwatch();
        private bool paused;
        private bool looped;
        private bool finished;
        private float volume = 1.0f;

        internal ISound(uint length)
        {
            playLength = length;
            clock.Start();
        }

        /// <summary>
        /// Current position in milliseconds; a looped sound wraps at PlayLength, any other stops
        /// there.
        /// </summary>
        public uint PlayPosition
        {
            get
            {
                long position = startPosition + clock.ElapsedMilliseconds;
                if (looped && playLength > 0)
                    position %= playLength;
                else if (position > playLength)
                    position = playLength;
                return (uint)position;
            }
            set
            {
                startPosition = value;
                Restart();
            }
        }

        /// <summary>
        /// Length of the file in milliseconds.
        /// </summary>
        public uint PlayLength
        {
            get { return playLength; }
        }

        public bool Paused
        {
            get { return paused; }
            set
            {
                if (value == paused)
                    return;
                startPosition = PlayPosition;
                paused = value;
                Restart();
            }
        }

        public bool Looped
        {
            get { return looped; }
            set
            {
                startPosition = PlayPosition;
                looped = value;
                Restart();
            }
        }

        public float Volume
        {
            get { return volume; }
            set { volume = value; }
        }

        /// <summary>
        /// True once a sound that is not looped has reached its end, or after Stop. As in irrKlang
        /// a finished sound stays finished and has to be played again from the engine.
        /// </summary>
        public bool Finished
        {
            get
            {
                if (!finished && !looped && startPosition + clock.ElapsedMilliseconds >= playLength)
                    finished = true;
                return finished;
            }
        }

        public void Stop()
        {
            startPosition = PlayPosition;
            clock.Reset();
            finished = true;
        }

        public void Dispose()
        {
            Stop();
        }

        // Starts counting again from startPosition, unless paused or finished.
        private void Restart()
        {
            clock.Reset();
            if (!paused && !finished)
                clock.Start();
        }
    }
}
