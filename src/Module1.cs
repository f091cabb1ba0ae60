using System;

namespace SDTRating
{
	/// <summary>
	/// The data that Form1 reads and the estimates that DispMCMC leaves.
	/// </summary>
	public static unsafe class Module1
	{
		// The number of rating categories; index NCat - 1 is the highest rating.
		public static int NCat;
		// Counts per category of the signal trials and of the noise trials.
		public static double* signalCounts;
		public static double* noiseCounts;
		// d', the sd of the signal distribution and the NCat - 1 criteria.
		public static double dPrime;
		public static double sdSignal;
		public static double* criteria;

		/// <summary>
		/// The standard normal cumulative distribution function (Abramowitz and Stegun 26.2.17,
		/// error below 7.5e-8).
		/// </summary>
		public static double NormalCdf(double z)
		{
			double t, p;
			t = 1.0 / (1.0 + 0.2316419 * Math.Abs(z));
			p = Math.Exp(-z * z / 2.0) / Math.Sqrt(2.0 * Math.PI) * t * (0.319381530 + t * (-0.356563782 + t * (1.781477937 + t * (-1.821255978 + t * 1.330274429))));
			return z < 0 ? p : 1.0 - p;
		}
	}
}
