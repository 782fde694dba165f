/*
 * Abstract base for serialized lights, with AreaLight and DirectionalLight registered as subtypes
 * under tags 110 and 119. Geometry comes from Shape, to which NormalAt delegates. The virtual
 * sampling, pdf and emission members return zero here, so a light that does not override them
 * contributes nothing.
 */
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    [ProtoContract]
    [ProtoInclude(110, typeof(AreaLight))]
    [ProtoInclude(119, typeof(DirectionalLight))]
    public abstract class Light
    {
        [ProtoMember(1)]
        public bool IsWindow { get; set; }
        [ProtoMember(2)]
        public LEntity Shape { get; set; }

        public LightVector NormalAt(LightVector pos)
        {
            return this.Shape.NormalAt(pos);
        }

        /// <summary>
        /// False by default. Subtypes override it to mark lights that have no area to sample.
        /// </summary>
        public virtual bool IsDelta { get { return false; } }

        public virtual double Pdf()
        {
            return (0.0);
        }

        public virtual double PdfDirection(LightVector surfacepoint, LightVector wo)
        {
            return 0.0;
        }

        /// <summary>
        /// Each sampling method sets pdf to 0 alongside a zero vector, so a caller dividing by pdf
        /// must check it first.
        /// </summary>
        public virtual LightVector SampleSphericalAngle(LightVector surfacepoint, double u1, double u2, out double pdf)
        {
            pdf = 0;
            return LightVector.Zero;
        }

        public virtual LightVector Sample(LightVector surfacepoint, double u1, double u2, out double pdf)
        {
            pdf = 0;
            return LightVector.Zero;
        }

        public virtual LightVector SampleDirection(LightVector surfacepoint, double u1, double u2, out double pdf)
        {
            pdf = 0;
            return LightVector.Zero;
        }

        public virtual LightVector Le(LightVector surfacepoint, LightVector wo)
        {
            return LightVector.Zero;
        }


    }
}
