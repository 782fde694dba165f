/*
 * Estimates the sky radiance reaching a viewer along a ray by single-scattering ray marching
 * through a spherical atmosphere centered at the origin. The constructor fixes the sun direction,
 * radii, scale heights and irradiance. ComputeIncidentLight marches the view ray in equal segments
 * to the atmosphere boundary, and from each segment midpoint it marches toward the sun to get the
 * optical depth of the incoming light. Rayleigh and Mie contributions are attenuated, weighted by
 * their phase functions and scaled by the sun irradiance.
 */
using System;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.GeometryShapes;

namespace DravoVan
{
	//https://scratchapixel.com/lessons/procedural-generation-virtual-worlds/simulating-sky/simulating-colors-of-the-sky
	public class Atmosphere
	{
		private LightVector betaR = new LightVector(3.8e-6, 13.5e-6, 33.1e-6);
		private LightVector betaM = new LightVector(21e-6);

		private LightVector sunDirection;
		private double earthRadius;
		private double atmosphereRadius;
		private double Hr;
		private double Hm;
		private double sunIrradiance;
		private Sphere earth;

		public Atmosphere(
			LightVector sunDir,
			double sunIrrad = 1561.0,
			double er = 6360e3,   //defaults are very suitable for rendering actual earth
			double ar = 6420e3,   //defaults are very suitable for rendering actual earth
			double hr = 7994.0,   //defaults are very suitable for rendering actual earth
			double hm = 1200.0)   //defaults are very suitable for rendering actual earth
		{
			sunDirection = sunDir;
			earthRadius = er;
			atmosphereRadius = ar;
			Hr = hr;
			Hm = hm;
			// A negative irradiance falls back to the default, so the result never becomes
			// negative light.
			sunIrradiance = (sunIrrad < 0) ? 1561.0 : sunIrrad;
			// The intersection sphere uses atmosphereRadius, so both marches end at the outer edge
			// of the atmosphere.
			earth = new Sphere(LightVector.Zero, atmosphereRadius);
		}

		public LightVector ComputeIncidentLight(LightRay r, Random rand, int numSamples = 32, int numSamplesLight = 16)
		{
			// Rays that point level or downward return black without any marching.
			if (r.Dir.Z < double.Epsilon)
			{
				return LightVector.Zero;
			}

			// Converts a height above ground into sphere-centered coordinates; with the defaults a
			// start at Z = 0 lands at 6360e3.
			r.Start.Z += earthRadius;
			var atmosphereIst = earth.Intersect(r);
			if (ISect.IsNull(atmosphereIst))
			{
				return LightVector.Zero;
			}

			// Each view segment has equal length; for example, a distance of 60e3 with 32 samples
			// gives steps of 1875.
			var segmentLength = atmosphereIst.Dist / numSamples;
			var tCurrent = 0.0;

			var sumR = LightVector.Zero;
			var sumM = LightVector.Zero;
			var sumOpticalR = 0.0;
			var sumOpticalM = 0.0;

			var mu = r.Dir.Dot(sunDirection);
			var phaseR = (3.0 / (16.0 * Math.PI)) * (1.0 + Math.Pow(mu, 2));
			var g = 0.76f;
			var phaseM = (3.0 / (8.0 * Math.PI)) * (((1.0 - Math.Pow(g, 2)) * (1.0 + Math.Pow(mu, 2))) / ((2.0 + Math.Pow(g, 2)) * Math.Pow(1.0 + Math.Pow(g, 2) - 2.0 * g * mu, 1.5)));

			for (var i = 0; i < numSamples; ++i)
			{
				var samplePosition = r.Start + (r.Dir * (tCurrent + segmentLength * 0.5));
				var height = samplePosition.Length() - earthRadius;

				// Density falls exponentially with height, so one scale height up it is 1/e of its
				// ground value.
				var opticalR = Math.Exp(-height / Hr) * segmentLength;
				var opticalM = Math.Exp(-height / Hm) * segmentLength;
				sumOpticalR += opticalR;
				sumOpticalM += opticalM;

				var lightRay = new LightRay(samplePosition, sunDirection);
				var atmosphereInfo = earth.Intersect(lightRay);
				var sLength = atmosphereInfo.Dist / numSamplesLight;
				var tCurrentSun = 0.0;
				var totalRL = 0.0;
				var totalML = 0.0;
				
				int j;
				for (j = 0; j < numSamplesLight; ++j)
				{
					var samplePositionSun = samplePosition + (sunDirection * (tCurrentSun + sLength * 0.5));
					var heightSun = samplePositionSun.Length() - earthRadius;

					// A sun path that dips below the ground leaves j short of numSamplesLight, so
					// the check below gives this sample no sunlight.
					if (heightSun < 0)
						break;

					totalRL += Math.Exp(-heightSun / Hr) * sLength;
					totalML += Math.Exp(-heightSun / Hm) * sLength;

					tCurrentSun += sLength;
				}

				if (j == numSamplesLight)
				{
					// Extinction combines the view-path depth accumulated up to this sample with
					// the sun-path depth from this sample.
					var tau = (betaR * (sumOpticalR + totalRL)) + (betaM * 1.1f * (sumOpticalM + totalML));
					var exponent = new LightVector(Math.Exp(-tau.X), Math.Exp(-tau.Y), Math.Exp(-tau.Z));
					sumR = sumR + (exponent * opticalR);
					sumM = sumM + (exponent * opticalM);
				}

				tCurrent += segmentLength;
			}

			return ((sumR * betaR * phaseR) + (sumM * betaM * phaseM)) * sunIrradiance;
		}
	}
}
