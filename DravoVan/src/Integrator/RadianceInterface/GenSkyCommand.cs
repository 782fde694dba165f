/*
 * Assembles gensky arguments for the Equatorial and Cie sky types, which are pinned to a sun
 * angle, and for a sunny sky, which is placed either by angle or by date and location; UNIFORM and
 * any other value add no options. The constructor flips the signs of longitude and timezone and
 * shifts the time by the flipped timezone before it chooses options, so any date string it writes
 * is based on the shifted time. CreateSkyAndGroundDome returns a fixed description of sky and
 * ground hemispheres, separate from the constructor's work.
 */
using BridaNex;
using System;

namespace DravoVan.Integrator.RadianceInterface
{
    /// <summary>
    /// Renderer command used to generate an RGB sky model based on the Perez El al. sky luminance model.
    /// <para>Usage: gensky [month day hour [ T_loc ]] || [ -ang alt azi ]</para>
    /// </summary>
    public class GenSkyCommand : RadianceCommand
    {
        public static string Name = "gensky";
        public GenSkyCommand(Helper.SkyType sky, double latitude, double longitude, double timezone, DateTime datetime, double maxHrIrrad = -1, double zenithRadiance = -1, double altitude = 500, double azimuth = 500)
        {
            // At least one of maxHrIrrad and zenithRadiance must differ from -1, otherwise
            // construction throws, even for sky types that use neither value.
            if (maxHrIrrad == -1 && zenithRadiance == -1)
                throw new Exception("Either maxHrIrrad or zenithRadianc must be positive number");
            // Signs are reversed here, so an input longitude of 10 is passed to -o as -10, and a
            // timezone of 2 shifts the time by -2 hours.
            longitude = -longitude;
            timezone = -timezone;
            // adjusting time
            datetime = datetime.AddHours(timezone);
            switch (sky)
            {
                case Helper.SkyType.Equatorial:
                case Helper.SkyType.Cie:
                    // A value of 500 means no angle was given: altitude then falls back to 45 and
                    // azimuth to 0, and any other value goes through Helper.ToDegree.
                    this.SunAltitude = altitude == 500 ? 45 : Helper.ToDegree(altitude);
                    this.SunAzimuth = (azimuth == 500) ? 0 : Helper.ToDegree(azimuth);
                    this.Parameters["-ang"] = FormattableString.Invariant($"{this.SunAltitude} {this.SunAzimuth}");
                    if (sky == Helper.SkyType.Equatorial)
                        this.Parameters["-u"] = string.Empty;
                    else
                        this.Parameters["-c"] = string.Empty;
                    // zenithRadiance is used with -b when it is above -1; otherwise maxHrIrrad is
                    // passed with -B.
                    if (zenithRadiance > -1)
                    {
                        this.Parameters["-b"] = zenithRadiance.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        this.ZenithRadiance = zenithRadiance;
                    }
                    else
                    {
                        this.Parameters["-B"] = maxHrIrrad.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        this.DiffuseHrIrradiance = maxHrIrrad;
                    }
                    break;
                case Helper.SkyType.UNIFORM:
                    break;
                case Helper.SkyType.Sunny:
                    this.Datetime = datetime;
                    this.Latitude = latitude;
                    this.Longitude = longitude;
                    // -ang is used only when both angles differ from 500; if either is missing,
                    // the shifted month, day and time are written with a GMT suffix, and minutes
                    // are not zero-padded, so five past twelve becomes 12:5.
                    if (altitude != 500 && azimuth != 500)
                    {

                        this.SunAltitude = Helper.ToDegree(altitude);
                        this.SunAzimuth = Helper.ToDegree(azimuth);
                        this.Parameters["-ang"] = FormattableString.Invariant($"{this.SunAltitude} {this.SunAzimuth}");
                    }
                    else
                    {
                        this.Parameters["nokey#date"] = $"{datetime.Month} {datetime.Day} {datetime.Hour}:{datetime.Minute}GMT";
                    }
                    // ignore to use standard meridian
                    this.Parameters["+s"] = string.Empty;
                    this.IsSunny = true;
                    this.Parameters["-a"] = latitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    this.Parameters["-o"] = longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns fixed text with two glow materials and two source hemispheres, one facing up (0
        /// 0 1) and one facing down (0 0 -1), each with a 180 degree angle.
        /// </summary>
        public static string CreateSkyAndGroundDome()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("skyfunc glow sky_glow");
            sb.AppendLine("0");
            sb.AppendLine("0");
            sb.AppendLine("4 1 1 1 0");
            sb.AppendLine("sky_glow source sky");
            sb.AppendLine("0");
            sb.AppendLine("0");
            sb.AppendLine("4 0 0 1 180");
            sb.AppendLine();
            sb.AppendLine("skyfunc glow ground_glow");
            sb.AppendLine("0");
            sb.AppendLine("0");
            sb.AppendLine("4 1 1 1 0");
            sb.AppendLine("ground_glow source ground");
            sb.AppendLine("0");
            sb.AppendLine("0");
            sb.AppendLine("4 0 0 -1 180");
            return sb.ToString();
        }
        public override string CommandName
        {
            get
            {
                return Name;
            }
        }
        public override string Output { get; protected set; }
        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
        public double Timezone { get; private set; }
        public double ZenithRadiance { get; private set; }
        public double DiffuseHrIrradiance { get; private set; }
        public bool IsSunny { get; private set; }
        public DateTime Datetime { get; private set; }
        public double SunAltitude { get; private set; }
        public double SunAzimuth { get; private set; }
    }
}
