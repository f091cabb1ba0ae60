using System;
using System.Runtime.InteropServices;

namespace SDTRating
{
	/// <summary>
	/// The data that Form1 reads and the estimates that DispMCMC leaves.
	/// </summary>
	public static unsafe class Module1
	{
		// The number of rating categories; index fu - 1 is the highest rating.
		public static int fu;
		// Counts per category of the signal trials (ft) and of the noise trials (fs).
		public static double* ft;
		public static double* fs;
		// d', the sd of the signal distribution and the fu - 1 criteria.
		public static double fo;
		public static double fn;
		public static double* fm;

		public static void* @new(uint bytes)
		{
			return (void*)Marshal.AllocHGlobal((int)bytes);
		}

		/// <summary>
		/// The standard normal cumulative distribution function (Abramowitz and Stegun 26.2.17,
		/// error below 7.5e-8).
		/// </summary>
		public static double lh(double z)
		{
			double t, p;
			t = 1.0 / (1.0 + 0.2316419 * Math.Abs(z));
			p = Math.Exp(-z * z / 2.0) / Math.Sqrt(2.0 * Math.PI) * t * (0.319381530 + t * (-0.356563782 + t * (1.781477937 + t * (-1.821255978 + t * 1.330274429))));
			return z < 0 ? p : 1.0 - p;
		}
	}
}
