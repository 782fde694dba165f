/*
 * Models one site's sun: it computes solar positions and simple irradiance and luminance figures,
 * and builds lists of sun dots for sun-path and sunlight diagrams. The three CalcSolarPosition…
 * variants write their results into shared public fields (SolarTime, SolarAltitude, SolarAzimuth,
 * SolarPosition and the three radiance fields) and return the position vector. LoadSunPathDots and
 * LoadSunlightDots_WeatherFile read those fields right after each call, so every call overwrites
 * the previous results. InitSunpathMonthsAndLegendColors must run before GetSunpathColor, because
 * it fills SunpathPeaks and SunpathColors. Two static caches hold hourly sunlight-probability
 * tables per month, and they are shared by all instances.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace DrasaVan.BusinessLayer.DiagramType
{
    public class SunLocation : ISerializable
    {
        public string Location;
        public double Longitude;
        public double Latitude;
        public double Timezone;
        /// <summary>
        /// Set once by the constructor. GetLocalDatetime reads it, so it must stay in step with
        /// Latitude.
        /// </summary>
        public double LatitudeRadian;
        /// <summary>
        /// Local time shifted by the equation of time and the longitude offset. Each
        /// CalcSolarPosition… call overwrites it.
        /// </summary>
        public DateTime SolarTime;
        public LightVector SolarPosition;
        /// <summary>
        /// Radians. Negative when the sun is below the horizon. The dot loaders test this sign.
        /// </summary>
        public double SolarAltitude;
        /// <summary>
        /// Radians. Its range and zero direction depend on which CalcSolarPosition… variant wrote
        /// it last.
        /// </summary>
        public double SolarAzimuth;
        public double SunNormalIrradiance;
        public double SunRadiance;
        public double ZenithRadiance;
        private const double SKYEFFICACY = 203;
        private const double SUNEFFICACY = 208;
        public Color[] SunpathColors { get; set; }
        public List<SunDot> SunlightDots { get; set; }
        /// <summary>
        /// Year used by GetLocalDatetime to turn a day-of-year into a date.
        /// InitSunpathMonthsAndLegendColors replaces it.
        /// </summary>
        public int year = 2010;
        public List<string> SunpathMonths;
        /// <summary>
        /// Holds 7 or 13 boundaries. GetSunpathColor uses the length to choose between half-year
        /// and full-year banding.
        /// </summary>
        public DateTime[] SunpathPeaks;
        /// <summary>
        /// Static, so it is built once and then shared by every SunLocation.
        /// </summary>
        private static double[,] taldetecSunlightAvgHourlyProbability_London;
        /// <summary>
        /// Static cache of the weather-file table. It is built on first read from whatever file
        /// ProjectDetails names at that moment, and later reads never re-import it.
        /// </summary>
        private static double[,] weatherDataSunlightAvgHourlyProbability;
        /// <summary>
        /// LatitudeRadian is derived here and not in the field setters, so changing Latitude later
        /// leaves it stale. SunlightDots starts empty so that callers can add to it straight away.
        /// </summary>
        public SunLocation(string location, double longitude, double latitude, double timezone)
        {
            Location = location;
            Latitude = latitude;
            Longitude = longitude;
            Timezone = timezone;
            LatitudeRadian = latitude.ToRadian();
            SunlightDots = new List<SunDot>();
        }
        public static SunLocation Create(LocationDetails locationInfo)
        {
            return new SunLocation(locationInfo.Location, locationInfo.Longitude, locationInfo.Latitude, locationInfo.Timezone);
        }
        /// <summary>
        /// Must run before GetSunpathColor, which indexes both SunpathPeaks and SunpathColors
        /// without null checks. The settings palette loses its first entry, so it needs at least
        /// seven colors for indices 0–5 to exist.
        /// </summary>
        public void InitSunpathMonthsAndLegendColors(int sunPathYear, bool halfYear = false)
        {
            Color[] colors = Settings.Settings.Instance.ConfigSection.Color.InitRainbowColors(false);
            SunpathColors = new Color[colors.Length - 1];
            for (int i = 0; i < SunpathColors.Length; i++) SunpathColors[i] = colors[i + 1];

            // Overwrites the default year. GetLocalDatetime then builds dates in this year.
            year = sunPathYear;
            // The first peak lies in the previous year, so the last days of that year fall into
            // band 0. The half-year form stops at peak 6, and the full-year form runs on to peak
            // 12.
            if (halfYear)
                SunpathPeaks = new DateTime[] { new DateTime(year - 1, 12, 21), new DateTime(year, 1, 21), new DateTime(year, 2, 21), new DateTime(year, 3, 21), new DateTime(year, 4, 21), new DateTime(year, 5, 21), new DateTime(year, 6, 22) };
            else
                SunpathPeaks = new DateTime[] { new DateTime(year - 1, 12, 21), new DateTime(year, 1, 21), new DateTime(year, 2, 21), new DateTime(year, 3, 21), new DateTime(year, 4, 21), new DateTime(year, 5, 21), new DateTime(year, 6, 22), new DateTime(year, 7, 21), new DateTime(year, 8, 21), new DateTime(year, 9, 21), new DateTime(year, 10, 21), new DateTime(year, 11, 21), new DateTime(year, 12, 21) };

            // Six labels, one for each color index. Each label pairs the rising and falling month
            // ranges that share a color in the 13-peak banding.
            SunpathMonths = new List<string> { "Dec21-Jan20\nNov20-Dec21", "Jan21-Feb20\nOct20-Nov21", "Feb21-Mar20\nSep20-Oct21", "Mar21-Apr20\nAug20-Sep21", "Apr21-May20\nJuly20-Aug21", "May21-Jun21\nJun21-July21" };
        }
        /// <summary>
        /// Picks a legend color by finding the half-open interval [peak i, peak i+1) that holds the
        /// time. With 13 peaks, interval k and interval 11−k share color k, which mirrors the year
        /// around peak 6. For example, a time between peaks 8 and 9 returns color 3, the same as a
        /// time between peaks 3 and 4.
        /// </summary>
        public Color GetSunpathColor(DateTime time)
        {
            // Half-year mode: intervals map one-to-one onto colors 0–5. Any time at or after peak
            // 6 matches none of them.
            if (SunpathPeaks.Length == 7)
            {
                if (time >= SunpathPeaks[0] && time < SunpathPeaks[1])
                    return SunpathColors[0];
                if (time >= SunpathPeaks[1] && time < SunpathPeaks[2])
                    return SunpathColors[1];
                if (time >= SunpathPeaks[2] && time < SunpathPeaks[3])
                    return SunpathColors[2];
                if (time >= SunpathPeaks[3] && time < SunpathPeaks[4])
                    return SunpathColors[3];
                if (time >= SunpathPeaks[4] && time < SunpathPeaks[5])
                    return SunpathColors[4];
                if (time >= SunpathPeaks[5] && time < SunpathPeaks[6])
                    return SunpathColors[5];
            }
            else
            {

                if ((time >= SunpathPeaks[0] && time < SunpathPeaks[1]) || (time >= SunpathPeaks[11] && time < SunpathPeaks[12]))
                    return SunpathColors[0];
                if ((time >= SunpathPeaks[1] && time < SunpathPeaks[2]) || (time >= SunpathPeaks[10] && time < SunpathPeaks[11]))
                    return SunpathColors[1];
                if ((time >= SunpathPeaks[2] && time < SunpathPeaks[3]) || (time >= SunpathPeaks[9] && time < SunpathPeaks[10]))
                    return SunpathColors[2];
                if ((time >= SunpathPeaks[3] && time < SunpathPeaks[4]) || (time >= SunpathPeaks[8] && time < SunpathPeaks[9]))
                    return SunpathColors[3];
                if ((time >= SunpathPeaks[4] && time < SunpathPeaks[5]) || (time >= SunpathPeaks[7] && time < SunpathPeaks[8]))
                    return SunpathColors[4];
                // The two intervals on either side of peak 6 both take color 5, so the middle of
                // the year forms one band.
                if ((time >= SunpathPeaks[5] && time < SunpathPeaks[6]) || (time >= SunpathPeaks[6] && time < SunpathPeaks[7]))
                    return SunpathColors[5];
            }

            // Reached for times before peak 0 or at or after the last peak.
            return Color.Black;
        }
        /// <summary>
        /// Scales a fixed luminance by a factor that depends only on sunpos.Z, with Z clamped to at
        /// least 0.16. Worked numbers: Z = 1 gives factor 1.0 and about 7.21e6, since 1.5e9 / 208 ≈
        /// 7.21e6. Any Z ≤ 0.16 gives factor 1.147 − 0.919 = 0.228.
        /// </summary>
        public static double GetSolarRadiance(LightVector sunpos)
        {
            double relSkyLum = 1.147 - 0.147 / (sunpos.Z > 0.16 ? sunpos.Z : 0.16);
            return 1.5e9 / SUNEFFICACY * relSkyLum;
            //This approximate value is good enough to give a relative value for the Sun luminance, 
            //and can be used to calculate the direct sunlight, but is not appropriate for glare - 
            //as we have already incorporated the sunlight in another addin
        }
        /// <summary>
        /// Sets all solar fields for one local time, using a day angle zeroed at day 81. The
        /// latitude argument is in degrees, and the instance's own Latitude is not used. Below the
        /// horizon, the three radiance fields keep 0.05.
        /// </summary>
        public LightVector CalcSolarPositionAndIrradiance(double longitude, double latitude, double timezone, DateTime localDateTime, Helper.SkyType skytype)
        {
            latitude = latitude.ToRadian();
            int n = localDateTime.DayOfYear;
            // Day angle in radians. At n = 81 it is 0, which makes the declination 0 and EoT_min
            // equal to −7.53 + albda.
            double B0 = ((360.0 / 365.0) * (n - 81)).ToRadian();
            // Minutes of offset between the site's meridian and its time-zone meridian, at 4
            // minutes per degree. Longitude 0 in zone +1 gives −60.
            double albda = 4 * (longitude - timezone * 15);
            // Equation of time plus the meridian offset. On day 81 in zone +1 at longitude 0,
            // 13:00 local becomes about 11:52:28 solar.
            double EoT_min = 9.87 * Math.Sin(2 * B0) - 7.53 * Math.Cos(B0) - 1.5 * Math.Sin(B0) + albda;
            SolarTime = localDateTime.AddMinutes(EoT_min);
            double lau, dm, dr, Altitude, Azimuth, dr1, a1;
            double t_sunrad = 2.45;

            //Solar hour angle (θ)
            TimeSpan ts = new DateTime(SolarTime.Year, SolarTime.Month, SolarTime.Day, 12, 0, 0) - SolarTime;

            // Hour angle: minutes from solar time to noon, divided by 4 to get degrees. It is
            // positive before noon, so 10:00 solar gives +30°.
            lau = (ts.TotalMinutes / 4.0).ToRadian();

            //Solar declination (σ)
            dm = 23.45 * Math.Sin(B0);
            // Declination in radians, between −23.45° and +23.45°.
            dr = dm.ToRadian();

            // Solar altitude (αs) 
            Altitude = Math.Asin(Math.Cos(latitude) * Math.Cos(dr) * Math.Cos(lau) + Math.Sin(latitude) * Math.Sin(dr));
            // Altitude from the usual spherical relation of latitude, declination and hour angle.
            SolarAltitude = Altitude;

            // solar azimuth (ξ)
            dr1 = (Math.PI / 2) - Altitude;
            // Cosine of the azimuth from the zenith distance dr1. It is not clamped, so rounding
            // can push it outside [−1, 1], in which case Acos returns NaN.
            a1 = -((Math.Sin(latitude) * Math.Cos(dr1) - Math.Sin(dr)) / (Math.Cos(latitude) * Math.Sin(dr1)));
            // Afternoon (lau < 0) gives π − acos(a1), and morning gives its negative. The result
            // lies in [−π, π].
            Azimuth = lau < 0 ? Math.PI - Math.Acos(a1) : -(Math.PI - Math.Acos(a1));
            SolarAzimuth = Azimuth;

            double AzimTrue = 4.71238898038469;
            // 4.71238898038469 is 3π/2. The ray direction is built from 3π/2 minus the azimuth,
            // together with the altitude.
            SolarPosition = LightRay.CreateRay(LightVector.Zero, AzimTrue - Azimuth, Altitude).Dir;

            // irradiance (GDir)
            SunNormalIrradiance = SunRadiance = ZenithRadiance = 0.05;
            if (SolarAltitude > 0)
            {
                // Normal irradiance follows a yearly ±3.3% cosine and an exponential air-mass
                // loss. At an altitude of 30°, sin = 0.5, so the loss factor is exp(−0.42) ≈
                // 0.657.
                SunNormalIrradiance = 1380 * (1 + 0.033 * Math.Cos((360 * n / 365.0).ToRadian())) * Math.Exp(-0.21 / Math.Sin(Altitude));
                // Needs the SolarPosition just set above, because it reads that vector's Z.
                SunRadiance = GetSolarRadiance(SolarPosition);

                double sunAngularDiameter = 0.2665.ToRadian();
                double sunArea = 2 * Math.PI * (1 - Math.Cos(sunAngularDiameter));
                double SunRadSmall = SunNormalIrradiance / sunArea;

                // Clear and intermediate skies share the linear altitude form. Every other sky
                // type, UNIFORM included, takes the overcast tangent form.
                if (skytype == Helper.SkyType.Clear || skytype == Helper.SkyType.Intermediate)
                    ZenithRadiance = 8.6 * SolarAltitude + 0.123;
                else //Overcast
                    ZenithRadiance = (1.376 * t_sunrad - 1.81) * Math.Tan(SolarAltitude) + 0.38;

                ZenithRadiance *= 4.926108374384237; //Convert WM2 into klux
            }
            return SolarPosition;
        }
        /// <summary>
        /// Inverts the forward calculation: from a sun direction (haSolar, vaSolar in radians) it
        /// estimates the local date and time in the year held by the year field. It returns
        /// DateTime.MinValue when either inverse trig argument leaves [−1, 1], so callers must test
        /// for that value.
        /// </summary>
        public DateTime GetLocalDatetime(double haSolar, double vaSolar)
        {
            double latitude = LatitudeRadian;
            double Azimuth = (Math.PI / 2) - vaSolar;
            // Spherical relation combining the site latitude with the two input angles. Its
            // arcsine is used below as the declination.
            double a2 = Math.Cos(Math.PI - haSolar) * Math.Cos(latitude) * Math.Sin(Azimuth) + Math.Sin(latitude) * Math.Cos(Azimuth);
            double Altitude = Math.Asin(a2);
            double a3 = (Math.Sin(vaSolar) - Math.Sin(latitude) * a2) / (Math.Cos(latitude) * Math.Cos(Altitude));

            //check for arc cos bounds!
            if (Math.Abs(a3) > 1)
                return DateTime.MinValue;
            // Acos gives a value in [0, π]. The sign is restored from haSolar on the next line.
            double lau = Math.Acos(a3);
            if (haSolar < 0) lau *= -1;
            // Undoes dm = 23.45·sin(B0) from the forward method to recover sin(B0).
            double sinB0 = Altitude / 23.45.ToRadian();

            //check for arc sin bounds!
            if (Math.Abs(sinB0) > 1)
                return DateTime.MinValue;

            double B0 = Math.Asin(sinB0);
            // Undoes B0 = (360/365)(n − 81) degrees. Asin limits B0 to ±π/2, so the day lies
            // between about −10 and 172, and B0 = 0 maps to day 81. Round keeps one decimal, and
            // the int cast then drops the fraction.
            int dayOfYear = (int)Math.Round(B0 / ((360.0 / 365.0).ToRadian()) + 81, 1);
            // Day offsets below 1 move into the previous year through AddDays.
            DateTime dt_jan1 = new DateTime(year, 1, 1).AddDays(dayOfYear - 1);
            DateTime solTime = new DateTime(dt_jan1.Year, dt_jan1.Month, dt_jan1.Day, 12, 0, 0);
            // Four minutes per degree of hour angle. Positive lau moves the time after noon.
            solTime = solTime.AddMinutes(4 * lau.ToDegree());
            double EoT_min = 9.87 * Math.Sin(2 * B0) - 7.53 * Math.Cos(B0) - 1.5 * Math.Sin(B0);
            double albda = 4 * (Longitude - Timezone * 15);
            // Removes the equation of time and the meridian offset, which turns solar time back
            // into local time.
            return solTime.AddMinutes(-(EoT_min + albda));
        }
        /// <summary>
        /// Same outputs as CalcSolarPositionAndIrradiance, but it builds the hour angle from the
        /// time since noon and measures azimuth from 0 to 2π.
        /// </summary>
        public LightVector CalcSolarPositionAndIrradianceWebsite(double longitude, double latitude, double timezone, DateTime localDateTime, Helper.SkyType skytype)
        {
            //https://www.satellite-calculations.com/Satcom/sunangcalc.htm
            latitude = latitude.ToRadian();
            int n = localDateTime.DayOfYear;

            double B0 = ((360.0 / 365.0) * (n - 81)).ToRadian();
            double EoT_min = (9.87 * Math.Sin(2 * B0) - 7.53 * Math.Cos(B0) - 1.5 * Math.Sin(B0));
            double tz_Degree = 15 * timezone;
            // Meridian offset and equation of time are added together here. SolarTime gets the
            // full shift in one step.
            double albda = 4 * (longitude - tz_Degree) + EoT_min;

            SolarTime = localDateTime.AddMinutes(albda); //This adds in the EOT again!

            DateTime solartime_midday = new DateTime(SolarTime.Year, SolarTime.Month, SolarTime.Day, 12, 0, 0);
            // 0.25 degrees per minute. For example, 10:00 solar is −120 minutes, which gives TSV =
            // −30°.
            double rate_of_change = 360.0 / 1440;
            double TSV;

            TimeSpan dif = SolarTime - solartime_midday;
            TSV = rate_of_change * dif.TotalMinutes;
            double hra = TSV.ToRadian();

            double Decl = 23.45 * Math.Sin(B0);
            double delta = Decl.ToRadian();

            //Calculate angle of elevation of sun ABOVE the horizon (Altitude)
            double xa = Math.Sin(delta) * Math.Sin(latitude) +
                        Math.Cos(delta) * Math.Cos(latitude) * Math.Cos(hra);
            // Asin keeps the altitude in [−π/2, π/2].
            double Altitude = Math.Asin(xa);
            SolarAltitude = Altitude;

            double Az_A = (Math.Sin(delta) * Math.Cos(latitude) - Math.Cos(delta) * Math.Sin(latitude) * Math.Cos(hra)) / Math.Cos(Altitude);
            // Mornings (TSV < 0) take acos directly, and afternoons take 2π − acos, so the azimuth
            // spans [0, 2π].
            double Azimuth = TSV < 0 ? Math.Acos(Az_A) : 2 * Math.PI - Math.Acos(Az_A);

            SolarAzimuth = Azimuth;
            //Convert so that azimuth = 90 - Azimuth, which is the angle measured from the true north
            double AzimTrue = 1.5707963267948966 - Azimuth;

            // One addition is enough, because π/2 minus an azimuth in [0, 2π] is never below
            // −3π/2.
            if (AzimTrue < 0) AzimTrue = AzimTrue + 2 * Math.PI;

            //Solar Position Vector
            SolarPosition = LightRay.CreateRay(LightVector.Zero, AzimTrue, Altitude).Dir;

            //Now get Diffuse Irradiance

            double extra_terrestrial_solar_radiation = 2.45;//This value can make a big difference to the solution.
            // Defaults kept when the sun is below the horizon.
            SunRadiance = SunNormalIrradiance = ZenithRadiance = 0.05;
            if (SolarAltitude > 0)
            {
                // xa equals sin(Altitude) here, so it plays the same role as Math.Sin(Altitude) in
                // the first variant.
                SunNormalIrradiance = 1380 * (1 + 0.033 * Math.Cos(360 * n / 365.0)) * Math.Exp(-0.21 / xa);
                SunRadiance = GetSolarRadiance(SolarPosition);
                if (skytype == Helper.SkyType.Clear || skytype == Helper.SkyType.Intermediate)
                    ZenithRadiance = 8.6 * SolarAltitude + 0.123;
                else //Overcast
                    ZenithRadiance = (1.376 * extra_terrestrial_solar_radiation - 1.81) * Math.Tan(SolarAltitude) + 0.38;
                ZenithRadiance *= 4.926108374384237; //Convert WM2 into klux
            }

            return SolarPosition;
        }
        /// <summary>
        /// Third variant. It re-expresses longitude and time zone, computes the equation of time
        /// with a Fourier series, and uses a declination based on 284 + n. The outputs go into the
        /// same fields as the other two variants.
        /// </summary>
        public LightVector CalcSolarPositionAndIrradianceSGHAT(double longitude, double latitude, double timezone, DateTime localDateTime, Helper.SkyType skytype)
        {
            //http://solardat.uoregon.edu/SunChartAlgorithms.html
            //https://www.e-education.psu.edu/eme812/node/704 (with extra EOT correction)

            if (timezone < 0)
            {
                //need opposite as matlab here! -1 * lg=1 and -1 * tz=1.255
                longitude = longitude * -1;
                // A negative zone flips both signs. Longitude −75 in zone −5 becomes 75 and 5, and
                // albda comes out as 4·(75 − 75) = 0.
                timezone = timezone * -1;
            }
            else
            {
                // Non-negative zones are mirrored. Longitude 10 in zone +1 becomes 350 and 23, and
                // albda comes out as 4·(345 − 350) = −20, matching 4·(10 − 15) in the other
                // variants.
                longitude = 360 - longitude;
                timezone = 24 - timezone;
            }
            latitude = latitude.ToRadian();
            int n = localDateTime.DayOfYear;
            // This day angle starts at n − 1, not n − 81, to suit the series below.
            double B0 = ((360.0 / 365.0) * (n - 1)).ToRadian();
            double dangle = 2 * Math.PI * (n - 1) / 365;
            // The series result is in radians of time angle. The factor 229.2 turns it into
            // minutes.
            double EoT_min = 229.2 * (0.000075 + 0.001868 * Math.Cos(B0) - 0.032077 * Math.Sin(B0) - 0.014615 * Math.Cos(2 * B0) - 0.04089 * Math.Sin(2 * B0));
            double tz_Degree = 15 * timezone;
            // The subtraction order is the reverse of the other variants, to match the mirrored
            // inputs above.
            double albda = 4 * (tz_Degree - longitude) + EoT_min;
            SolarTime = localDateTime.AddMinutes(albda); //This adds in the EOT again!

            DateTime solartime_midday = new DateTime(SolarTime.Year, SolarTime.Month, SolarTime.Day, 12, 0, 0);

            double rate_of_change = 360.0 / 1440;
            double TSV;

            TimeSpan dif = SolarTime - solartime_midday;
            // 0.25 degrees per minute from solar noon. It is negative in the morning.
            TSV = rate_of_change * (dif.TotalMinutes);
            double hour_angle = TSV.ToRadian();

            //Calculate solar declination
            double dn1 = 360 * (284 + n) / 365;
            double dn = dn1.ToRadian();
            double Decl = 23.45 * Math.Sin(dn);
            double delta = Decl.ToRadian();

            // Cosine of the zenith angle, which equals sin(altitude). The irradiance formula below
            // uses it.
            double xcos_Angle_a = Math.Cos(latitude) * Math.Cos(delta) * Math.Cos(hour_angle) + Math.Sin(latitude) * Math.Sin(delta);

            //Zenith angle of the sun
            double xl_angle_a = Math.Acos(Math.Cos(latitude) * Math.Cos(delta) * Math.Cos(hour_angle) + Math.Sin(latitude) * Math.Sin(delta));

            //Angle of solar elevation above the horizon (90 - the zenith angle)
            SolarAltitude = (Math.PI / 2) - xl_angle_a;

            // Cosine of the azimuth from the zenith angle. The division goes to zero when the sun
            // is exactly at the zenith.
            double Az_A = (Math.Cos(xl_angle_a) * Math.Sin(latitude) - Math.Sin(delta)) / (Math.Sin(xl_angle_a) * Math.Cos(latitude));

            // Morning gives a negative azimuth and afternoon a positive one, so the range is [−π,
            // π].
            double Azimuth = TSV < 0 ? Math.Acos(Az_A) * -1 : Math.Acos(Az_A);

            SolarAzimuth = Azimuth;

            // Converts the azimuth into the angle that LightRay.CreateRay expects, as in the first
            // variant.
            double sinAzimuth = 3 * Math.PI / 2 - SolarAzimuth;
            SolarPosition = LightRay.CreateRay(LightVector.Zero, sinAzimuth, SolarAltitude).Dir;

            double extra_terrestrial_solar_radiation = 2.45;//This value can make a big difference to the solution.
            // Defaults kept when the sun is below the horizon.
            SunRadiance = SunNormalIrradiance = ZenithRadiance = 0.05;
            if (SolarAltitude > 0)
            {
                SunNormalIrradiance = 1380 * (1 + 0.033 * Math.Cos(360 * n / 365.0)) * Math.Exp(-0.21 / xcos_Angle_a);
                SunRadiance = GetSolarRadiance(SolarPosition);
                if (skytype == Helper.SkyType.Clear || skytype == Helper.SkyType.Intermediate)
                    ZenithRadiance = 8.6 * SolarAltitude + 0.123;
                else //Overcast
                    ZenithRadiance = (1.376 * extra_terrestrial_solar_radiation - 1.81) * Math.Tan(SolarAltitude) + 0.38;
                ZenithRadiance *= 4.926108374384237; //Convert WM2 into klux
            }
            return SolarPosition;
        }
        /// <summary>
        /// Per month and hour, gives the share of weather records whose direct normal radiation is
        /// at least 120. Index it as [month − 1, hour].
        /// </summary>
        public double[,] SunlightAvgHourlyProbability
        {
            get
            {
                // Built only on the first successful read. The result is static, so it is shared
                // by all instances.
                if (weatherDataSunlightAvgHourlyProbability == null)
                {
                    // The file path is taken from the ProjectDetails singleton at first read, not
                    // from this instance.
                    WeatherData weatherdata = new EpwImporter().Import(ProjectDetails.Instance.WeatherFilePath, true);
                    // An empty file returns null and caches nothing, so the next read imports the
                    // file again.
                    if (weatherdata.Records.Count == 0) return null;

                    weatherDataSunlightAvgHourlyProbability = new double[12, 24];
                    for (int month = 1; month <= 12; month++)
                    {
                        for (int hour = 0; hour < 24; hour++)
                        {
                            var recs = from rec in weatherdata.Records
                                       where rec.Time.Month == month && rec.Time.Hour == hour
                                       select rec;
                            // Month and hour cells with no records stay 0.
                            if ((recs != null) && (recs.Count() > 0))
                            {
                                int count = 0;
                                foreach (WeatherDataRecord rec in recs)
                                    if (rec.DirectNormalRadiation >= 120)
                                        count++;
                                // For example, 10 qualifying records out of 31 give 10/31 ≈ 0.323.
                                weatherDataSunlightAvgHourlyProbability[month - 1, hour] = (double)count / recs.Count();
                            }
                        }
                    }
                }
                return weatherDataSunlightAvgHourlyProbability;
            }
        }
        public double[,] SunlightAvgHourlyProbability_TALDETEC_London
        {
            get
            {
                // Static and hard-coded. Indexed [month − 1, hour]. Any hour not set below stays
                // 0.
                if (taldetecSunlightAvgHourlyProbability_London == null)
                {
                    taldetecSunlightAvgHourlyProbability_London = new double[12, 24];
                    taldetecSunlightAvgHourlyProbability_London[0, 8] = 0.07;
                    taldetecSunlightAvgHourlyProbability_London[0, 9] = 0.22;
                    taldetecSunlightAvgHourlyProbability_London[0, 10] = 0.29;
                    taldetecSunlightAvgHourlyProbability_London[0, 11] = 0.29;
                    taldetecSunlightAvgHourlyProbability_London[0, 12] = 0.27;
                    taldetecSunlightAvgHourlyProbability_London[0, 13] = 0.23;
                    taldetecSunlightAvgHourlyProbability_London[0, 14] = 0.17;
                    taldetecSunlightAvgHourlyProbability_London[0, 15] = 0.03;

                    taldetecSunlightAvgHourlyProbability_London[1, 7] = 0.05;
                    taldetecSunlightAvgHourlyProbability_London[1, 8] = 0.21;
                    taldetecSunlightAvgHourlyProbability_London[1, 9] = 0.26;
                    taldetecSunlightAvgHourlyProbability_London[1, 10] = 0.28;
                    taldetecSunlightAvgHourlyProbability_London[1, 11] = 0.29;
                    taldetecSunlightAvgHourlyProbability_London[1, 12] = 0.29;
                    taldetecSunlightAvgHourlyProbability_London[1, 13] = 0.28;
                    taldetecSunlightAvgHourlyProbability_London[1, 14] = 0.24;
                    taldetecSunlightAvgHourlyProbability_London[1, 15] = 0.16;
                    taldetecSunlightAvgHourlyProbability_London[1, 16] = 0.04;

                    taldetecSunlightAvgHourlyProbability_London[2, 6] = 0.04;
                    taldetecSunlightAvgHourlyProbability_London[2, 7] = 0.24;
                    taldetecSunlightAvgHourlyProbability_London[2, 8] = 0.37;
                    taldetecSunlightAvgHourlyProbability_London[2, 9] = 0.42;
                    taldetecSunlightAvgHourlyProbability_London[2, 10] = 0.46;
                    taldetecSunlightAvgHourlyProbability_London[2, 11] = 0.46;
                    taldetecSunlightAvgHourlyProbability_London[2, 12] = 0.44;
                    taldetecSunlightAvgHourlyProbability_London[2, 13] = 0.4;
                    taldetecSunlightAvgHourlyProbability_London[2, 14] = 0.4;
                    taldetecSunlightAvgHourlyProbability_London[2, 15] = 0.34;
                    taldetecSunlightAvgHourlyProbability_London[2, 16] = 0.2;
                    taldetecSunlightAvgHourlyProbability_London[2, 17] = 0.03;

                    taldetecSunlightAvgHourlyProbability_London[3, 5] = 0.04;
                    taldetecSunlightAvgHourlyProbability_London[3, 6] = 0.21;
                    taldetecSunlightAvgHourlyProbability_London[3, 7] = 0.34;
                    taldetecSunlightAvgHourlyProbability_London[3, 8] = 0.38;
                    taldetecSunlightAvgHourlyProbability_London[3, 9] = 0.4;
                    taldetecSunlightAvgHourlyProbability_London[3, 10] = 0.42;
                    taldetecSunlightAvgHourlyProbability_London[3, 11] = 0.42;
                    taldetecSunlightAvgHourlyProbability_London[3, 12] = 0.44;
                    taldetecSunlightAvgHourlyProbability_London[3, 13] = 0.42;
                    taldetecSunlightAvgHourlyProbability_London[3, 14] = 0.37;
                    taldetecSunlightAvgHourlyProbability_London[3, 15] = 0.34;
                    taldetecSunlightAvgHourlyProbability_London[3, 16] = 0.3;
                    taldetecSunlightAvgHourlyProbability_London[3, 17] = 0.21;
                    taldetecSunlightAvgHourlyProbability_London[3, 18] = 0.04;

                    taldetecSunlightAvgHourlyProbability_London[4, 4] = 0.03;
                    taldetecSunlightAvgHourlyProbability_London[4, 5] = 0.27;
                    taldetecSunlightAvgHourlyProbability_London[4, 6] = 0.42;
                    taldetecSunlightAvgHourlyProbability_London[4, 7] = 0.48;
                    taldetecSunlightAvgHourlyProbability_London[4, 8] = 0.52;
                    taldetecSunlightAvgHourlyProbability_London[4, 9] = 0.53;
                    taldetecSunlightAvgHourlyProbability_London[4, 10] = 0.51;
                    taldetecSunlightAvgHourlyProbability_London[4, 11] = 0.51;
                    taldetecSunlightAvgHourlyProbability_London[4, 12] = 0.5;
                    taldetecSunlightAvgHourlyProbability_London[4, 13] = 0.48;
                    taldetecSunlightAvgHourlyProbability_London[4, 14] = 0.46;
                    taldetecSunlightAvgHourlyProbability_London[4, 15] = 0.43;
                    taldetecSunlightAvgHourlyProbability_London[4, 16] = 0.41;
                    taldetecSunlightAvgHourlyProbability_London[4, 17] = 0.39;
                    taldetecSunlightAvgHourlyProbability_London[4, 18] = 0.24;
                    taldetecSunlightAvgHourlyProbability_London[4, 19] = 0.02;

                    taldetecSunlightAvgHourlyProbability_London[5, 4] = 0.12;
                    taldetecSunlightAvgHourlyProbability_London[5, 5] = 0.36;
                    taldetecSunlightAvgHourlyProbability_London[5, 6] = 0.44;
                    taldetecSunlightAvgHourlyProbability_London[5, 7] = 0.5;
                    taldetecSunlightAvgHourlyProbability_London[5, 8] = 0.54;
                    taldetecSunlightAvgHourlyProbability_London[5, 9] = 0.56;
                    taldetecSunlightAvgHourlyProbability_London[5, 10] = 0.55;
                    taldetecSunlightAvgHourlyProbability_London[5, 11] = 0.54;
                    taldetecSunlightAvgHourlyProbability_London[5, 12] = 0.54;
                    taldetecSunlightAvgHourlyProbability_London[5, 13] = 0.52;
                    taldetecSunlightAvgHourlyProbability_London[5, 14] = 0.51;
                    taldetecSunlightAvgHourlyProbability_London[5, 15] = 0.49;
                    taldetecSunlightAvgHourlyProbability_London[5, 16] = 0.45;
                    taldetecSunlightAvgHourlyProbability_London[5, 17] = 0.42;
                    taldetecSunlightAvgHourlyProbability_London[5, 18] = 0.37;
                    taldetecSunlightAvgHourlyProbability_London[5, 19] = 0.14;

                    taldetecSunlightAvgHourlyProbability_London[6, 4] = 0.07;
                    taldetecSunlightAvgHourlyProbability_London[6, 5] = 0.28;
                    taldetecSunlightAvgHourlyProbability_London[6, 6] = 0.39;
                    taldetecSunlightAvgHourlyProbability_London[6, 7] = 0.46;
                    taldetecSunlightAvgHourlyProbability_London[6, 8] = 0.48;
                    taldetecSunlightAvgHourlyProbability_London[6, 9] = 0.5;
                    taldetecSunlightAvgHourlyProbability_London[6, 10] = 0.49;
                    taldetecSunlightAvgHourlyProbability_London[6, 11] = 0.46;
                    taldetecSunlightAvgHourlyProbability_London[6, 12] = 0.47;
                    taldetecSunlightAvgHourlyProbability_London[6, 13] = 0.43;
                    taldetecSunlightAvgHourlyProbability_London[6, 14] = 0.43;
                    taldetecSunlightAvgHourlyProbability_London[6, 15] = 0.41;
                    taldetecSunlightAvgHourlyProbability_London[6, 16] = 0.4;
                    taldetecSunlightAvgHourlyProbability_London[6, 17] = 0.36;
                    taldetecSunlightAvgHourlyProbability_London[6, 18] = 0.29;
                    taldetecSunlightAvgHourlyProbability_London[6, 19] = 0.05;

                    taldetecSunlightAvgHourlyProbability_London[7, 4] = 0.01;
                    taldetecSunlightAvgHourlyProbability_London[7, 5] = 0.18;
                    taldetecSunlightAvgHourlyProbability_London[7, 6] = 0.37;
                    taldetecSunlightAvgHourlyProbability_London[7, 7] = 0.45;
                    taldetecSunlightAvgHourlyProbability_London[7, 8] = 0.48;
                    taldetecSunlightAvgHourlyProbability_London[7, 9] = 0.51;
                    taldetecSunlightAvgHourlyProbability_London[7, 10] = 0.52;
                    taldetecSunlightAvgHourlyProbability_London[7, 11] = 0.52;
                    taldetecSunlightAvgHourlyProbability_London[7, 12] = 0.52;
                    taldetecSunlightAvgHourlyProbability_London[7, 13] = 0.5;
                    taldetecSunlightAvgHourlyProbability_London[7, 14] = 0.48;
                    taldetecSunlightAvgHourlyProbability_London[7, 15] = 0.45;
                    taldetecSunlightAvgHourlyProbability_London[7, 16] = 0.4;
                    taldetecSunlightAvgHourlyProbability_London[7, 17] = 0.3;
                    taldetecSunlightAvgHourlyProbability_London[7, 18] = 0.13;

                    taldetecSunlightAvgHourlyProbability_London[8, 6] = 0.13;
                    taldetecSunlightAvgHourlyProbability_London[8, 7] = 0.35;
                    taldetecSunlightAvgHourlyProbability_London[8, 8] = 0.46;
                    taldetecSunlightAvgHourlyProbability_London[8, 9] = 0.52;
                    taldetecSunlightAvgHourlyProbability_London[8, 10] = 0.55;
                    taldetecSunlightAvgHourlyProbability_London[8, 11] = 0.55;
                    taldetecSunlightAvgHourlyProbability_London[8, 12] = 0.52;
                    taldetecSunlightAvgHourlyProbability_London[8, 13] = 0.51;
                    taldetecSunlightAvgHourlyProbability_London[8, 14] = 0.49;
                    taldetecSunlightAvgHourlyProbability_London[8, 15] = 0.47;
                    taldetecSunlightAvgHourlyProbability_London[8, 16] = 0.38;
                    taldetecSunlightAvgHourlyProbability_London[8, 17] = 0.13;
                    taldetecSunlightAvgHourlyProbability_London[8, 18] = 0.01;

                    taldetecSunlightAvgHourlyProbability_London[9, 7] = 0.15;
                    taldetecSunlightAvgHourlyProbability_London[9, 8] = 0.33;
                    taldetecSunlightAvgHourlyProbability_London[9, 9] = 0.4;
                    taldetecSunlightAvgHourlyProbability_London[9, 10] = 0.45;
                    taldetecSunlightAvgHourlyProbability_London[9, 11] = 0.45;
                    taldetecSunlightAvgHourlyProbability_London[9, 12] = 0.47;
                    taldetecSunlightAvgHourlyProbability_London[9, 13] = 0.44;
                    taldetecSunlightAvgHourlyProbability_London[9, 14] = 0.38;
                    taldetecSunlightAvgHourlyProbability_London[9, 15] = 0.32;
                    taldetecSunlightAvgHourlyProbability_London[9, 16] = 0.14;

                    taldetecSunlightAvgHourlyProbability_London[10, 7] = 0.01;
                    taldetecSunlightAvgHourlyProbability_London[10, 8] = 0.14;
                    taldetecSunlightAvgHourlyProbability_London[10, 9] = 0.25;
                    taldetecSunlightAvgHourlyProbability_London[10, 10] = 0.29;
                    taldetecSunlightAvgHourlyProbability_London[10, 11] = 0.31;
                    taldetecSunlightAvgHourlyProbability_London[10, 12] = 0.3;
                    taldetecSunlightAvgHourlyProbability_London[10, 13] = 0.27;
                    taldetecSunlightAvgHourlyProbability_London[10, 14] = 0.24;
                    taldetecSunlightAvgHourlyProbability_London[10, 15] = 0.13;

                    taldetecSunlightAvgHourlyProbability_London[11, 8] = 0.03;
                    taldetecSunlightAvgHourlyProbability_London[11, 9] = 0.17;
                    taldetecSunlightAvgHourlyProbability_London[11, 10] = 0.23;
                    taldetecSunlightAvgHourlyProbability_London[11, 11] = 0.26;
                    taldetecSunlightAvgHourlyProbability_London[11, 12] = 0.28;
                    taldetecSunlightAvgHourlyProbability_London[11, 13] = 0.28;
                    taldetecSunlightAvgHourlyProbability_London[11, 14] = 0.19;
                    taldetecSunlightAvgHourlyProbability_London[11, 15] = 0.02;
                }
                return taldetecSunlightAvgHourlyProbability_London;
            }
        }
        /// <summary>
        /// Writes the table transposed: 24 lines, one per hour, each holding the 12 month values.
        /// Every value is followed by a comma, so each line ends with one. Weights must be at least
        /// [12, 24].
        /// </summary>
        public void WriteGlareWeights(string filepath, double[,] weights)
        {
            List<string> lines = new List<string>();
            for (int h = 0; h < 24; h++)
            {
                string val = "";
                for (int m = 0; m < 12; m++)
                    val += weights[m, h] + ",";

                lines.Add(val);
            }
            // File.WriteAllLines creates the file, or replaces it if it already exists.
            File.WriteAllLines(filepath, lines);
        }
        /// <summary>
        /// Steps from min to max inclusive in minutesInterval minutes, producing one dot per step.
        /// The interval must be positive, or the loop never reaches max. Non-Academic products take
        /// positions from the sun-position service. Academic uses CalcSolarPositionAndIrradiance,
        /// which overwrites this instance's solar fields.
        /// </summary>
        public List<SunDot> LoadSunPathDots(DateTime min, DateTime max, int minutesInterval, bool ignoreSunsBelowHorizon = false, int hrMin = -1, int hrMax = -1)
        {
            SunposClient sc = null;
            // The service is connected once, before the loop, and released after it.
            if (Helper.GetProductName() != Helper.Product.Academic)
            {
                sc = new SunposClient();
                sc.ConnectToSunposService();
            }

            //sunpath dots
            List<SunDot> sunpathDots = new List<SunDot>();

            //dot vals
            int hour = 0;
            int minute = 0;
            int second = 0;
            // Fixed arguments forwarded to the service on every call. The internal calculation
            // ignores them.
            float dUT = 67.0f;
            float elevation = 0f;
            float pressure = 1015F;
            float temperature = 20F;
            float sloceangle = 0F;
            float sloceaz = 0F;
            float refrac = 0.5667f;
            int sbg = 0;
            double El = 0;
            double Az = 0;
            double Ha = 0;
            double sunclang1, sunrig1, sunclhour1, sunalt1, wx, az;
            // The service takes single-precision site values, so these are converted once, outside
            // the loop.
            float timezone = Convert.ToSingle(Timezone);
            float lg = Convert.ToSingle(Longitude);
            float lt = Convert.ToSingle(Latitude);

            for (DateTime time = min; time <= max; time = time.AddMinutes(minutesInterval))
            {
                Az = 0;
                Ha = 0;
                El = 0;
                sunclang1 = 0;
                sunrig1 = 0;
                sunclhour1 = 0;
                sunalt1 = 0;
                hour = time.Hour;
                minute = time.Minute;

                // The two branches produce wx and az in radians.
                if (sc != null)
                {
                    sc.CallSunPosService(time.Year, time.Month, time.Day, hour, minute, second, dUT, timezone, lg, lt, elevation, pressure, temperature, sloceangle, sloceaz, refrac, sbg, ref El, ref Az, ref Ha, ref sunclang1, ref sunrig1, ref sunclhour1, ref sunalt1);
                    wx = El;
                    // Here wx is 90 minus the returned El, converted to radians. In the internal
                    // branch, wx is the altitude itself.
                    wx = 90.0 - wx;
                    wx = wx.ToRadian();
                    // The two loops leave az in (0, 360]. For example, −20 becomes 340, 100 stays
                    // 100, and 0 becomes 360.
                    az = Az;
                    while (az < 360.0) az += 360.0;
                    while (az > 360.0) az -= 360.0;
                    az = az.ToRadian();
                }
                else
                {
                    // The sky type only affects ZenithRadiance, which is not read here.
                    CalcSolarPositionAndIrradiance(Longitude, Latitude, Timezone, time, Helper.SkyType.UNIFORM);
                    // Shifts the [−π, π] azimuth into [0, 2π).
                    while (SolarAzimuth < 0)
                        SolarAzimuth += (2 * Math.PI);

                    wx = SolarAltitude;
                    az = SolarAzimuth;

                }

                // Dots with wx below 0 are dropped only when ignoreSunsBelowHorizon is set.
                if (!ignoreSunsBelowHorizon || !(wx < 0))
                {
                    // The hour window applies only when 0 ≤ hrMin < hrMax and hrMax > 0, and it
                    // includes both ends. With 8 and 16, hour 16 is kept and hour 17 is skipped.
                    // The continue still advances time.
                    if (hrMin >= 0 && hrMax > 0 && hrMin < hrMax && (hour < hrMin || hour > hrMax))
                        continue;

                    // Every dot gets the "SummerDot" label, whatever its date.
                    SunDot dot1 = new SunDot("SummerDot", az, wx);
                    dot1.Hour = hour;
                    dot1.Min = minute;
                    dot1.SolarTime = time;

                    sunpathDots.Add(dot1);
                }
            }

            // Null in the Academic branch, so the call only happens when a service was connected.
            sc?.KillService();
            return sunpathDots;
        }
        /// <summary>
        /// Replaces SunlightDots and Location from a weather file. It adds one dot per record whose
        /// direct normal radiation is above the threshold, labelled summer or winter by date. A
        /// missing file only logs, and leaves the existing dots and Location unchanged. Longitude
        /// and Latitude are not updated from the file.
        /// </summary>
        public void LoadSunlightDots_WeatherFile(string weatherFilePath, double directIrradFactor = 120)
        {
            try
            {
                if (File.Exists(weatherFilePath))
                {
                    EpwImporter importer = new EpwImporter();

                    WeatherData weatherData = importer.Import(weatherFilePath, true);
                    // Cleared only once the import has succeeded, so a failed import keeps the
                    // previous dots.
                    SunlightDots = new List<SunDot>();
                    Location = weatherData.LocationInfo.Location;

                    double azimth360 = 2 * Math.PI; //6.2831853071795862 radIANS =(360DEG) 
                    foreach (WeatherDataRecord wd in weatherData.Records)
                    {
                        // Strictly greater than the threshold. A record exactly at 120 is
                        // excluded, unlike the ≥ 120 test in SunlightAvgHourlyProbability.
                        if (wd.DirectNormalRadiation > directIrradFactor)
                        {
                            // A record's hour ends at the next whole hour (wd.Time is its start); its sun stands at the middle.
                            CalcSolarPositionAndIrradiance(weatherData.LocationInfo.Longitude, weatherData.LocationInfo.Latitude, weatherData.LocationInfo.Timezone, wd.Time.AddMinutes(30), Helper.SkyType.UNIFORM);

                            // Both boundaries are built from the record's own year, so the summer
                            // and winter split repeats for each year in a file that spans several.
                            DateTime summerpeak = new DateTime(wd.Time.Year, 3, 21, 23, 59, 59);
                            DateTime nextwinterpeak = new DateTime(wd.Time.Year, 9, 21);

                            // Moves the [−π, π] azimuth from the first variant into [0, 2π).
                            while (SolarAzimuth < 0)
                                SolarAzimuth += azimth360;

                            // The record's start time, not the mid-hour time used for the
                            // position, decides the label. Both boundaries are exclusive.
                            if (wd.Time > summerpeak && wd.Time < nextwinterpeak)
                            {
                                SunDot Sunpath_sundot = new SunDot("SummerDot", SolarAzimuth, SolarAltitude);
                                SunlightDots.Add(Sunpath_sundot);
                            }
                            else
                            {
                                SunDot Sunpath_sundot = new SunDot("WinterDot", SolarAzimuth, SolarAltitude);
                                SunlightDots.Add(Sunpath_sundot);
                            }
                        }
                    }
                }
                else
                    Helper.Logger.Log("No Weather file loaded.");
            }
            catch (Exception ex)
            {
                // The exception is logged and then thrown on to the caller.
                Helper.Logger.Log(ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// Reads comma-separated lines. The first field becomes the dot's name, and the second and
        /// third become az and wx. Lines with fewer than three fields are skipped. A missing file
        /// only logs, and leaves SunlightDots unchanged.
        /// </summary>
        public void LoadAPSHSunPositions_txtFile(string txtFilepath)
        {
            if (File.Exists(txtFilepath))
            {
                StreamReader sr = null;
                try
                {
                    string data = string.Empty;
                    sr = File.OpenText(txtFilepath);
                    // Existing dots are dropped before reading. If a later line fails to parse,
                    // the list holds only the lines read before it.
                    SunlightDots = new List<SunDot>();//clear existing first

                    while ((data = sr.ReadLine()) != null)
                    {
                        string[] elements = data.Split(',');

                        //09/06/2008 14:54:00
                        if (elements.Length > 2)
                        {
                            double az = Convert.ToDouble(elements[1]);
                            double wx = Convert.ToDouble(elements[2]);
                            SunDot sd = new SunDot(elements[0], az, wx);
                            SunlightDots.Add(sd);
                        }
                    }

                }
                catch (Exception ex)
                {
                    Helper.Logger.Log(ex.Message);
                    throw ex;
                }
                finally
                {
                    // Runs on success and on failure, so the file is always closed.
                    if (sr != null) sr.Close();
                }
            }
            else
            {
                Helper.Logger.Log("Sunposition text file doesn't exist " + txtFilepath);
            }
        }
        /// <summary>
        /// Chooses the loader. The weather path needs an EPW file, and the other path needs the
        /// comma-separated text format. Location is logged before loading, so the log shows the old
        /// name if the weather file changes it.
        /// </summary>
        public void LoadAPSHSunPositions(bool useWeatherData, string filePath)
        {
            if (useWeatherData)
            {
                Helper.Logger.Log("Loading APSH weather data suns for " + Location);
                LoadSunlightDots_WeatherFile(filePath);
            }
            else
            {
                Helper.Logger.Log("Loading APSH TALDETEC suns for " + Location);
                LoadAPSHSunPositions_txtFile(filePath);
            }
        }
        /// <summary>
        /// Filters dots by their Ha value in radians, inclusive at both ends. When fromAng &gt;
        /// toAngle the range wraps through 0. For example, 5.5 to 0.8 keeps Ha in [5.5, 2π] or [0,
        /// 0.8].
        /// </summary>
        public List<SunDot> GetSunpathDots(List<SunDot> sourceSundots, double fromAng, double toAngle)
        {
            List<SunDot> ret = new List<SunDot>();
            // Returns null, not an empty list, when HasNoElement reports that the source has no
            // elements.
            if (sourceSundots.HasNoElement()) return null;

            foreach (SunDot sd in sourceSundots)
            {
                if (fromAng > toAngle)
                {
                    if ((sd.Ha >= fromAng && sd.Ha <= 2.0 * Math.PI) || (sd.Ha >= 0 && sd.Ha <= toAngle))
                        ret.Add(sd);
                }
                else if (sd.Ha >= fromAng && sd.Ha <= toAngle)
                    ret.Add(sd);
            }

            return ret;
        }
        /// <summary>
        /// Saves only the file version, location name, coordinates and sunlight dots. Timezone, the
        /// peaks and colors, and every computed solar field are not stored.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("FileVer", Helper.GetFileVersion());
            info.AddValue("Location", this.Location, typeof(string));
            info.AddValue("Longitude", this.Longitude, typeof(double));
            info.AddValue("Latitude", this.Latitude, typeof(double));
            info.AddValue("sunlightDots", this.SunlightDots, typeof(List<SunDot>));
        }
        /// <summary>
        /// Restores the four saved values. The file version is written but not read here. Timezone
        /// and LatitudeRadian keep 0 and year keeps 2010, so GetLocalDatetime and the calculations
        /// that read Timezone see those values until they are set again.
        /// </summary>
        public SunLocation(SerializationInfo info, StreamingContext context)
        {
            this.Location = (string)info.GetValue("Location", typeof(string));
            this.Longitude = (double)info.GetValue("Longitude", typeof(double));
            this.Latitude = (double)info.GetValue("Latitude", typeof(double));
            this.SunlightDots = (List<SunDot>)info.GetValue("sunlightDots", typeof(List<SunDot>));
        }
    }
}
