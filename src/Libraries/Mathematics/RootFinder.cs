using System;

namespace Atomic.Libraries.Mathematics
{
	/// <summary>
	/// Finds roots of real functions.
	/// </summary>
	public static class RootFinder
	{
		/// <summary>
		/// Finds a root of <paramref name="f"/> between <paramref name="a"/> and <paramref name="b"/>,
		/// where f changes sign, by bisection until the interval can't be halved any more.
		/// </summary>
		public static double Bisection(Func<double, double> f, double a, double b)
		{
			return Bisection(f, a, b, 1100);
		}

		/// <summary>
		/// Finds a root of <paramref name="f"/> between <paramref name="a"/> and <paramref name="b"/>,
		/// where f changes sign, by the given number of halvings of the interval.
		/// </summary>
		public static double Bisection(Func<double, double> f, double a, double b, int iterations)
		{
			bool negativeAtA = f(a) < 0;
			for (int i = 0; i < iterations; i++)
			{
				double c = 0.5 * (a + b);
				if (c == a || c == b)
					break;
				double fc = f(c);
				if (fc == 0)
					return c;
				if ((fc < 0) == negativeAtA)
					a = c;
				else
					b = c;
			}
			return 0.5 * (a + b);
		}
	}
}
