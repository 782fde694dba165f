/*
 * Chooses one light to sample from a hit point and reports the probability of that choice through
 * pdf. The weighting is either area times cosine over squared distance, or uniform.
 */
using System;
using DrasaVan.DataAccessLayer.Framework;

namespace DravoVan
{
	public class LightSampler
	{
		public Light GetPowerDistribution(Light[] allLights, LightVector hitPos, double u1, out double pdf)
		{
			var dists = new double[allLights.Length];
			var totalPower = 0.0;

			for (int i = 0; i < allLights.Length; ++i)
			{
				var thisLight = allLights[i];

				LightVector lightNormal;
				// Each weight uses only the light's center sample at (0.5, 0.5).
				var lightPos = thisLight.Sample(hitPos, 0.5, 0.5, out var pdfL);
				var lightHit = lightPos - hitPos;
				var lightDistSqr = lightHit.Dot(lightHit);
				lightHit.Normalize();
				var cos = lightHit.Dot(lightNormal = thisLight.NormalAt(hitPos));

				// For non-window lights the cosine sign is flipped, and any light facing away gets
				// weight zero.
				if (!thisLight.IsWindow)
					cos = -cos;

				if (cos <= 0.0)
				{
					dists[i] = 0;
					continue;
				}

				var term1 = thisLight.Shape.Area() * cos;
				var term2 = term1 / lightDistSqr;

				dists[i] = term2;
				totalPower += dists[i];
			}

			if (totalPower == 0)
			{
				pdf = 0;
				return null;
			}

			// Normalizes the weights and builds their running sum in the same pass, returning the
			// first light whose sum exceeds u1. Weights 1 and 3 give sums 0.25 and 1.0, so u1 =
			// 0.3 picks the second light with pdf 0.75.
			var oneAt = 1.0;
			for (int i = 0; i < allLights.Length; ++i)
			{
				oneAt = dists[i] / totalPower;
				dists[i] = oneAt;

				if (i != 0)
					dists[i] += dists[i - 1];

				if (u1 < dists[i])
				{
					pdf = oneAt;
					return allLights[i];
				}
			}

			throw new Exception("No light found.");
		}

		public Light GetUniformDistribution(Light[] lights, double u1, out double pdf)
		{ 
			// The clamp keeps u1 = 1 on the last light.
			var lightInd = Math.Min((int)(u1 * lights.Length), lights.Length - 1);
			pdf = 1.0 / lights.Length;
			return lights[lightInd];
		}
	}
}
