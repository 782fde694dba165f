/*
 * Abstract base for raytracers that render Brirolia diagrams into an ARGB pixel buffer and measure
 * the share of pixels that differ from a background colour. Subclasses supply ray creation,
 * rendering and result reading. The base holds the scene, the buffers, a fixed colour for each
 * group and Blinn-Phong style shading over the scene's directional lights. Set the exponent
 * through SetSpecularShadingPower, because the normalisation factor is derived from it.
 */
namespace DrasaVan.BusinessLayer.Calculation
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.Runtime;

	using DiagramType;

	using static BridaNex.Helper;

	using DrasaVan.DataAccessLayer.Framework;
	using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;

	using Settings;

	/// <summary>
	/// Base for the Brirolia-diagram raytracers. Data holds ARGB pixels of Width by Height, and
	/// results are read against a background colour.
	/// </summary>
	public abstract class BriroliaRender
	{
		public AccelarateIntersect Scene { get; set; }

		public int Backcolor { get; } = Color.White.ToArgb();

		public int Width { get; set; }

		public int Height { get; set; }

		public int[] Data { get; set; }

		public int[] BackgroundData { get; set; }

		public bool RenderBackface;

		public SkyIlluminance SkyIllum;

		protected int intColor = Color.Green.ToArgb();

		protected double powerSpecular = 8.0;

		/// <summary>
		/// Normalisation for the specular lobe, (n + 8) / (8π). With the default exponent 8 this is
		/// 16 / 25.13, about 0.64, and SetSpecularShadingPower keeps it in step with the exponent.
		/// </summary>
		protected double normafact = (8.0 + 8) / (8.0 * Math.PI);


		public abstract LightVector4 RenderTriangleWithTransparency(ref ISect sect);
		public abstract void CalcContourPoint(LightVector viewpoint, double viewdirAngle, double[] havaBB, string winId, HashSet<string> winIds);
		public abstract void RenderBriroliaParallel(LightVector viewpoint, double viewdirAngle, string currentWinId);
		public abstract void RenderBriroliaSpot(LightVector viewpoint, double viewdirAngle, double[] havaBB, string winId, HashSet<string> winIds);
		public abstract double GetResult(int[] data, int backgroundColor, bool withTransparency = false);
		public double GetResult(int[] data) { return GetResult(data, 1); } // the share of a CalcContourPoint mask (1 = sky seen)
		public abstract LightRay CreateRay(LightVector vp, double viewdirAngle, int pixelX, int pixelY);

		public void SetFixRenderingColorFor(GROUPS gr)
        {
			// The colour is reset to green first, so the proposed group draws blue and every other
			// group draws green, whatever an earlier call chose.
			this.intColor = Color.Green.ToArgb();
			if (gr == GROUPS.PROPOSED)
			{
				this.intColor = Color.Blue.ToArgb();
			}
		}

		public void SetSpecularShadingPower(double power)
		{
            // Exponents below 1 fall back to 8. For example, 0.5 gives 8 and a factor of about
            // 0.64, while 32 gives (32 + 8) / (8π), about 1.59.
            this.powerSpecular = power < 1.0 ? 8.0 : power;
			this.normafact = (this.powerSpecular + 8) / (8.0 * Math.PI);
		}

		public LightVector GetPhongShading(ISect isect)
		{
			LightVector uvHit = isect is ISectUV ? ((ISectUV)isect).UVHit : LightVector.Zero;
			LightVector reflectivity = isect.Material.GetReflectivity(uvHit);
			LightVector c = default(LightVector);
			LightVector rayDir = isect.Ray.Dir;
			LightVector eyeVector = -rayDir;
			LightVector normal = isect.Normal;
			// The normal is flipped to face the incoming ray, so back faces shade like front
			// faces.
			if (rayDir.Dot(normal) > 0.0)
			{
				normal = -normal;
			}
			for (int i = 0; i < Scene.Lights.Length; i++)
			{
				// Only directional lights add to the colour; any other light type in the scene is
				// skipped.
				if (Scene.Lights[i] is DirectionalLight)
				{
					DirectionalLight dirlight = (DirectionalLight)Scene.Lights[i];
					double dot = dirlight.Direction.Dot(normal);
					c += reflectivity * dirlight.DiffuseColor * Math.Max(0.0, dot);
					LightVector half = eyeVector + dirlight.Direction;
					half.Normalize();
					// The dot is floored at 1e-06, so Math.Pow always gets a positive base and
					// never returns NaN for a negative base with a fractional exponent.
					c += dirlight.SpecularColor * this.normafact * Math.Pow(Math.Max(1e-06, half.Dot(normal)), this.powerSpecular);
				}
			}
			return c;
		}
	}
}
