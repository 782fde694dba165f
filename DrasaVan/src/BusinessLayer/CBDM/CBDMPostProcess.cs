/*
 * Post-processes climate-based daylight results. GetInstance picks a subclass by calculation type
 * and regulation. CreateSkyDistributions loads sky vectors from a weather file and sets
 * HourFraction, and SetTragetsBy loads thresholds and the occupied-step reciprocal.
 * ProcessGridPointResults folds each sensor's time series into a small Results array through
 * UpdateAchievedTargets, and ProcessResults turns those per-point arrays into room totals.
 * Subclasses' UpdateAchievedTargets reads Targets, invTotalTimeIntervals and HourFraction, so the
 * sky and target steps come before grid processing. IterationInfo carries one batch of sensors,
 * with its hourly lux arrays, through the grid step.
 */
using System;
using System.Collections.Generic;
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.DiagramType;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace DrasaVan.BusinessLayer.CBDM
{
    /// <summary>
    /// Start is the global index of this batch's first sensor; ProcessGridPointResults adds it to
    /// the local row index when writing results.
    /// </summary>
    public class IterationInfo
    {
        public int Index;
        public int Start;
        public int End;
        public string InputPath;
        public string RtraceOutputPath;
        public string RfluxOutputPathDc;
        public string RfluxOutputPathDcd;
        public string RcontribOutputPathCds;
        public string DCGlareOutputPath;
        public string VWRaysOutputPath;
        public string RtraceImageOutputPath;
        /// <summary>
        /// Indexed [sensor within this iteration][time step]; the sensor index is offset by Start.
        /// </summary>
        public double[][]  HourlyLuxValuesDc;
        /// <summary>
        /// These have the same shape as HourlyLuxValuesDc. Their values are used only for the DDS
        /// combination, but they are indexed on every row, so they must be non-null in any case.
        /// </summary>
        public double[][] HourlyLuxValuesDcd;
        public double[][] HourlyLuxValuesCds;
    }
    public abstract class CBDMPostProcess
    {
        /// <summary>
        /// Named result fields that subclasses map to slots of a point's Results array through
        /// GetResultIndex and SetAchievedTargets.
        /// </summary>
        public enum CBDMIndex
        {
            AchievedTarget, AchievedMinTarget, AvgLux,
            UDIs, UDIa, UDIe, AnnualAchievedHour, AnnualWLPAchievedHour
        }
        /// <summary>
        /// Reciprocal of the occupied step count, set by SetTragetsBy, so adding lux times this at
        /// every step yields the mean.
        /// </summary>
        protected double invTotalTimeIntervals;
        protected double[] Targets;
        protected const int targetLuxIndex = 0, targetMinLuxIndex = 1, udi = 2;

        /// <summary>
        /// Each array is filled through ref by the weather-file loader. SkyVectors uses the
        /// requested subdivision and the caller's direct-only flag, skyVectorsDirect is direct-only
        /// at that subdivision, and skyVectorsDirect6 is direct-only at subdivision 6.
        /// </summary>
        public double[,] SkyVectors;
        public double[,] skyVectorsDirect;
        public double[,] skyVectorsDirect6;

        public abstract Helper.Regulations Regulation { get; }
        protected abstract Helper.CalculationType CalcType { get; }
        public abstract int GetResultIndex(CBDMIndex field);
        public abstract void SetTragetsBy(Room room, int totalOccupiedTime);
        public abstract void SetAchievedTargets(Dictionary<CBDMIndex, double> results, ref double[] achievedTargets);
        public abstract void UpdateAchievedTargets(double lux, ref double[] achievedTargets);
        public abstract void ProcessResults(Room r, Helper.GROUPS group, object options);
        public virtual WeatherData CreateSkyDistributions(ClimateHour climatehours, string weatherFilepath, int tregenzaSkySubDivision, Helper.ClimateFileDateFilter dateFilter, bool directOnly, bool ddsVersion, bool reLoad = false)
        {            
            // Example: a 30-minute step gives 0.5, so each qualifying step counts as half an hour.
            HourFraction = climatehours.MinutesStep / 60.0;
            if (ddsVersion)
            {
                // The two extra direct-only sets are loaded only for DDS; their returned
                // WeatherData is discarded, and only the main load's result is returned.
                SkyIlluminance.CreateSkyDistributionsFromWeatherFile(ref skyVectorsDirect, weatherFilepath, tregenzaSkySubDivision, true, climatehours, dateFilter, -1d, reLoad);
                SkyIlluminance.CreateSkyDistributionsFromWeatherFile(ref skyVectorsDirect6, weatherFilepath, 6, true, climatehours, dateFilter, 0.533, reLoad);
            }
            return SkyIlluminance.CreateSkyDistributionsFromWeatherFile(ref SkyVectors, weatherFilepath, tregenzaSkySubDivision, directOnly, climatehours, dateFilter, -1, reLoad);
        }

        public virtual void ProcessGridPointResults(List<GridPoint> sensors, List<IterationInfo> iterationsInfo, bool ddsVersion)
        {
            Parallel.ForEach(iterationsInfo, info =>
            {
                for (int i = 0; i < info.HourlyLuxValuesDc.Length; i++)
                {
                    // A sensor with no time steps leaves this null, and null is then stored as its
                    // Results.
                    double[] achivedTargets = null;                    
                    double[] luxPerHourlyTotalHourlyDc = info.HourlyLuxValuesDc[i];
                    double[] luxPerHourlyTotalHourlyDcd = info.HourlyLuxValuesDcd[i];
                    double[] luxPerHourlyTotalHourlyCds = info.HourlyLuxValuesCds[i];
                    for (int j = 0; j < luxPerHourlyTotalHourlyDc.Length; j++)
                    {
                        double luxPerHourlyTotal;
                        if (ddsVersion)
                        {
                            // DDS combination: total daylight, minus its direct part, plus the
                            // separately computed direct sun. All three arrays must have equal
                            // lengths.
                            luxPerHourlyTotal = luxPerHourlyTotalHourlyDc[j]
                            - luxPerHourlyTotalHourlyDcd[j] + luxPerHourlyTotalHourlyCds[j];
                        }
                        else
                        {
                            luxPerHourlyTotal = luxPerHourlyTotalHourlyDc[j];
                        }
                        // achivedTargets starts null for each sensor and is allocated by the first
                        // update, so each sensor gets its own array.
                        UpdateAchievedTargets(luxPerHourlyTotal, ref achivedTargets);
                    }
                    // Each iteration writes a disjoint range of sensors, which is what allows the
                    // parallel loop.
                    sensors[i + info.Start].Results = achivedTargets;  
                }
            });

        }

        #region Fields
        /// <summary>
        /// Defaults to 1, meaning hourly steps, until CreateSkyDistributions derives it from the
        /// climate step.
        /// </summary>
        public double HourFraction = 1d;
        #endregion

        /// <summary>
        /// Glare is special-cased; every other combination resolves
        /// "{calcType}{regulation}PostProcess" in this namespace and throws if it is missing.
        /// </summary>
        public static CBDMPostProcess GetInstance(Helper.CalculationType calcType, Helper.Regulations regulation)
        {
            if (calcType == Helper.CalculationType.GLARE)
            {
                return new GlareEN17037PostProcess();
            }
            // Example: ASE with LEED yields DrasaVan.BusinessLayer.CBDM.ASELEEDPostProcess.
            // Without an assembly name, Type.GetType searches only the calling assembly and the
            // core library.
            string objectName = string.Format("DrasaVan.BusinessLayer.CBDM.{0}{1}PostProcess", calcType, regulation);
            Type t = Type.GetType(objectName);
            if (t == null)
                throw new Exception("cannot get type for " + objectName);
            // A public parameterless constructor is required; "as" gives null for a type that does
            // not derive from CBDMPostProcess, and the next check turns that into
            // NotSupportedException.
            var returnValue = Activator.CreateInstance(t) as CBDMPostProcess; 
            if (returnValue == null)
                throw new NotSupportedException("CBDMCalc GetInstance");
            return returnValue;
        }
    }
}
