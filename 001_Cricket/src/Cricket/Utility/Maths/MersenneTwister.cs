using System;

namespace Cricket.Utility.Maths
{
    /// <summary>
    /// MT19937 pseudo-random generator (Matsumoto and Nishimura), with the System.Random style
    /// calls the game uses: Next() in [0, int.MaxValue), Next(max) in [0, max), Next(min, max) in
    /// [min, max) and NextDouble() in [0, 1).
    /// </summary>
    public class MersenneTwister
    {
        private const int N = 624;
        private const int M = 397;
        private const uint MATRIX_A = 0x9908b0dfU;
        private const uint UPPER_MASK = 0x80000000U;
        private const uint LOWER_MASK = 0x7fffffffU;

        private uint[] mt = new uint[N];
        private int mti;

        /// <summary>
        /// Seeds from the tick count, so two generators made at different times differ.
        /// </summary>
        public MersenneTwister()
            : this(Environment.TickCount)
        {
        }

        public MersenneTwister(int seed)
        {
            mt[0] = unchecked((uint)seed);
            for (mti = 1; mti < N; mti++)
            {
                mt[mti] = unchecked(1812433253U * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + (uint)mti);
            }
        }

        /// <summary>
        /// Next tempered 32-bit output; regenerates all 624 words when they are used up.
        /// </summary>
        private uint NextUInt()
        {
            uint y;
            if (mti >= N)
            {
                int kk;
                for (kk = 0; kk < N - M; kk++)
                {
                    y = (mt[kk] & UPPER_MASK) | (mt[kk + 1] & LOWER_MASK);
                    mt[kk] = mt[kk + M] ^ (y >> 1) ^ ((y & 1U) != 0 ? MATRIX_A : 0U);
                }
                for (; kk < N - 1; kk++)
                {
                    y = (mt[kk] & UPPER_MASK) | (mt[kk + 1] & LOWER_MASK);
                    mt[kk] = mt[kk + (M - N)] ^ (y >> 1) ^ ((y & 1U) != 0 ? MATRIX_A : 0U);
                }
                y = (mt[N - 1] & UPPER_MASK) | (mt[0] & LOWER_MASK);
                mt[N - 1] = mt[M - 1] ^ (y >> 1) ^ ((y & 1U) != 0 ? MATRIX_A : 0U);
                mti = 0;
            }

            y = mt[mti++];
            y ^= (y >> 11);
            y ^= (y << 7) & 0x9d2c5680U;
            y ^= (y << 15) & 0xefc60000U;
            y ^= (y >> 18);
            return y;
        }

        /// <summary>
        /// Non-negative and below int.MaxValue, like System.Random.Next().
        /// </summary>
        public int Next()
        {
            return (int)(NextDouble() * int.MaxValue);
        }

        /// <summary>
        /// In [0, maxValue); 0 when maxValue is 0.
        /// </summary>
        public int Next(int maxValue)
        {
            return (int)(NextDouble() * maxValue);
        }

        /// <summary>
        /// In [minValue, maxValue); minValue when the two are equal.
        /// </summary>
        public int Next(int minValue, int maxValue)
        {
            return (int)(minValue + (long)(NextDouble() * ((long)maxValue - minValue)));
        }

        /// <summary>
        /// In [0, 1) with 53-bit resolution, built from two outputs.
        /// </summary>
        public double NextDouble()
        {
            uint a = NextUInt() >> 5;
            uint b = NextUInt() >> 6;
            return (a * 67108864.0 + b) * (1.0 / 9007199254740992.0);
        }
    }
}
