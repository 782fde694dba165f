/*
 * Models a sky whose luminance grows with elevation as ZenithRadiance·(1 + 2·sin va)/3, and maps
 * sky angles onto a diagram of width × height pixels. Horizontal angle maps linearly across the
 * width. Elevation maps through the weighting 3·sin² + 4·sin³, the same weighting used by
 * CalcIlluminance and TargetFunctionA, so diagram height tracks that weighted measure.
 * CalcSkyComponent runs three numeric integrals over plan angle, setting the field elevAngle
 * before each one. That field is shared scratch state, so overlapping calls on one instance would
 * corrupt each other.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.CodeDom;
using System.Runtime.Serialization;

namespace DrasaVan.BusinessLayer.DiagramType
{
	/// <summary>
	/// 华尔德鲁姆天空类型
	/// </summary>
	[Serializable]
	class HorizontalOvercast : SkyIlluminance, ISerializable
	{
		/// <summary>
		/// Cache of 90 sky components, where index i holds the value for an obstruction rising i
		/// whole degrees above the horizon; stays null until
		/// LoadObstructionAngleToSkyComponentArray fills it.
		/// </summary>
		double[] obstructionAngsToSkyComps;
		/// <summary>
		/// Elevation read by TargetFunctionA; CalcSkyComponent overwrites it before each
		/// integration.
		/// </summary>
		double elevAngle;

		public override double Max
		{
			get
			{
				return ZenithRadiance * 2.443460952792061;
			}
		}

		public override double MaxFactor
		{
			get
			{
				return 50;
			}
		}

		public HorizontalOvercast(int width, int height) : base(width, height)
		{
			obstructionAngsToSkyComps = null;
			DiagramType = Helper.Diagram_Type.Horizon;
		}

		public override double CalcBriroliaX(double ha)
		{
			// Maps ha from -90°..90° onto 0..width-1; e.g. width 181 and ha 0° gives (0/90 + 1)·90
			// = 90, the centre column.
			return (Helper.ToDegree(ha) / 90 + 1) * ((width - 1d) / 2d);
		}

		public override double CalcBriroliaY(double va)
		{
			// At va = 0 the weighting is 0, giving row 0; at va = 90° it is 3 + 4 = 7, giving
			// height-1, so the full elevation range spans the image height.
			return (3 * Math.Sin(va) * Math.Sin(va) + 4 * Math.Pow(Math.Sin(va), 3)) *((height - 1d) / 7d);
		}

		public override double CalcHa(int pixelX)
		{
			// Pure table lookup, so pixelX must be a valid index into PixelXtoHa.
			return PixelXtoHa[pixelX];
		}

		public override double CalcVa(int pixelY)
		{
			return PixelYtoVa[pixelY];
		}

		public override void LoadObstructionAngleToSkyComponentArray()
		{
			// Built once; every later call reuses the cached values.
			if(obstructionAngsToSkyComps != null)
			{
				return;
			}
			obstructionAngsToSkyComps = new double[90];
			for(int i = 0; i< 90; i++)
			{
				// Spans the whole plan range from +π/2 to -π/2, for a band from the horizon up to
				// i degrees.
				obstructionAngsToSkyComps[i] = CalcSkyComponent(Math.PI /2 , -Math.PI /2 , (double)i * Math.PI / 180d, 0);
			}
		}

		public override double CalcIlluminance(double elevLow, double elevHight, double planLeft, double planRight)
		{
			double a = 3 * Math.Pow(Math.Sin(elevLow), 2) + 4 * Math.Pow(Math.Sin(elevLow), 3);
			double b = 3 * Math.Pow(Math.Sin(elevHight), 2) + 4 * Math.Pow(Math.Sin(elevHight), 3);
			// (b - a) is the weighted height of the elevation band and (planLeft - planRight) its
			// plan width; the result is positive when elevHight > elevLow and planLeft >
			// planRight.
			return 0.05555555555555555 * (b - a) * (planLeft - planRight);
		}

		public override double CalcLuminance(double ha, double va)
		{
			return ZenithRadiance * ((1d / 3d) * (1d + 2d * Math.Sin(va)));
		}

		public override double CalcSkyComponent(double planAngLeft, double planAngRight, double elevAngHigh, double elevAngLow)
		{
			// The integral up to elevAngLow is subtracted from the integral up to elevAngHigh,
			// leaving only the band between them; dividing by the whole-sky integral and
			// multiplying by MaxFactor means a band covering the entire sky yields 50.
			elevAngle = elevAngLow;
			double belowLowIntegral = MathNet.Numerics.Integrate.OnClosedInterval(TargetFunctionA, planAngRight, planAngLeft, 0.0001);
			elevAngle = elevAngHigh;
			double bandIntegral = MathNet.Numerics.Integrate.OnClosedInterval(TargetFunctionA, planAngRight, planAngLeft, 0.0001) - belowLowIntegral;
			elevAngle = 1.5707963267948966;
			double fullSkyIntegral = MathNet.Numerics.Integrate.OnClosedInterval(TargetFunctionA, -1.5707963267948966, 1.5707963267948966, 0.0001);
			return bandIntegral / fullSkyIntegral * MaxFactor;
		}

		private double TargetFunctionA(double x)
		{
			// Since 1/tan(π/2 - x) equals tan x, x2 = tan(elevAngle)·cos x: the projected
			// elevation equals elevAngle at x = 0 and falls toward the horizon as x nears ±π/2.
			double x2 = Math.Tan(elevAngle) / (Math.Sqrt(Math.Pow(1 / Math.Tan(Math.PI / 2 - x), 2) + 1));
			double projectedElevation = Math.Atan(x2);
			return 3 * Math.Sin(projectedElevation) * Math.Sin(projectedElevation) + 4 * Math.Pow(Math.Sin(projectedElevation), 3);
		}

		public HorizontalOvercast(SerializationInfo info, StreamingContext context) : base(info, context)
		{

		}

		public override LightVector CalcLuminance(LightVector skyelement)
		{
			// Directions below the horizon (negative Z) contribute no light.
			if(skyelement.Z < 0)
			{
				return LightVector.Zero;
			}

			// Z stands in for sin va, so this matches the angle-based overload above.
			return new LightVector( ZenithRadiance * ((1d / 3d) * (1d + 2d * skyelement.Z)));

		}
	}
}
