using System;
using System.Collections.Generic;
using Atomic.Libraries.Mathematics;

namespace Atomic.Libraries.Plotting.Functions
{
	/// <summary>
	/// The function that interpolates linearly between its points, ordered by x, and is zero
	/// outside them.
	/// </summary>
	[Serializable]
	public class LinearInterpolationFunction : Function, IRangedFunction
	{
		public LinearInterpolationFunction(IEnumerable<IPoint> points)
		{
			Points = new ReadOnlyList<IPoint>(points, (p1, p2) => p1.X.CompareTo(p2.X));
		}

		public override double Value(double x)
		{
			if (Points.Count == 0 || x < XMin || x > XMax)
				return 0.0;

			int i = Math.Min(1, Points.Count - 1);
			while (i < Points.Count - 1 && Points[i].X < x)
				i++;
			if (i == 0 || Points[i].X == Points[i - 1].X)
				return Points[i].Y;

			IPoint p1 = Points[i - 1], p2 = Points[i];
			return p1.Y + (p2.Y - p1.Y) * (x - p1.X) / (p2.X - p1.X);
		}

		/// <summary>
		/// Gets a new function with the point (x, y) added.
		/// </summary>
		public LinearInterpolationFunction Add(double x, double y)
		{
			return new LinearInterpolationFunction(new List<IPoint>(Points) { new PlaneVector(x, y) });
		}

		public double XMin
		{
			get { return Points[0].X; }
		}

		public double XMax
		{
			get { return Points[Points.Count - 1].X; }
		}

		public ReadOnlyList<IPoint> Points { get; private set; }
	}
}
