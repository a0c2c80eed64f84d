/*
 * Running mean and variance by Welford's method: delta uses the old mean and x - mean uses the new
 * one. Adding 2 and then 4 gives a mean of 3 and m2 = 2 * (4 - 3) = 2.
 */
using System;

namespace Atomic.Libraries.Mathematics.Statistics {
    [Serializable]
    public class VarianceStatistics {
        private long samples;

        private double mean;

        private double m2;

        public VarianceStatistics() {
        }

        public void Add(double x) {
            samples++;

            double delta = x - mean;

            mean += delta / samples;
            m2 += delta * (x - mean);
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

        /// <summary>
        /// Sample variance, divided by n - 1; with a single sample this is 0 / 0, which is NaN.
        /// </summary>
        public double Variance {
            get { return m2 / (samples - 1); }
        }

        public double StDev {
            get { return Math.Sqrt(Variance); }
        }
    }
}
