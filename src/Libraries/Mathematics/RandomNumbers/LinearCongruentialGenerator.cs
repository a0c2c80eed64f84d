/*
 * Exposes System.Random's sequence through IRandomGenerator; the default constructor seeds with
 * zero, so every default run gives the same numbers.
 */
using System;

namespace Atomic.Libraries.Mathematics.RandomNumbers {
    [Serializable]
    public class LinearCongruentialGenerator : Random, IRandomGenerator {
        public LinearCongruentialGenerator() : this(0) {
        }

        public LinearCongruentialGenerator(int seed) : base(seed) {
        }
    }
}
