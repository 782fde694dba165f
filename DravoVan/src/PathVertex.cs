using System;
using DrasaVan.DataAccessLayer.Framework;

namespace DravoVan
{
	/// <summary>
	/// One vertex of a light transport path, holding its position, surface, throughput and the pdfs
	/// in both directions.
	/// </summary>
	public class PathVertex
	{
		public LightVector Throughput { get; set; }
		public LightVector Position { get; set; }
		public LightVector Normal { get; set; }
		public LEntity Shape { get; set; }
		//if true no bsdf computation needed and bsdf is a delta function
		public bool IsSpecular = false;

		private Light light = null;
		/// <summary>
		/// Setting a light also sets IsLight, so assigning null clears it.
		/// </summary>
		public Light Light
		{
			get => light;
			set
			{
				light = value;
				IsLight = light != null;
			}
		}

		public double PdfForward { get; set; }
		public double PdfBackward { get; set; }
		//geometric term between this vertex and the next vertex
		public double G { get; set; }
		public bool IsLight { get; set; } = false;
		public bool IsCamera { get; set; } = false;

		/// <summary>
		/// With a null intersection, position, normal and shape stay unset and IsLight stays false.
		/// </summary>
		public PathVertex(ISect isect, LightVector throughput)
		{
			Throughput = throughput;

			if (!ISect.IsNull(isect))
			{
				Position = isect.Position;
				Normal = isect.Normal;
				Shape = isect.Thing;
				// Any entity with a non-negative EntityType counts as a light.
				IsLight = isect.Thing.EntityType >= 0;
			}

			IsCamera = false;
		}

		//this is the same as above but has additional pdfs
		public PathVertex(ISect isect, double pdfBack, double pdfFwd, LightVector throughput)
		{
			Throughput = throughput;

			Position = isect.Position;
			Normal = isect.Normal;
			Shape = isect.Thing;
			PdfBackward = pdfBack;
			PdfForward = pdfFwd;
			IsLight = (isect.Thing.EntityType >= 0);

			IsCamera = false;
		}

		//no sect
		public PathVertex(LightVector pos, LightVector normal, LEntity thing, LightVector throughput)
		{
			Throughput = throughput;
			Position   = pos;
			Normal     = normal;
			Shape      = thing;
			IsLight    = false;
			IsCamera   = false;
		}

		public PathVertex(LightVector pos, LightVector normal, LEntity thing, double pdfBack, double pdfFwd, LightVector throughput)
		{
			Throughput  = throughput;
			Position    = pos;
			Normal      = normal;
			Shape       = thing;
			PdfBackward = pdfBack;
			PdfForward  = pdfFwd;
			IsLight     = false;
			IsCamera    = false;
		}

		/// <summary>
		/// Stores G for the edge to next; the absolute cosines make it independent of which side
		/// either normal faces.
		/// </summary>
		public void EvaluateGeometricTerm(PathVertex next)
		{
			var connection  = next.Position - Position;
			var lengthSqr   = connection.Dot(connection);
			connection.Normalize();
			var nDotOutSelf = connection.Dot(Normal);
			var outOtherDotN = (-connection).Dot(next.Normal);

			//this hack prevents the sum of lights going to infinity when lights are close to the visible points
			if (lengthSqr < 1e-8)
				lengthSqr = 1e-8;

			// Example: both cosines 1 and distance 2 give G = 0.25.
			G = Math.Abs(nDotOutSelf) * Math.Abs(outOtherDotN) / lengthSqr;
		}
	}
}
