/*
 * Keeps a running mean without storing samples: each Add moves the mean by (x - mean) / n. For
 * example, adding 2 and then 4 gives 2, then 2 + (4 - 2) / 2 = 3. Samples casts the count to int.
 */
using System;

namespace Atomic.Libraries.Mathematics.Statistics {
    [Serializable]
    public class MeanStatistics {
        private double mean;

        private long samples;

        public MeanStatistics() {
        }

        public void Add(double x) {
            samples++;
            mean += (x - mean) / samples;
        }

        public int Samples {
            get { return (int)samples; }
        }

        public long Samples64 {
            get { return samples; }
        }

        public double Mean {
            get { return mean; }
        }
    }
}
