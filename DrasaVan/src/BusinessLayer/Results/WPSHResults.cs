namespace DrasaVan.BusinessLayer.Results {
    using BridaNex;
    using DrasaVan.BusinessLayer.AssessmentsCriterion;
    using DrasaVan.BusinessLayer.Settings;
    using DrasaVan.DataAccessLayer.Framework;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    using static BridaNex.Helper;
    using Settings = DrasaVan.BusinessLayer.Settings;

    /// <summary>
    /// WPSH Results based on WPSH TALDETEC <see cref="WPSHBRECriterion"/>.
    /// </summary>
    internal class WPSHResults : CalculationResults, ISolidResults {
        #region Members

        /// <summary>
        /// Percentile of sunlight hours on 21st March. e.g. 1.5 if 1.5%.
        /// </summary>
        private double passTarget;

        /// <summary>
        /// e.g. 0.8
        /// </summary>
        private double ratioTarget;

        /// <summary>
        /// Annual loss (hours) allowed e.g. 4%.
        /// </summary>
        private double annualLossTarget;

        /// <summary>
        /// WPSH TALDETEC Assessment criteria.
        /// </summary>
        private WPSHBRECriterion criterion;

        #endregion Members

        /// <summary>
        /// Gets the regulation which defines which assessment measures/criteria to use.
        /// </summary>
        /// <value>
        /// The regulation.
        /// </value>
        public override Regulations Regulation => Regulations.TALDETEC;

        /// <summary>
        /// Gets the criterion corresponding to calculation type <see cref="CalculationType.WPSH"/> and regulations <see cref="Regulations.TALDETEC"/>.
        /// </summary>
        /// <value>
        /// The criterion.
        /// </value>
        public override DrasaVan.BusinessLayer.AssessmentsCriterion.AssessmentCriterion Criterion => ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.WPSH, Regulations.BRE);

        /// <summary>
        /// Gets the row distribution for results, credits, legends labels and legend values respectively.
        /// </summary>
        /// <value>
        /// The row distribution.
        /// </value>
        public override int[] LabelRows => new[] { 1, 1, 1 };

        /// <summary>
        /// Gets the surface result indices.
        /// </summary>
        /// <value>
        /// The surface result indices by group. E.g. if group is GROUP.Group1 index calculated from it is 3.
        /// </value>
        public override System.Collections.Generic.Dictionary<GROUPS, int> FacadeResultIndicesByGroup => new Dictionary<GROUPS, int>
        {
             { GROUPS.GROUP1, 3 },
            {GROUPS.GROUP2, 4 },
            {GROUPS.Group3, 5 },
        };

        /// <summary>
        /// Gets the label for entity.
        /// </summary>
        /// <param name="ent">The entity.</param>
        /// <param name="ld">The labeldetails.</param>
        /// <returns></returns>
        public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
        {
            // Windows and rooms get no on-model text label for this assessment, so callers always
            // receive an empty string.
            return "";
        }

        /// <summary>
        /// Default legend spec WPSH TALDETEC.
        /// </summary>
        /// <returns></returns>
        public override CalculationTypeLegend GetDefaultLegend()
        {
            // The legend shows percentages of sunlight hours on a 0 to 5 scale. The ratio scale
            // runs from 0 to the 0.8 target, and losses are drawn red and gains green.
            var units = new List<string>() { "%" };
            var dayRange = new LegendRange(0, 5);
            var ratioRange = new LegendRange(0, 0.8);
            var rgb = new LegendLossGainColors(Color.Red, Color.Green);

            //Band colors
            var bandColors = new List<LegendColors>
            {
                new LegendColors(Color.DarkBlue.ToArgb(), dayRange.Min, Color.DarkBlue.ToArgb(), ratioRange.Min),
                new LegendColors(Color.Blue.ToArgb(), 1, Color.Blue.ToArgb(), 0.2),
                new LegendColors(Color.Cyan.ToArgb(), 2, Color.Cyan.ToArgb(), 0.4),
                new LegendColors(Color.DeepSkyBlue.ToArgb(), 3, Color.DeepSkyBlue.ToArgb(), 0.6),
                new LegendColors(Color.LightSkyBlue.ToArgb(), dayRange.Max, Color.LightSkyBlue.ToArgb(), ratioRange.Max)
            };
            // Each band pairs a sunlight value with a ratio value at the same colour. Both scales
            // therefore step together, for example 2 on the day scale and 0.4 on the ratio scale
            // both show cyan.
            List<BridaNex.LegendColors> thickness = bandColors;
            var ranges = new System.Collections.Generic.List<BridaNex.LegendRange>() { dayRange };
            var minMax = new DrasaVan.BusinessLayer.Settings.LegendMinMaxValues()
            {
                Units = units,
                MinMaxRanges = ranges,
                RatioMinMaxRange = ratioRange,
                LossGainColors = rgb
            };

            return new CalculationTypeLegend()
            {
                CalculationType = calcType,
                LegendValues = minMax,
                BandLegendColors = new LegendInfo(calcType, thickness)
            };
        }

        /// <summary>
        /// Legends info spec for WPSH TALDETEC defined by Pass fail colors provided by user.
        /// </summary>
        /// <param name="legendPassFailColors">The legend pass fail colors.</param>
        /// <returns></returns>
        public override LegendInfo GetPassFailLegend(LegendPassFailColors legendPassFailColors)
        {
            // The key is SolarHours rather than WPSH, so the pass/fail palette is stored under the
            // solar hours entry.
            var pfLegend = new LegendInfo();
            pfLegend.Key = CalculationType.SolarHours;

            // The pass target and the ratio target are passed in the same call, so a colour
            // boundary carries both an existing/proposed value and a ratio value. Index 1 is
            // tolerance and index 2 is pass, as read back in GetPassFailResultLegendIndex.
            pfLegend.Values = GetPassFailColors(legendPassFailColors, passTarget, ratioTarget, criterion.PassTolerance);

            return pfLegend;
        }

        /// <summary>
        /// Gets extra information like 'pass target' and any other relevant infrmation needed to calculate colour spec for the entity in groups containing that entity.
        /// For wpsh this is actually ratio target and difference in annual loss.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <returns></returns>
        public override Tuple<double, double> GetFacadeExtraResult(double[] results)
        {
            // The ratio is read from the slot mapped to Group2, index 4. Slots 0 and 1 hold
            // proposed and existing winter sunlight.
            var ratio = results[FacadeResultIndicesByGroup[GROUPS.GROUP2]];

            var pr = results[0];
            var ex = results[1];

            //annual loss is ex - pr, matching the annual loss used for window and room results.
            var difference = ex - pr;

            return Tuple.Create(ratio, difference);
        }

        /// <summary>
        /// Gets the pass fail result legend index for entity in group.
        /// </summary>
        /// <param name="passFailLegendInfo">The pass fail legend information.</param>
        /// <param name="groupResultValue">The group result value.</param>
        /// <param name="extraResultValue1">The extra result value1.</param>
        /// <param name="extraResultValue2">The extra result value2.</param>
        /// <param name="group">The group.</param>
        /// <param name="normal">The normal.</param>
        /// <returns></returns>
        public override int GetPassFailResultLegendIndex(LegendInfo passFailLegendInfo, double groupResultValue, double extraResultValue1, double extraResultValue2, GROUPS group, Vector normal)
        {
            // Targets are kept as percentages, e.g. 4 or 1.5. Scaling by 0.01 turns them into
            // fractions, e.g. 0.04, to match the annual loss value passed in.
            var annualTarget = annualLossTarget * 0.01;
            var passTolerance = criterion.PassTolerance * 0.01;

            // At least three boundaries are needed because index 2 is read as pass and index 1 as
            // tolerance. If the legend or its values are null, -1 is returned, meaning no colour.
            if (passFailLegendInfo == null || passFailLegendInfo.Values?.Count < 3)
                return -1;

            try
            {
                if (group == GROUPS.Group3)    //facade group
                {
                    var isNorthFacing = false;

                    // When the project ignores north faces, a facade is treated as north facing if
                    // its 2D normal angle lies in [0, 180) degrees, widened by the entity
                    // tolerance. Horizontal normals have no meaningful angle, so they are never
                    // treated as north facing.
                    if (ProjectDetails.Instance.IgnoreNorthFace && !normal.IsHorizontal())
                    {
                        var angle = normal.Angle2D.ToDegree();
                        isNorthFacing = angle >= -Entity.Tolerance && angle < 180 + Entity.Tolerance;
                    }

                    if (isNorthFacing)
                        return LegendInfo.DEFAULT_PASS_INDEX;
                    else if (extraResultValue1 >= passFailLegendInfo.Values[2].ExPrValue ||
                        groupResultValue >= passFailLegendInfo.Values[2].RatioValue ||
                        extraResultValue2 <= annualTarget)
                        return LegendInfo.DEFAULT_PASS_INDEX;
                    else if (extraResultValue1 >= passFailLegendInfo.Values[1].ExPrValue ||
                        groupResultValue >= passFailLegendInfo.Values[1].RatioValue ||
                        extraResultValue2 <= (annualTarget + passTolerance))
                        return LegendInfo.DEFAULT_TOLERANCE_INDEX;
                    else
                        return LegendInfo.DEFAULT_FAIL_INDEX;
                }
                else    //element or assembl group
                {
                    // Element and assembly groups compare their single value only against the
                    // existing/proposed boundaries. Ratio and annual loss are not considered for
                    // them.
                    if (groupResultValue >= passFailLegendInfo.Values[2].ExPrValue)
                        return LegendInfo.DEFAULT_PASS_INDEX;
                    else if (groupResultValue >= passFailLegendInfo.Values[1].ExPrValue)
                        return LegendInfo.DEFAULT_TOLERANCE_INDEX;
                    else
                        return LegendInfo.DEFAULT_FAIL_INDEX;
                }
            }
            catch (Exception e)
            {
                // If an exception is thrown, for example from a missing legend entry, it is logged
                // and the method falls through to -1 instead of throwing.
                Helper.Logger.Log(e.Message);   //log exception
            }

            return -1;
        }
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WPSHResults"/> class.
        /// </summary>
        public WPSHResults()
: base()
        {
            // This cast assumes the project's WPSH TALDETEC criterion is a WPSHBRECriterion. Any other
            // type leaves criterion null, and the next line then throws.
            criterion = Criterion as WPSHBRECriterion;
            // The pass and ratio targets are rounded to the result precision so that comparisons
            // match the rounded ratios. The annual loss target is kept unrounded.
            this.passTarget = Round(criterion.PassTarget, RoundingPrecision);
            this.ratioTarget = Round(criterion.RatioTarget, RoundingPrecision);
            this.annualLossTarget = criterion.DifferenceTarget;
        }

        #endregion Constructor

        #region Public interface

        /// <summary>
        /// Method that returns a WPSH result object given an input entity, to be called from the CalculationResults subclass object.
        /// </summary>
        /// <param name="ent">Entity like  window or room for which we are retuning result for.</param>
        /// <returns>WPSH result object.</returns>
        public override ResultDetails GetResults(ComputableEntity ent)
        {
            if (ent is Window)
                return GetResults(ent as Window);
            else if (ent is Room)
                return GetResults(ent as Room);
            else
                return null;
        }

        /// <summary>
        /// Method that returns a WPSH result object given an input entity, to be called from the CalculationResults subclass object.
        /// </summary>
        /// <param name="ent">Entity like  window or room for which we are retuning result for.</param>
        /// <returns>Solar hours result object.</returns>
        public override ResultDetails GetSelftestResults(ComputableEntity ent)
        {
            if (ent is Window)
                return GetSelftestResults(ent as Window);
            else if (ent is Room)
                return GetSelftestResults(ent as Room);
            else
                return null;
        }

        /// <summary>
        /// Gets the count for items from <see cref="ComputableEntity"/> list either pass or fail based on the criterias.
        /// </summary>
        /// <param name="ents">The ents.</param>
        /// <param name="passOrfail">The pass orfail.</param>
        /// <returns></returns>
        public override int GetCount(List<ComputableEntity> ents, int passOrfail)
        {
            if (ents.HasNoElement())
                return 0;

            // The type of the first element decides which overload runs. Entities of any other
            // type in the list are then filtered out by OfType and not counted.
            if (ents[0] is Window)
                return GetCount(ents.OfType<Window>().ToList(), GetResults, passOrfail);
            else if (ents[0] is Room)
                return GetCount(ents.OfType<Room>().ToList(), GetResults, passOrfail);
            else
                return 0;
        }

        public override int GetSelftestCount(List<ComputableEntity> ents, int passOrfail)
        {
            if (ents.HasNoElement())
                return 0;

            if (ents[0] is Window)
                return GetCount(ents.OfType<Window>().ToList(), GetSelftestResults, passOrfail);
            else if (ents[0] is Room)
                return GetCount(ents.OfType<Room>().ToList(), GetSelftestResults, passOrfail);
            else
                return 0;
        }

        /// <summary>
        /// Gets the failure count
        /// </summary>
        /// <param name="ents">The ents.</param>
        /// <param name="minfactor">The minfactor.</param>
        /// <param name="maxfactor">The maxfactor.</param>
        /// <returns></returns>
        public override int GetFailuresCount(List<ComputableEntity> ents, double minfactor, double maxfactor)
        {
            if (ents.HasNoElement())
                return 0;

            // Only rooms have a ratio-band failure count here. A list that starts with a window
            // returns 0.
            if (ents[0] is Room)
                return GetFailuresCount(ents.OfType<Room>().ToList(), minfactor, maxfactor);
            else
                return 0;
        }

        /// <summary>
        /// Gets the pass fail count
        /// </summary>
        /// <param name="ents">The ents.</param>
        /// <param name="minfactor">The minfactor.</param>
        /// <param name="maxfactor">The maxfactor.</param>
        /// <returns></returns>
        public override int GetSelftestFailuresCount(List<ComputableEntity> ents, double minfactor, double maxfactor)
        {
            if (ents.HasNoElement())
                return 0;

            if (ents[0] is Room)
                return GetSelftestFailuresCount(ents.OfType<Room>().ToList(), minfactor, maxfactor);
            else if (ents[0] is Window)
                return GetSelftestFailuresCount(ents.OfType<Window>().ToList(), minfactor, maxfactor);
            else
                return 0;
        }
        #endregion Public interface

        #region Private methods for window and room

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <param name="w">The window to calculate result for.</param>
        /// <returns>WPSH Result.</returns>
        private ResultDetails GetResults(Window w)
        {
            PSHResultDetails r = new PSHResultDetails();
            // A ratio of -1 marks a result as not calculated. It stays -1 when winter data is
            // missing and the method returns early.
            r.Ratio = -1;
            r.Existing = w.SunlightWinterExisting;
            r.Proposed = w.SunlightWinterProposed;

            double annualEx = w.SunlightAnnualExisting;
            double annualPr = w.SunlightAnnualProposed;

            // Missing sunlight values are stored as negative numbers. The result is then -1,
            // neither pass nor fail, so GetCount with 0 or 1 never counts it.
            if (r.Existing < 0 || r.Proposed < 0) //missing data default to -1
            {
                r.PassOrFail = -1;
                return r;
            }

            r.Ratio = Ratio(r.Proposed, r.Existing, RoundingPrecision);
            // Annual loss is existing minus proposed, so it is positive when sunlight is lost.
            r.AnnualLoss = annualEx - annualPr;
            r.SetPassOrFailAndPassCriteria("Winter", passTarget, ratioTarget, annualLossTarget);

            return r;
        }

        /// <summary>
        /// Gets the checkself result.
        /// </summary>
        /// <param name="w">The window to calculate result for.</param>
        /// <returns>WPSH self test result.</returns>
        private ResultDetails GetSelftestResults(Window w)
        {
            PSHResultDetails r = new PSHResultDetails();

            r.Proposed = w.SunlightWinterProposed;

            if (r.Proposed < 0) //missing data default to -1
            {
                r.PassOrFail = -1;
                return r;
            }

            // The self test checks only proposed winter sunlight against the pass target. It
            // ignores existing values, the ratio and annual loss.
            r.PassOrFail = r.Proposed >= passTarget ? Constants.DEFAULT_PASS_INDEX : Constants.DEFAULT_FAIL_INDEX;

            return r;
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <param name="wins">The windows</param>
        /// <param name="getResults">Method to get result.</param>
        /// <param name="passOrfail">Pass or fail flag.</param>
        /// <returns>Count.</returns>
        private int GetCount(List<Window> wins, Func<Window, ResultDetails> getResults, int passOrfail)
        {
            int count = 0;

            foreach (var win in wins)
            {
                if (getResults(win).PassOrFail == passOrfail)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Gets the pass fail count
        /// </summary>
        /// <param name="wins">The wins.</param>
        /// <param name="minfactor">The minfactor.</param>
        /// <param name="maxfactor">The maxfactor.</param>
        /// <returns></returns>
        private int GetSelftestFailuresCount(List<Window> wins, double minfactor, double maxfactor)
        {
            int count = 0;

            // The factors are scaled into absolute sunlight values. With a pass target of 5,
            // factors 0.5 and 0.8 select failing windows with proposed sunlight in [2.5, 4).
            maxfactor *= passTarget;
            minfactor *= passTarget;

            foreach (var win in wins)
            {
                if (GetSelftestResults(win).PassOrFail == 0 //fail selfchk test
                        && win.SunlightWinterProposed >= minfactor
                        && win.SunlightWinterProposed < maxfactor)
                    count++;
            }

            return count;
        }
        #endregion Private methods for window

        #region Private methods for room

        /// <summary>
        /// Gets the results for the given room object.
        /// </summary>
        /// <param name="r">The room object for which results to be computed.</param>
        /// <returns>Room Results object.</returns>
        private ResultDetails GetResults(Room r)
        {
            PSHResultDetails result = new PSHResultDetails();

            result.Ratio = -1;
            result.Existing = r.SunlightWinterEx;
            result.Proposed = r.SunlightWinterPr;

            double annualEx = r.SunlightAnnualEx;
            double annualPr = r.SunlightAnnualPr;

            if (result.Existing < 0 || result.Proposed < 0) //missing data default to -1
            {
                result.PassOrFail = -1;
                return result;
            }

            result.Ratio = Ratio(result.Proposed, result.Existing, RoundingPrecision);
            result.AnnualLoss = annualEx - annualPr;

            result.SetPassOrFailAndPassCriteria("Winter", passTarget, ratioTarget, annualLossTarget);

            return result;
        }

        /// <summary>
        /// Gets the self test result for room.
        /// </summary>
        /// <param name="r">The r.</param>
        /// <returns></returns>
        private ResultDetails GetSelftestResults(Room r)
        {
            PSHResultDetails result = new PSHResultDetails();

            result.Proposed = r.SunlightWinterPr;

            if (result.Proposed < 0) //missing data default to -1
            {
                result.PassOrFail = -1;
                return result;
            }

            result.PassOrFail = result.Proposed >= passTarget ? Constants.DEFAULT_PASS_INDEX : Constants.DEFAULT_FAIL_INDEX;

            return result;
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <param name="rooms">The rooms.</param>
        /// <param name="getResults">The get results.</param>
        /// <param name="passOrfail">The pass orfail.</param>
        /// <returns></returns>
        private int GetCount(List<Room> rooms, Func<Room, ResultDetails> getResults, int passOrfail)
        {
            int count = 0;

            foreach (var room in rooms)
            {
                if (getResults(room).PassOrFail == passOrfail)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Gets the pass fail count
        /// </summary>
        /// <param name="rooms">The rooms.</param>
        /// <param name="minfactor">The minfactor.</param>
        /// <param name="maxfactor">The maxfactor.</param>
        /// <returns></returns>
        private int GetFailuresCount(List<Room> rooms, double minfactor, double maxfactor)
        {
            int count = 0;

            foreach (var room in rooms)
            {
                var result = GetResults(room);
                // A room is counted if it fails and its ratio falls in the half-open band
                // [minfactor, maxfactor). A room with missing data has PassOrFail -1 and is never
                // counted.
                if (result.PassOrFail == 0 //fail
                        && result.Ratio >= minfactor
                        && result.Ratio < maxfactor)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Gets the pass fail count
        /// </summary>
        /// <param name="rooms">The rooms.</param>
        /// <param name="minfactor">The minfactor.</param>
        /// <param name="maxfactor">The maxfactor.</param>
        /// <returns></returns>
        private int GetSelftestFailuresCount(List<Room> rooms, double minfactor, double maxfactor)
        {
            int count = 0;

            maxfactor *= passTarget;
            minfactor *= passTarget;

            foreach (var room in rooms)
            {
                if (GetSelftestResults(room).PassOrFail == 0 //fail selfchk test
                        && room.SunlightWinterPr >= minfactor
                        && room.SunlightWinterPr < maxfactor)
                    count++;
            }

            return count;
        }

        #endregion Private methods for room

        #region ISolidResults Members

        /// <summary>
        /// Gets the pass target value base don group.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <returns></returns>
        double ISolidResults.GetPassTarget(GROUPS group)
        {
            // The facade group is coloured by ratio, so its target is the ratio target. The other
            // groups use the sunlight pass target.
            return group == GROUPS.Group3 ? ratioTarget : this.passTarget;
        }

        /// <summary>
        /// Gets the legend mode to calculate solid colour for a groups values.
        /// </summary>
        /// <param name="legendMode">The legend mode.</param>
        /// <returns></returns>
        Helper.LegendMode ISolidResults.GetLegendMode(Helper.LegendMode legendMode)
        {
            return legendMode;
        }

        /// <summary>
        /// Gets the solid color based on group the entity belongs to the values and legend modes.
        /// </summary>
        /// <param name="group">The group the entity belongs to.</param>
        /// <param name="entity">The entity to compute operation for.</param>
        /// <param name="calcTypeLegendInfo">The calculate type legend information.</param>
        /// <param name="legendMode">The legend mode.</param>
        /// <returns>
        /// Colour details for the entity.
        /// </returns>
        Settings.SolidColour ISolidResults.GetSolidColor(GROUPS group, ComputableEntity entity, Settings.LegendInfo calcTypeLegendInfo, Helper.LegendMode legendMode)
        {
            // The colour is transparent only when both winter values are missing. If one is
            // missing, the Group3 result below comes back -1 and is not a pass.
            if (!(entity is Window win) || (win.SunlightWinterExisting < 0 && win.SunlightWinterProposed < 0)) //missing data default to -1
                return Settings.SolidColour.Transparent;

            // North-facing windows are shown as passes when the project ignores north faces,
            // whatever their values.
            if (ProjectDetails.Instance.IgnoreNorthFace && win.IsNorthFacing)
                return PassSolidColor;

            double result;
            bool isPass;
            bool isTolerance;

            var exResult = win.SunlightWinterExisting;
            var prResult = win.SunlightWinterProposed;
            var exAnnual = win.SunlightAnnualExisting;
            var prAnnual = win.SunlightAnnualProposed;

            // PassTolerance is in percentage points. It is subtracted directly from percentage
            // targets, but divided by 100 for the ratio. For example, a target of 0.8 with a
            // tolerance of 1 gives 0.79.
            var tolerancePassResult = passTarget - criterion.PassTolerance;
            var toleranceRatio = (ratioTarget - (criterion.PassTolerance / 100));
            var toleranceAnnualTarget = annualLossTarget + criterion.PassTolerance;

            if (group == GROUPS.Group3)
            {
                //proposed winter sun less than existing
                var res = GetResults(win);
                result = res.Ratio;
                isPass = res.PassOrFail == Constants.DEFAULT_PASS_INDEX;
                isTolerance = prResult >= tolerancePassResult
                    || res.Ratio >= toleranceRatio
                    || exAnnual - prAnnual <= toleranceAnnualTarget;

                // A proposed-to-existing ratio above 1 means a gain, shown in the gain colour
                // instead of pass or tolerance.
                if (isTolerance && res.Ratio > 1) //show in green when greater than 1
                    return GainSolidColor;
            }
            else if (group == GROUPS.GROUP1)
            {
                //existing winter sun
                result = exResult;
                isPass = exResult >= this.passTarget;
                isTolerance = exResult >= tolerancePassResult;
            }
            else if (group == GROUPS.GROUP2)
            {
                //proposed winter sun
                result = prResult;
                isPass = prResult >= this.passTarget;
                isTolerance = prResult >= tolerancePassResult;
            }
            else
                return Settings.SolidColour.Transparent;

            // In any mode other than simple, results that do not pass take their band colour from
            // the legend. Passing results always use the pass colour.
            if (legendMode != LegendMode.Simple && !isPass)
            {
                var index = GetBandResultLegendIndex(calcTypeLegendInfo, result, group);

                return new Settings.SolidColour(calcTypeLegendInfo.LegendResults[index].Key, true, calcTypeLegendInfo.LegendResults[index].Color);
            }

            return GetPassFailSolidColour(isPass, isTolerance);
        }

        #endregion ISolidResults Members
    }
}
