using System;
using ProtoBuf;


namespace DrasaVan.DataAccessLayer.Framework
{
    /// <summary>
    /// This class represents a directional light
    /// </summary>
    [ProtoContract]
    public class DirectionalLight : Light
    {
        /// <summary>
        /// Radiance is scaled by the solid angle of the sun sphere in Le.
        /// </summary>
        [ProtoMember(1)]
        public double Radiance;

        [ProtoMember(2)]
        public LightVector Direction { get; set; }


        public LightVector DiffuseColor { get; set; }

        public LightVector SpecularColor { get; set; }


        #region --Constructors--

        public DirectionalLight()
        {}

        public DirectionalLight(LEntity shape, LightVector dir, double radiance)
        {
            Radiance = radiance;
            Direction = dir;
            Shape = shape;
        }

        public DirectionalLight(LightVector dir, LightVector diffuseColor, LightVector specularColor)
        {
            Direction = dir;
            DiffuseColor = diffuseColor;
            SpecularColor = specularColor;
        }

        #endregion

        #region ILight implementation

        //NOTE: Directional lights set lights to infinity
        //this is not accounted for in the Pdf(). instead
        //the pdfs are set to 0 always

        public override bool IsDelta
        {
            get { return true; }
        }

        /// <summary>
        /// Divides by the shape's area, so Shape must be set, which only the three-argument
        /// constructor does.
        /// </summary>
        public override double Pdf()
        {
            return 1.0 / Shape.Area();
        }

        public override double PdfDirection(LightVector surfacepoint, LightVector wo)
        {
            return 0;
        }

        /// <summary>
        /// Return the radiance BASED on the beam area. Supposed area
        /// of sun from the earth = 1.4e+18.  Thus surface area of the sun = 12.56e+18.
        /// PI * r^2
        /// </summary>
        /// <param name="surfacepoint"></param>
        /// <param name="wo"></param>
        /// <returns></returns>
        public override LightVector Le(LightVector surfacepoint, LightVector wo)
        {
            // Shape must be a GeometryShapes.Sphere. The ratio πr²/d² is the solid angle it
            // subtends at 149.6e9 m; for r ≈ 6.96e8 m that is about 6.8e-5 sr.
            var sphereRadius = ((GeometryShapes.Sphere)Shape).Radius;
            var beamArea = Math.PI*sphereRadius*sphereRadius;

            //Square Kilometres to Square Metres
            //(0.000001)*(1.4e+18) = 1.4e+12 = 1.4 * (10 ^ 12)

            double earthToSunDist = 149.6e+9; //meter 
            double divider = earthToSunDist*earthToSunDist;

            var ret = beamArea / divider;

            // should be W/m^2
            return new LightVector(this.Radiance * ret);
        }

        /// <summary>
        /// Delta light: the pdf is 1 and the sample is a point one unit along Direction from the
        /// surface point.
        /// </summary>
        public override LightVector Sample(LightVector surfacepoint, double u1, double u2, out double pdf)
        {
            pdf = 1.0;
            return surfacepoint + Direction;
        }
        public override LightVector SampleSphericalAngle(LightVector surfacepoint, double u1, double u2, out double pdf)
        {
            pdf = 1.0;
            return surfacepoint + Direction;
        }

        public override LightVector SampleDirection(LightVector surfacepoint, double u1, double u2, out double pdf)
        {
            pdf = 1.0;
            // Light arrives opposite to Direction. If it does not reach the front of the surface,
            // the pdf is zero so the sample is dropped.
            var wi = -Direction;
            if (wi.Dot(-this.NormalAt(surfacepoint)) <= 0) {
                pdf = 0;
            }

            return wi;
        }

        #endregion
    }
}
