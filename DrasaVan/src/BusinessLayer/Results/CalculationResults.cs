using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;

namespace DrasaVan.BusinessLayer.Results
{
    // A abstract class used to declare how to get row result detail
    public abstract class CalculationResults
    {
        protected CalculationType calcType;
        public int RoundingPrecision = Settings.Settings.Instance.ConfigSection.Calculation.RoundingPrecision;
        protected string unit = "meter";
        protected const string NORESULT = "N/R"; // label of a result that was not run

        /// <summary>PassOrFail values of a result detail.</summary>
        protected static class Constants { public const int DEFAULT_FAIL_INDEX = 0, DEFAULT_PASS_INDEX = 1; }

        private SolidColour passSolidColor;
        private SolidColour nearPassSolidColor;
        private SolidColour failSolidColor;
        private SolidColour gainSolidColor;

        private ITextDal textDal;

        protected CalculationResults() { }

        public virtual Regulations Regulation => Regulations.NONE; // Multiple regulations in calculation types

        public virtual AssessmentsCriterion.AssessmentCriterion Criterion => null;  // assessment criterion can vary according to settings (baseline & selected regulation)

        public virtual ResultDetails GetResults(ComputableEntity ent) => new ResultDetails();

        public virtual ResultDetails GetSelftestResults(ComputableEntity ent) => GetResults(ent);

        public virtual int[] LabelRows => new int[] { 0, 0, 0 }; // Number of lines needed for each result (e.g. Dir, BDir, Ref)

        public virtual string GetResultLabel(ComputableEntity ent, LabelDetails labelDetail) => string.Empty;

        public abstract CalculationTypeLegend GetDefaultLegend();

        protected SolidColour PassSolidColor
        {
            get
            {
                if (this.passSolidColor == null)
                {
                    var colorInfo = LegendSettings.Instance.PassFailSourceColors.PassColor;
                    this.passSolidColor = new SolidColour(colorInfo.Key, true, colorInfo.Color);
                }
                return this.passSolidColor;
            }
        }

        protected SolidColour NearPassSolidColor
        {
            get
            {
                if (this.nearPassSolidColor == null)
                {
                    var colorInfo = LegendSettings.Instance.PassFailSourceColors.NearPassColor;
                    this.nearPassSolidColor = new SolidColour(colorInfo.Key, true, colorInfo.Color);
                }
                return this.nearPassSolidColor;
            }
        }

        protected SolidColour FailSolidColor
        {
            get
            {
                if (this.failSolidColor == null)
                {
                    var colorInfo = LegendSettings.Instance.PassFailSourceColors.FailColor;
                    this.failSolidColor = new SolidColour(colorInfo.Key, true, colorInfo.Color);
                }
                return this.failSolidColor;
            }
        }

        protected SolidColour GainSolidColor
        {
            get
            {
                if (this.gainSolidColor == null)
                {
                    var colorInfo = LegendSettings.Instance.PassFailSourceColors.GainColor;
                    this.gainSolidColor = new SolidColour(colorInfo.Key, true, colorInfo.Color);
                }
                return this.gainSolidColor;
            }
        }

        /// <summary>
        /// A map for index of float result that correspond to a label row. Useful when each result
        /// is represented by different pass/fail score and colour.
        /// </summary>
        public virtual Dictionary<GROUPS, int> FacadeResultIndicesByGroup =>
            new Dictionary<GROUPS, int>
            {
                { GROUPS.First, 0 },
                { GROUPS.Second, 1 },
                { GROUPS.Third, 2 }
            };

        // Get Indoor model detail results
        public virtual ResultDetails GetResultDetails(ComputableEntity ent, bool selfTest)
        {
            if (!selfTest)
            {
                return GetResults(ent);
            }

            return GetSelftestResults(ent);
        }

        // Get number of pass/fail rooms result
        public virtual int GetCount(List<ComputableEntity> ents, int passOrFail)
        {
            return 0;
        }

        // Get number of selftest pass/fail rooms result
        public virtual int GetSelftestCount(List<ComputableEntity> ents, int passOrFail)
        {
            return 0;
        }

        // same as GetCount but can get normal or selftest count
        public virtual int GetResultCounts(List<ComputableEntity> ents, int passOrFail, bool selfTest)
        {
            if (!selfTest)
            {
                return GetCount(ents, passOrFail);
            }

            return GetSelftestCount(ents, passOrFail);
        }

        /// <summary>
        /// Get number of failure within calculation failing range (e.g. Failing by 2%-5%, 5-10%, 10-20%)
        /// </summary>
        /// <param name="ents"></param>
        /// <param name="minfactor"></param>
        /// <param name="maxfactor"></param>
        /// <returns></returns>
        public virtual int GetFailuresCount(List<ComputableEntity> ents, double minfactor, double maxfactor)
        {
            return 0;
        }

        /// <summary>
        /// Get number of selftest failure within calculation failing range (e.g. Failing by 2%-5%, 5-10%, 10-20%)
        /// </summary>
        /// <param name="rooms"></param>
        /// <param name="minfactor"></param>
        /// <param name="maxfactor"></param>
        /// <returns></returns>
        public virtual int GetSelftestFailuresCount(List<ComputableEntity> rooms, double minfactor, double maxfactor)
        {
            return 0;
        }

        // same as GetFailureCount but can also get Result for selftest
        public virtual int GetFailureRangeCounts(List<ComputableEntity> ents, double minfactor, double maxfactor, bool selfTest)
        {
            if (!selfTest)
            {
                return GetFailuresCount(ents, minfactor, maxfactor);
            }

            return GetSelftestFailuresCount(ents, minfactor, maxfactor);
        }

        protected ITextDal TextDal
        {
            get
            {
                if (textDal == null)
                {
                    textDal = DataLayerFactory.CreateDalInstance("Text") as ITextDal;
                }
                return textDal;
            }
        }

        public virtual LegendInfo GetPassFailLegend(LegendPassFailColors legendPassFailColors)
        {
            return null;
        }

        public virtual int GetPassFailResultLegendIndex(LegendInfo passFailLegendInfo, double groupResultValue, double extraResultValue1, double extraResultValue2, GROUPS group, Vector normal)
        {
            return 0;
        }

        public virtual int GetBandResultLegendIndex(LegendInfo bandLegendInfo, double groupResultValue, GROUPS group)
        {
            // Returns -1 when there is no legend or fewer than two band entries; callers treat -1
            // as "no band colour".
            if (bandLegendInfo == null || bandLegendInfo.Values?.Count < 2)
            {
                // must have at least a gray and a blue(lowest range) for band legend
                return -1;
            }

            try
            {
                int index = 0;
                // Scans from the highest band down and stops at the first band whose lower bound
                // the value reaches, so bands must be in ascending order. A value below every
                // bound ends with index 0, the lowest band.
                for (int i = bandLegendInfo.Values.Count - 1;  i >= 0; i--)
                {
                    index = i;
                    // The ratio group compares against RatioValue, while the experienced and
                    // proposed groups compare against ExPrValue.
                    if (group == GROUPS.Third) // ratio
                    {
                        // Subtracting Entity.Tolerance lets a value that sits just under a band
                        // boundary because of rounding still count as reaching that band.
                        if (groupResultValue >= (bandLegendInfo.Values[i].RatioValue - Entity.Tolerance))
                        {
                            break;
                        }
                    }
                    else // experienced & proposed
                    {
                        if (groupResultValue >= (bandLegendInfo.Values[i].ExPrValue - Entity.Tolerance))
                        {
                            break;
                        }
                    }
                }

                return index;
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message);
            }

            return -1;
        }

        // ADR and ADF uses the results index 3 in a oder of ADR, ADF and AD
        // This is used to get ADR result to determine colour for excel and settings page
        public virtual Tuple<double, double> GetFacadeExtraResult(double[] results)
        {
            // The second element is always -1 here. Subclasses that carry a second extra result
            // override this method.
            return Tuple.Create(results[FacadeResultIndicesByGroup[GROUPS.Second]], -1d);
        }

        public List<LegendColors> GetPassFailColors(LegendPassFailColors legendPassFailColors, double passTarget, double ratioTarget, double nearPassTolerance)
        {
            // The three entries run in ascending order (fail at 0, near pass, pass), which is the
            // order GetBandResultLegendIndex expects.
            var failCase = new LegendColors
            {
                ExPrColor = legendPassFailColors.FailColor.ArgbColor,
                ExPrValue = 0,
                RatioColor = legendPassFailColors.FailColor.ArgbColor,
                RatioValue = 0
            };

            var nearPassCase = new LegendColors
            {
                ExPrColor = legendPassFailColors.NearPassColor.ArgbColor,
                ExPrValue = passTarget - nearPassTolerance,
                RatioColor = legendPassFailColors.NearPassColor.ArgbColor,
                RatioValue = ratioTarget - (nearPassTolerance * 0.01)
            };

            var passCase = new LegendColors
            {
                ExPrColor = legendPassFailColors.PassColor.ArgbColor,
                ExPrValue = passTarget,
                RatioColor = legendPassFailColors.PassColor.ArgbColor,
                RatioValue = ratioTarget,
            };

            return new List<LegendColors> { failCase, nearPassCase, passCase };
        }

        protected SolidColour GetPassFailSolidColour(bool meetsPassCondition, bool meetsNearPassCondition)
        {
            // Pass takes priority over near pass; near pass is only shown when the pass condition
            // fails.
            if (meetsPassCondition)
            {
                return PassSolidColor;
            }

            if (meetsNearPassCondition)
            {
                return NearPassSolidColor;
            }

            return FailSolidColor;
        }

        protected string CreateLabel(double value, double threshold = 0, string format = "P0", string belowThresholdText = NORESULT)
        {
            // Values below the threshold show as "N/R" instead of a number, so a negative "not
            // run" result never prints.
            if (value < threshold)
            {
                return belowThresholdText;
            }

            if (string.IsNullOrWhiteSpace(format))
            {
                return value.ToString();
            }

            // "T2" truncates to two decimals instead of rounding. For example, 0.129 prints as
            // 0.12, not 0.13. The rounding first drops a stored float's error, so 25.3 (held as
            // 25.2999992) prints as 25.30.
            if (format == "T2")
            {
                return (Math.Truncate(Math.Round(100 * value, 3)) / 100).ToString("F2");
            }

            return value.ToString(format);
        }

        // Get Instance (SDAResults etc.) of CalculationResults subclass e.g. SDAResults etc.
        public static CalculationResults GetInstance(CalculationType calcType, Regulations regulation = Regulations.Wtag, string unit = "meter")
        {
            // handle various possible calcType/regulation pair
            switch (calcType)
            {
                case CalculationType.DF:
                case CalculationType.SDA:
                case CalculationType.SGA:
                case CalculationType.UDI:
                case CalculationType.DI:
                    // The regulation is forced or limited per calculation type before the type
                    // name is built, so a caller's regulation only survives when it is in the
                    // allowed set.
                    if (calcType == CalculationType.SGA)
                    {
                        if (!new HashSet<Regulations> { Regulations.EN17037, Regulations.BS_EN17037, Regulations.BREEAM }.Contains(regulation))
                        {
                            regulation = Regulations.EN17037;
                        }
                    }
                    else if (calcType == CalculationType.DF)
                    {
                        if (!new HashSet<Regulations> { Regulations.BREEAM, Regulations.EN17037, Regulations.BS_EN17037 }.Contains(regulation))
                        {
                            regulation = Regulations.BS_EN17037;
                        }
                    }
                    else if (calcType == CalculationType.SDA)
                    {
                        if (!new HashSet<Regulations> { Regulations.EN17037, Regulations.BS_EN17037, Regulations.LEED, Regulations.EFA, Regulations.BREEAM }.Contains(regulation))
                        {
                            regulation = Regulations.BS_EN17037;
                        }
                    }
                    else if (calcType == CalculationType.UDI)
                    {
                        regulation = Regulations.EFA;
                    }
                    else if (calcType == CalculationType.DI)
                    {
                        regulation = Regulations.BREEAM;
                    }

                    // The results class is found by name: calcType and regulation are joined with
                    // "Results", for example SGA with EN17037 gives SGAEN17037Results.
                    // Renaming an enum member or a results class breaks this lookup at runtime,
                    // not at compile time.
                    Type t = Type.GetType(string.Format("DrasaVan.BusinessLayer.Results.{0}{1}Results", calcType, regulation));
                    if (t != null)
                    {
                        // The type must have a public parameterless constructor and derive from
                        // CalculationResults. Otherwise the method falls through to the exception
                        // below.
                        if (Activator.CreateInstance(t) is CalculationResults instance)
                        {
                            // calcType and unit are set after construction, so a subclass
                            // constructor cannot rely on them; they still hold their defaults
                            // there.
                            instance.calcType = calcType;
                            instance.unit = unit;
                            return instance;
                        }
                    }

                    break;
                default:
                    Type resultType;
                    if (calcType == CalculationType.ROL)
                    {
                        // ROL ignores the regulation and always maps to one class.
                        resultType = Type.GetType("DrasaVan.BusinessLayer.Results.ROLResults");
                    }
                    else if ((calcType == CalculationType.SE) && regulation == Regulations.BREEAM)
                    {
                        // Hard wired because SE under BREEAM is implemented as SEBREEAM
                        resultType = Type.GetType("DrasaVan.BusinessLayer.Results.SEBREEAMResults");
                    }
                    else
                    {
                        // For all other types the regulation plays no part in choosing the class.
                        resultType = Type.GetType($"DrasaVan.BusinessLayer.Results.{calcType}Results");
                    }

                    if (resultType != null && Activator.CreateInstance(resultType) is CalculationResults resultInstance)
                    {
                        resultInstance.calcType = calcType;
                        resultInstance.unit = unit;
                        return resultInstance;
                    }

                    break;
            }

            // This is reached whenever no matching class exists or it cannot be created. The
            // method never returns null.
            throw new Exception($"Failed to create instance for {calcType}Results");
        }
    }
}
