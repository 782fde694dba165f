using System;
using DrasaVan.DataAccessLayer.Framework;
using BridaNex;

namespace DravoVan
{
	public class ReinhartSky
	{
		private double Subdivision;

		public ReinhartSky(int subdiv)
		{ 
			Subdivision = subdiv;
		}

		//a route of 1 degree inside
		private int tazi(double inc, double azi) 
		{
			return (359.9999 - 0.5 * inc - azi > 0.0) ? (int)Math.Floor((azi + 0.5 * inc) / inc) : 0;
		}

		//number of patches per row
		private double tnaz(int r)
		{
			int[] table = { 7, 30, 30, 24, 24, 18, 12, 6 };
			return table[r];
		}

		//the number of patches in current row
		private double rnaz(double r)
		{
			return (r - (7.0 * Subdivision - 0.5) > 0.0) ? 1.0 : Subdivision * tnaz((int)(Math.Floor((r + 0.5) / (Subdivision) + 1.0)));
		}

		//accumulated patch counts for all rows
		private double raccum(double r)
		{
			return (r - 0.5 > 0.0)
			? rnaz(r - 1.0) + raccum(r - 1.0)
			: 0.0;
		}

		//find the row associated with a given patch id
		private double Rfindrow(double r, double rem) 
		{
			return (rem - rnaz(r) - 0.5 > 0.0) ? Rfindrow(r + 1.0, rem - rnaz(r)) : r;
		}

		//converts a patch number into a 3d vector (0.5,0.5) should be the patch center, leave the rands for jittering
		public LightVector GetDirection(int pathcNo, double u1, double u2)
		{
			var azi          = Helper.ToRadian(1.0);//this is an estimation that works fine, check original paper
			// Subdivision 1 gives 90/7.5 = 12 degrees per row.
			var alt          = 90.0 / (Subdivision * 7.0 + 0.5);//one full turn equals half a sphere as we're currently dealing with hemispherical sampling
			var ring         = Subdivision * 7.0 + 1.0; //row of the patch with patch 0
			var ringAccum    = raccum(ring);
			// Patch numbers past the last ring map to the top row.
			var fringe       = (pathcNo - (ringAccum - 0.5) > 0.0) ? ring - 1.0 : Rfindrow(0.0, pathcNo);
			var fPatchNo     = pathcNo - raccum(fringe) - 1.0;
			var stepInAzi    = 2.0 * Math.PI / rnaz(fringe);
			var stepInAltInr = alt * azi;
			var i            = (pathcNo - 0.5 > 0.0) ? (fPatchNo + u2 - 0.5) * stepInAzi : 2.0 * Math.PI * u2;
			var j            = (pathcNo - 0.5 > 0.0) ? (fringe + u1) * stepInAltInr : Math.Asin(-u1);

			var cosj = Math.Cos(j);

			return new LightVector(
				Math.Sin(i) * cosj,
				Math.Cos(i) * cosj,
				Math.Sin(j));
		}

		public LightVector GetTregDirection(int patchNo, double u1, double u2)
		{
			// The thresholds are the cumulative Tregenza row totals 30, 60, 84, 108, 126, 138 and
			// 144.
			var rows = (30.5 - patchNo > 0.0) //where the patchno is located
				? 1	: (60.5 - patchNo > 0.0)
				? 2 : (84.5 - patchNo > 0.0)
				? 3 : (108.5 - patchNo > 0.0)
				? 4 : (126.5 - patchNo > 0.0)
				? 5 : (138.5 - patchNo > 0.0)
				? 6 : (144.5 - patchNo > 0.0)
				? 7 : 8;

			int[] pricksPerRing = { 8, 30, 30, 24, 24, 18, 12, 6, 1 };
			int prickPrRing = pricksPerRing[rows];
			int[] ring        = { 8, 0, 30, 60, 84, 108, 126, 138, 144 };
			// The ring entry at index 0 is not a row offset; rows always starts at 1.
			int fPatchNo    = patchNo - ring[rows];
			var stepInAzi   = (2.0 * Math.PI) / prickPrRing;
			var stepInAlti  = 12.0 * Helper.ToRadian(1.0);
			var i           = (fPatchNo - 0.5 - u2) * stepInAzi;
			var j           = (rows - u1) * stepInAlti;
			var k           = Math.Cos(j);

			return new LightVector(
				Math.Sin(i) * k,
				Math.Cos(i) * k,
				Math.Sin(j)
				);
		}

		//strip the omega coodinate out of the patch number in tregenza
		public int GetTregSkyPatchNo(LightVector dir)
		{
			// Clamping keeps Asin from returning NaN when rounding gives Z slightly above 1.
			var alt = (dir.Z >= 1.0) ? 90.0 : Helper.ToDegree(Math.Asin(dir.Z));
			// Atan2(X, Y) measures azimuth from +Y towards +X.
			var azi = Math.Atan2(dir.X, dir.Y);

			if (azi < 0.0)
				azi = azi + 2.0 * Math.PI;

			var _azi = Helper.ToDegree(azi);
			int[] ary = {
				1   + tazi(12.0, _azi),
				31  + tazi(12.0, _azi),
				61  + tazi(15.0, _azi),
				85  + tazi(15.0, _azi),
				109 + tazi(20.0, _azi),
				127 + tazi(30.0, _azi),
				139 + tazi(60.0, _azi),
				145
			};
			// A negative altitude gives a negative index here, which throws.
			var j = (int)Math.Floor(alt / 12.0);

			return ary[j];
		}

		//strip the omega coordinate out of the patch number in reinhart i.e. used in the vertex scan calculation in raymarch2 in order to find patches visible to each other
		public int GetPatchNo(LightVector dir)
		{
			var alt   = (dir.Z >= 1.0) ? 90.0 : Helper.ToDegree(Math.Asin(dir.Z));
			var azi   = Math.Atan2(dir.X, dir.Y);

			if (azi < 0.0)
				azi = azi + 2.0 * Math.PI;

			var azi_  = Helper.ToDegree(azi);
			var height= 90.0 / (Subdivision * 7.0 + 0.5);
			if (-alt > 0.0)
				return -1;
			var rows  = Math.Floor(alt / height); // which row does this vector belong to alti data / height diff
			// Example: 30 patches in a row give a width of 12 degrees.
			var terms = 360 / rnaz(rows);//terms is 360 divided by how many patches per current row
			var fPatchNo  = (359.9999 - 0.5 * terms - azi_ > 0.0) ? Math.Floor((azi_ + 0.5 * terms) / terms) : 0.0;
			
			// Directions below the horizon return -1.
			if (!(-alt > 0.0))
			{
				return (int)(raccum(rows) + fPatchNo + 1.0);//raccum is the accumulated nums of patches for all the rows up until this row, fpatchno is an offset inside of the current row
			}

			//effectively checking for negative alt, which would bring down under the ground
			return -1;
		}
	}
}
