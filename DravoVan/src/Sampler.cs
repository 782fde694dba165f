/*
 * Produces arrays of 2D samples in the unit square with random, jittered, N-rooks or
 * multi-jittered layouts. It also maps uniform numbers to box, tent and cubic filter offsets and
 * computes power-heuristic weights for multiple importance sampling. Each method stands alone and
 * draws only from the Random passed in.
 */
using System;

namespace DravoVan
{
	public class Sampler
	{
		public Sample[] Random(Random rand, int numSamples)
		{
			var results = new Sample[numSamples];

			for (int i = 0; i < numSamples; ++i)
			{
				results[i].X = rand.NextDouble();
				results[i].Y = rand.NextDouble();
			}

			return results;
		}

		public Sample[] Stratify(Random rand, int numSamples)
		{
			var results = new Sample[numSamples];

			// The grid side is the floored square root, so with 10 samples only the first 9
			// entries are filled.
			var dim     = (int)Math.Sqrt(numSamples);
			var invDim  = 1.0 / dim;

			for (int i = 0; i < dim; ++i)
			{
				for (int j = 0; j < dim; ++j)
				{
					results[i * dim + j].X = (i + rand.NextDouble()) * invDim;
					results[i * dim + j].Y = (j + rand.NextDouble()) * invDim;
				}
			}

			return results;
		}

		//N-Rooks pattern that should only be used on powers of 2
		//always assumes x to be stratified
		public Sample[] NRooks(Random rand, int numSamples)
		{
			var results = new Sample[numSamples];

			var stratum = 1.0 / numSamples;

			for (int i = 0; i < numSamples; ++i)
			{
				results[i].X = (i + rand.NextDouble()) * stratum;
				results[i].Y = (i + rand.NextDouble()) * stratum;
			}

			// Only X is shuffled, so each coordinate keeps one sample per 1/numSamples stratum
			// while the diagonal pairing is broken.
			for (int i = numSamples - 2; i >= 0; --i)
			{
				var targetIndex   = (int)(rand.NextDouble() * i);
				var tempDim       = results[i + 1].X;
				results[i + 1].X  = results[targetIndex].X;
				results[targetIndex].X = tempDim;
			}

			return results;
		}

		// 8.5 Stratified Sampling of a 2D Function
		public Sample[] MultiStratify(Random rand, int numSamples)
		{
			var results = new Sample[numSamples];

			var dim     = (int)Math.Sqrt(numSamples);
			// Here invDim is 1/numSamples, the width of the fine strata; with 16 samples, cell (1,
			// 2) gets X in [6/16, 7/16).
			var invDim  = 1.0 / numSamples;

			for (int i = 0; i < dim; ++i)
			{
				for (int j = 0; j < dim; ++j)
				{
					results[i * dim + j].X = i * dim * invDim + j * invDim + rand.NextDouble() * invDim;
					results[i * dim + j].Y = j * dim * invDim + i * invDim + rand.NextDouble() * invDim;
				}
			}

			// Swapping X within a row and Y within a column keeps both the coarse-cell layout and
			// the fine-stratum layout.
			for (int i = 0; i < dim; ++i)
			{
				for (int j = 0; j < dim; ++j)
				{
					var target   = j + (int)(rand.NextDouble() * (dim - j - 1));
					var tempDimX = results[i * dim + j].X;
					results[i * dim + j].X = results[i * dim + target].X;
					results[i * dim + target].X = tempDimX;

					target        = j + (int)(rand.NextDouble() * (dim - j - 1));
					var tempDimY  = results[j * dim + i].Y;
					results[j * dim + i].Y      = results[target * dim + i].Y;
					results[target * dim + i].Y = tempDimY;
				}
			}

			return results;
		}

		//filter sampling
		public double BoxFilter(double x)
		{
			return x - 0.5;
		}

		public double TentFilter(double x)
		{
			// Inverts the tent CDF on [-1, 1]; x = 0.125 gives sqrt(0.25) - 1 = -0.5.
			return (x < 0.5) ? Math.Sqrt(2.0 * x) - 1.0 : 1.0 - Math.Sqrt(2.0 - 2.0 * x);
		}

		public double CubicFilter(double x)
		{
			var val = -2.0;
			
			if (x < (1.0 / 240.0))
			{
				val = 24.0 * x;
				val = Math.Pow(val, 0.25) - 2.0;
			}
			else if (x < 0.5)
			{
				// The middle interval is solved iteratively instead of in closed form.
				val = 1.0 - Solve(24.0 * (23.0 / 24.0 - x) / 11.0);
			}
			else
			{
				val = 24.0 * (1.0 - x);
				val = 2.0 - Math.Pow(val, 0.25);
			}

			// val spans [-2, 2], and this maps it to [0, 1], so x = 0 gives 0.
			return 0.25 * val + 0.5;
		}

		private double Solve(double r)
		{
			var val = r;

			// Runs a fixed five iterations with no convergence check.
			for (int i = 0; i < 5; ++i)
			{
				val = (11.0 * r + val * val * (6.0 + val * (8.0 - 9.0 * val))) / (4.0 + 12.0 * val * (1.0 + val * (1.0 - val)));
			}

			return val;
		}

		//MIS part
		public double PowerHeuristic(int nf, double fPdf, int ng, double gPdf)
		{
			var fVal = nf * fPdf;
			var gVal = ng * gPdf;

			// With equal counts and pdfs the weight is 0.5; if all terms are zero the result is
			// 0/0.
			return (fVal * fVal) / (fVal * fVal + gVal * gVal);
		}

		public double PowerHeuristic(int nf, double fPdf, int ng, double gPdf, int nh, double hPdf)
		{
			var fVal = nf * fPdf;
			var gVal = ng * gPdf;
			var hVal = nh * hPdf;

			return (fVal * fVal) / (fVal * fVal + gVal * gVal + hVal * hVal);
		}
	}
}
