/*
 * Reads comma-separated EnergyPlus weather (EPW) files. The first line gives the site name,
 * latitude, longitude and time zone, and the hourly rows begin after eight header lines. Import
 * turns these into WeatherData: site information, plus one record per hourly row unless only site
 * information is asked for. CalcMedianDiffuseHorizontalIlluminance derives one illuminance figure
 * per file from Import's records. It caches that figure in a serialized dictionary in the temp
 * folder, so later calls for the same file name skip parsing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;

using MathNet.Numerics.Statistics;
using SerializationHelper;


namespace DrasaVan.BusinessLayer
{
    public class EpwImporter
    {

        //https://bigladdersoftware.com/epx/docs/9-2/auxiliary-programs/energyplus-weather-file-epw-data-dictionary.html
        private char separator = ',';

        /// <summary>
        /// Returns only the second field of the first line, the site name, without parsing anything
        /// else; a failure is logged as a line-1 error and thrown again.
        /// </summary>
        public string GetLocation(string filepath)
        {
            try
            {
                using (StreamReader sr = new StreamReader(filepath))
                {
                    return sr.ReadLine().Trim().Split(separator)[1];
                }
            }
            catch (Exception ex)
            {
                string msg = "Error parsing the file at line number 1";
                Helper.Logger.Log(ex, msg);
                throw ex;
            }
        }
        /// <summary>
        /// Header-only import: the result has site information and an empty record list.
        /// </summary>
        public WeatherData GetSiteInfo(string filepath)
        {
            return Import(filepath, false);
        }

        public WeatherData Import(string filepath, bool importHourlyData = true)
        {
            WeatherData data = new WeatherData()
            {
                Records = new List<WeatherDataRecord>()
            };

            if (!File.Exists(filepath))
            {
                return data;
            }

            int lineCount = 0;
            try
            {
                using (StreamReader sr = new StreamReader(filepath))
                {
                    foreach (string[] tokens in Helper.GetLineTokens(sr, separator))
                    {
                        if (lineCount == 0)
                        {
                            data.LocationInfo.Location = tokens[1];
                            data.LocationInfo.Latitude = Double.Parse(tokens[6], CultureInfo.InvariantCulture);
                            data.LocationInfo.Longitude = Double.Parse(tokens[7], CultureInfo.InvariantCulture);
                            data.LocationInfo.Timezone = Double.Parse(tokens[8], CultureInfo.InvariantCulture);
                        }
                        else if (importHourlyData)
                        {
                            if (lineCount >= 8)
                            {
                                var record = new WeatherDataRecord();
                                var minute = int.Parse(tokens[4]);
                                // EPW hours run 1 to 24, so 1 is subtracted to fit DateTime's 0 to
                                // 23, and minute 60 is stored as 0; month 7, day 4, hour 1, minute
                                // 60 gives 00:00 on that day.
                                var hour = int.Parse(tokens[3]) - 1;
                                record.Time = new DateTime(int.Parse(tokens[0]), // year
                                                        int.Parse(tokens[1]), // month
                                                        int.Parse(tokens[2]), // day
                                                        hour,
                                                        minute == 60 ? 0 : minute,
                                                        0);

                                record.ExtraterrestrialHorizontalRadiation = Double.Parse(tokens[10], CultureInfo.InvariantCulture);   //Wh/m2
                                record.ExtraterrestrialDirectNormalRadiation = Double.Parse(tokens[11], CultureInfo.InvariantCulture); //Wh/m2
                                record.HorizontalInfraredRadiationIntensity = Double.Parse(tokens[12], CultureInfo.InvariantCulture);  //Wh/m2
                                record.GlobalHorizontalRadiation = Double.Parse(tokens[13], CultureInfo.InvariantCulture);             //Wh/m2
                                record.DirectNormalRadiation = Double.Parse(tokens[14], CultureInfo.InvariantCulture);                 //Wh/m2
                                record.DiffuseHorizontalRadiation = Double.Parse(tokens[15], CultureInfo.InvariantCulture);            //Wh/m2
                                record.GlobalHorizontalIlluminance = Double.Parse(tokens[16], CultureInfo.InvariantCulture);           //lux
                                record.DirectNormalIlluminance = Double.Parse(tokens[17], CultureInfo.InvariantCulture);               //lux
                                record.DiffuseHorizontalIlluminance = Double.Parse(tokens[18], CultureInfo.InvariantCulture);          //lux
                                record.ZenithRadiance = Double.Parse(tokens[19], CultureInfo.InvariantCulture);                        //Cd/m2
                                data.Records.Add(record);
                            }
                        }
                        lineCount++;

                        // In header-only mode the loop stops once eight lines have been read, so
                        // no hourly row is parsed.
                        if (!importHourlyData)
                        {
                            if (lineCount >= 8)
                            {
                                break;
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // lineCount still holds the 0-based index of the failing line, hence the +1 for a
                // 1-based message.
                var msg = "Error parsing the file at line number" + (lineCount + 1);
                Helper.Logger.Log(ex, msg);
                throw ex;
            }
            return data;
        }

        /// <summary>
        /// Collects every record's diffuse horizontal illuminance, keeps the brighter half and
        /// returns the median of that half, a value near the 75th percentile of all records; 8760
        /// records give the median of the 4380 largest.
        /// </summary>
        public double CalcMedianDiffuseHorizontalIlluminance(string filePath)
        {
            string filename = Path.GetFileNameWithoutExtension(filePath);
            // Cache entries are keyed by file name without folder or extension, so two EPW files
            // with the same name share one entry.
            string medianHrLuxPath = Path.Combine(Helper.GetTempFolder(), "medianHrLux.bin");
            var dict = ProtoBufHelper.DeSerialize<Dictionary<string, double>>(medianHrLuxPath);
            // Only a stored entry for this name ends the call early; otherwise the file is
            // imported and the result is added to the cache below.
            if (dict.HasElement() && dict.TryGetValue(filename, out double val))
            {
                return val;
            }
            var weatherData = Import(filePath);
            if (weatherData.Records.HasNoElement())
            {
                throw new Exception("Weather data records for " + filename + " is not valid." +
                    "\nPlease check the " + filename + ".epw file exists in the Climate Files folder.");
            }

            var records = new List<double>();
            foreach (var x in weatherData.Records)
            {
                records.Add(x.DiffuseHorizontalIlluminance);
            }

            int filteredCount = records.Count / 2;
            val = Statistics.Median(records.OrderByDescending(i => i).Take(filteredCount));
            if (dict == null)
            {
                dict = new Dictionary<string, double>();
            }

            dict[filename] = val;
            ProtoBufHelper.Serialize(dict, medianHrLuxPath);
            return val;
        }
    }
}
