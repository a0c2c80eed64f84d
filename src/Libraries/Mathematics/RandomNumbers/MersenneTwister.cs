/*
 * Generates 32-bit pseudo-random numbers with the Mersenne Twister: a 624-word state is seeded
 * once, refilled whenever every word has been used, and each word is tempered on output. The other
 * methods all draw from NextInt32, so they share one stream.
 */
using System;

namespace Atomic.Libraries.Mathematics.RandomNumbers {
    [Serializable]
    public sealed class MersenneTwister : IRandomGenerator {
        /// <summary>
        /// Position of the next unused word; 624 means the state is used up and must be refilled
        /// before the next read.
        /// </summary>
        private int index;

        private uint[] buffer;

        public MersenneTwister() : this(5489) {
        }

        public MersenneTwister(uint seed) {
            buffer = new uint[624];
            buffer[0] = seed & 4294967295U;
            // Each word is built from the one before it, and uint arithmetic wraps modulo 2^32.
            // The loop ends with index at 624, so the first NextInt32 refills the state.
            index = 1;

            do {
                buffer[index] = 1812433253U * (buffer[index - 1] ^ (buffer[index - 1] >> 30)) + (uint)index;
            }
            while (++index < 624);
        }

        public uint NextInt32() {
            int i;
            uint y;

            // The refill reads the word 397 places ahead, so the loop is split where that passes
            // the end: words 0 to 226 read i + 397, later words read i - 227 (the same position
            // wrapped), and the last word pairs with buffer[0].
            if (index == 624) {
                i = 0;

                // Step substantially random elements
                do {
                    y = (buffer[i] & 2147483648U) | (buffer[i + 1] & 2147483647U);
                    buffer[i] = buffer[i + 397] ^ (y >> 1) ^ ((y & 1U) * 2567483615U);
                }
                while (++i < 227);

                do {
                    y = (buffer[i] & 2147483648U) | (buffer[i + 1] & 2147483647U);
                    buffer[i] = buffer[i - 227] ^ (y >> 1) ^ ((y & 1U) * 2567483615U);
                }
                while (++i < 623);

                // Last element
                y = (buffer[623] & 2147483648U) | (buffer[0] & 2147483647U);
                buffer[623] = buffer[396] ^ (y >> 1) ^ ((y & 1U) * 2567483615U);

                index = 0;
            }

            // Extract output from next unextracted element
            y = buffer[index++];

            // Output adjustments for increased equidistribution
            y ^= (y >> 11);
            y ^= ((y << 7) & 2636928640U);
            y ^= ((y << 15) & 4022730752U);
            y ^= (y >> 18);

            return y;
        }

        public int NextInt31() {
            // Dropping the low bit gives a non-negative int from 0 to 2^31 - 1.
            return (int)(NextInt32() >> 1);
        }

        public double NextDouble() {
            return NextDouble32();
        }

        public double NextDouble32() {
            return NextInt32() * (1.0 / 4294967296.0);
        }

        public double NextDouble53() {
            uint high = NextInt32() >> 5;
            uint low = NextInt32() >> 6;

            // Joins 27 high bits and 26 low bits into one 53-bit integer (67108864 is 2^26), then
            // scales by 2^-53 to give a value in [0, 1) from two draws.
            return (high * 67108864.0 + low) * 1.1102230246251565e-16;
        }

        /// <summary>
        /// Seeds with 5489, and for each expected value skips 10000 outputs and compares the next
        /// one. It returns false at the first mismatch.
        /// </summary>
        public static bool Test() {
            uint[] testOutput = { 725333953U, 637783061U, 3999684213U, 3080076094U, 2162234361U, 3451654520U, 3339750609U, 3462276555U, 1417232878U, 2529021949U };

            var rnd = new MersenneTwister(5489);

            for (int i = 0; i < testOutput.Length; i++) {
                for (int j = 0; j < 10000; j++)
                    rnd.NextInt32();

                if (testOutput[i] != rnd.NextInt32())
                    return false;
            }

            return true;
        }
    }
}
