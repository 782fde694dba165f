/*
 * Builds gendaylit arguments from a date, a location and two irradiance values, writes every
 * number in the invariant culture, and sends the output to a file by redirection.
 */
using BridaNex;
using System;
using System.Globalization;

namespace DravoVan.Integrator.RadianceInterface
{
    /// <summary>
    /// Renderer command used to generate an RGB sky model based on the Perez El al. sky luminance model
    /// <para>Usage: gendaylit [options] output</para>
    /// </summary>
    public class GendaylitCommand : RadianceCommand
    {
        public static string Name = "gendaylit";
        public GendaylitCommand(string output, double latitude, double longitude, double timezone, DateTime datetime, double directNormalIrradiance, double diffuseHrIrradiance)
        {
            this.Datetime = datetime;
            this.DirectNormalIrradiance = directNormalIrradiance;
            this.DiffuseHrIrradiance = diffuseHrIrradiance;
            // Minutes become a fraction of an hour, truncated to two digits, so 14:45 gives
            // "14.75", 9:20 gives "9.33" and 9:05 gives "9.08".
            this.Parameters["nokey#date"] = $"{datetime.Month} {datetime.Day} {datetime.Hour}.{Math.Truncate(100 * (datetime.Minute / 60.0)):00}";
            this.Parameters["-a"] = latitude.ToString(CultureInfo.InvariantCulture);
            this.Latitude = latitude;
            this.Parameters["-o"] = longitude.ToString(CultureInfo.InvariantCulture);
            this.Longitude = longitude;
            // A timezone of -5 yields -m -75.
            this.Parameters["-m"] = (timezone * 15).ToString(CultureInfo.InvariantCulture); // solar meridian for standard timezone is 15 degree per hour
            // Unlike GenSkyCommand, longitude and timezone keep the signs they are given.
            this.Timezone = timezone;
            // -W receives direct normal irradiance first and diffuse horizontal irradiance second,
            // each with six decimals, so 800 and 120 give "800.000000 120.000000".
            this.Parameters["-W"] = string.Format(CultureInfo.InvariantCulture, "{0:F6} {1:F6}", directNormalIrradiance, diffuseHrIrradiance);
            this.Output = output;
            if (!string.IsNullOrWhiteSpace(output))
                this.Parameters[">"] = Helper.WrapPathInQuotation(output);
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
        public double DirectNormalIrradiance { get; private set; }
        public double DiffuseHrIrradiance { get; private set; }
        public DateTime Datetime { get; private set; }
    }
}
