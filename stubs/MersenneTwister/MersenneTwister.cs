// Stand-in for the NPack Mersenne Twister: the MT19937 generator.
using System;

namespace NPack
{
    public class MersenneTwister
    {
        const int N = 624, M = 397;
        const uint MatrixA = 0x9908b0df, UpperMask = 0x80000000, LowerMask = 0x7fffffff;
        readonly uint[] mt = new uint[N];
        int mti;

        public MersenneTwister(int seed)
        {
            mt[0] = (uint)seed;
            for (mti = 1; mti < N; mti++)
            {
                mt[mti] = 1812433253u * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + (uint)mti;
            }
        }

        public uint NextUInt32()
        {
            if (mti >= N)
            {
                for (int k = 0; k < N; k++)
                {
                    uint y = (mt[k] & UpperMask) | (mt[(k + 1) % N] & LowerMask);
                    mt[k] = mt[(k + M) % N] ^ (y >> 1) ^ ((y & 1) != 0 ? MatrixA : 0u);
                }
                mti = 0;
            }
            uint x = mt[mti++];
            x ^= x >> 11;
            x ^= (x << 7) & 0x9d2c5680;
            x ^= (x << 15) & 0xefc60000;
            x ^= x >> 18;
            return x;
        }

        /// <summary>A float from 0 to 1; 1 is included only when includeOne.</summary>
        public float NextSingle(bool includeOne)
        {
            return includeOne ? (float)(NextUInt32() / (double)uint.MaxValue) : (NextUInt32() >> 8) / 16777216f;
        }
    }
}
