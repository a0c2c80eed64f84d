/*
 * Exposes only the 53-bit doubles of a wrapped Mersenne Twister through IRandomGenerator; each
 * NextDouble uses two 32-bit outputs.
 */
using System;

namespace Atomic.Libraries.Mathematics.RandomNumbers {
    [Serializable]
    public sealed class MersenneTwister53 : IRandomGenerator {
        private MersenneTwister mersenneTwister;

        public MersenneTwister53() {
            mersenneTwister = new MersenneTwister();
        }

        public MersenneTwister53(uint seed) {
            mersenneTwister = new MersenneTwister(seed);
        }

        public double NextDouble() {
            return mersenneTwister.NextDouble53();
        }
    }
}
