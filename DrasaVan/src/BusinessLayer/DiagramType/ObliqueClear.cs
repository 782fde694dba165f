/*
 * Models a clear sky whose luminance peaks toward the sun and fades near the horizon, built from
 * the direct normal irradiance and sun direction given to the constructor. The constructor
 * precomputes denum so that CalcLuminance can scale each sky element against ZenithRadiance. Max
 * integrates that luminance over the upper hemisphere, adds the direct term and caches the total.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System;

namespace DrasaVan.BusinessLayer.DiagramType
{
    internal class ObliqueClear : ObliqueUniform
    {
        /// <summary>
        /// -1 means the total has not been computed yet; the first read of Max stores its result
        /// here, and later reads return it.
        /// </summary>
        double horizontalIrradiance = -1;

        LightVector solarPosition;
        double beamIrradiance;
        double denum;
        double solarIrradiance;
        public override double Max
        {
            get
            {
                if (horizontalIrradiance > -1)
                { return horizontalIrradiance; }

                var sd = this.solarPosition;
                var tPi = 6.283185307188586;
                var piover2 = 1.5707963268038965;
                double irradiancehorizontal = 0;
                var dha = Helper.ToRadian(0.25);
                var dva = Helper.ToRadian(0.25);
                object objlock = new object();
                // Each parallel task takes one azimuth column and walks the altitudes up to π/2 in
                // quarter-degree steps, sampling each patch at its centre by stepping back half a
                // step; the shared sum is changed only under the lock.
                System.Threading.Tasks.Parallel.ForEach(Helper.Iterate(dha, tPi, dha), (ha) =>
                {
                    for (var va = dva; va < piover2; va += dva)
                    {
                        var haForThisRow = ha - dha / 2;
                        var vaForThisRow = va - dva / 2;

                        var ray = LightRay.CreateRay(LightVector.Zero, haForThisRow, vaForThisRow);
                        var elementDir = ray.Dir;
                        var luminance = CalcLuminance(elementDir).Y;
                        var irrhorizontal = SkyIlluminance.CalcIlluminance(luminance, elementDir, sd, va, dha, dva);
                        lock (objlock)
                        {
                            irradiancehorizontal += irrhorizontal;
                        }
                    }
                });
                return horizontalIrradiance = irradiancehorizontal + solarIrradiance;
            }
        }

        public override LightVector CalcLuminance(LightVector skyelement)
        {
            if (skyelement.Z <= 0) { return DrasaVan.DataAccessLayer.Framework.LightVector.Zero; }
            var theta = solarPosition;

            // "cosTheta - the cosine of the angular distance between the sun’s rays and the element of sky"
            var cosTheta = skyelement.Dot(theta);

            var gamma = Math.Acos(cosTheta);

            // "cosZ - the cosine of the angle between the zenith and the element of sky"
            var cosZ = skyelement.Z;

            // At the zenith cosZ is 1, so the last factor is 1 - e^-0.32 ≈ 0.274, the constant in
            // denum; gamma there is π/2 - solarAlt when solarPos is a unit vector with Z =
            // sin(solarAlt), so num equals denum and a zenith element gets exactly ZenithRadiance.
            var num = (0.91 + 10 * Math.Exp(-3 * gamma) + 0.45 * cosTheta * cosTheta) * (1 - Math.Exp(-0.32 / cosZ));

            return new DrasaVan.DataAccessLayer.Framework.LightVector(this.ZenithRadiance * (num / denum));
        }

        public DateTime Datetime;

        public ObliqueClear(double dirNormIrrd, double solarAlt, LightVector solarPos, DateTime datetime)
            : base(0, 0)
        {
            DiagramType = Helper.Diagram_Type.ObliqueClear;
            solarIrradiance = dirNormIrrd;
            solarPosition = solarPos;
            var cosTheta = this.solarPosition.Z;
            denum = (0.91 + 10 * Math.Exp(-3 * (Math.PI / 2 - solarAlt)) + 0.45 * cosTheta * cosTheta) * 0.274;
            Datetime = datetime;
        }
    }
}
