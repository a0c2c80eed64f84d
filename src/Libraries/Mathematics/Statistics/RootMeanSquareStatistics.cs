/*
 * Keeps a running root mean square without storing samples, beside MeanStatistics: the mean of
 * the squares moves by (x * x - mean) / n. Adding 3 and then 4 gives sqrt(12.5).
 */
using System;

namespace Atomic.Libraries.Mathematics.Statistics {
    [Serializable]
    public class RootMeanSquareStatistics {
        private double meanSquare;

        private long samples;

        public void Add(double x) {
            samples++;
            meanSquare += (x * x - meanSquare) / samples;
        }

        public double RootMeanSquare {
            get { return Math.Sqrt(meanSquare); }
        }
    }
}
