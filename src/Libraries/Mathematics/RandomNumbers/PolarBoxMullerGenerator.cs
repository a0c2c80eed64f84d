/*
 * Turns uniform numbers from a base generator into standard normal samples by the polar Box–Muller
 * method. Each accepted point yields two samples, and the second is cached for the next call.
 */
using System;

namespace Atomic.Libraries.Mathematics.RandomNumbers {
    [Serializable]
    public class PolarBoxMullerGenerator : IGaussianGenerator {
        private IRandomGenerator baseGenerator;

        private double nextValue;

        private bool hasNext;

        public PolarBoxMullerGenerator(IRandomGenerator baseGenerator) {
            this.baseGenerator = baseGenerator;
        }

        public double NextSample() {
            if (hasNext) {
                hasNext = false;
                return nextValue;
            }

            double x, y, r;

            // Keeps only points strictly inside the unit circle and away from its centre, since
            // Log(0) would be infinite.
            do {
                x = 2.0 * baseGenerator.NextDouble() - 1.0;
                y = 2.0 * baseGenerator.NextDouble() - 1.0;

                r = x * x + y * y;
            } while (r >= 1.0 || r == 0);

            r = Math.Sqrt(-2.0 * Math.Log(r) / r);

            x *= r;
            y *= r;

            nextValue = y;
            hasNext = true;

            return x;
        }
    }
}
