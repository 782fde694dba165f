/*
 * One timestamped weather reading holding radiation, illuminance and zenith radiance values as
 * public mutable fields; because it is a struct, changing a copy read from a list leaves the list
 * element unchanged.
 */
using System;

namespace DrasaVan.DataAccessLayer.Framework
{
    public struct WeatherDataRecord
    {
        public DateTime Time;
        public double ExtraterrestrialHorizontalRadiation;
        public double ExtraterrestrialDirectNormalRadiation;
        public double HorizontalInfraredRadiationIntensity;
        public double GlobalHorizontalRadiation;
        public double DirectNormalRadiation;
        public double DiffuseHorizontalRadiation;

        public double GlobalHorizontalIlluminance;
        public double DirectNormalIlluminance;
        public double DiffuseHorizontalIlluminance;
        
        public double ZenithRadiance;
    }
}
