/*
 * Builds and shares the per-product facade result writer: `GetInstance` loads a concrete
 * `WriteResultsFacade` subclass by reflection, and the constructor stores the business, data and
 * event objects it uses. `InitialiseFacadeResult` must run first, because it fills the legend,
 * group and mode fields that `GetFacadeMeshResults` and the subclasses read.
 * `GetFacadeMeshResults` then colours every quad of every mesh in parallel. When step ratios are
 * shown, it also sums each legend band's share of the surface into `ResultPercent`. The protected
 * helpers build facade names, group file names and layer names for the subclasses.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Drawing;
using System.IO;
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using DrasaVan.BusinessLayer.Results;
using System.Windows;
using ZENVELOR.WPFControls.View;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Windows.Ink;


namespace ZENVELOR.WriteResults
{
    /// <summary>
    /// Abstract base whose subclasses, one per host assembly, carry the product-specific drawing
    /// and mesh handling, while this class keeps the shared setup and colouring.
    /// </summary>
    public abstract class WriteResultsFacadeBase
    {
        /// <summary>
        /// Chooses the assembly from the product: `Product.Acad` loads "BraneNo", and every other
        /// product loads "SelreVel". For Acad the resolved name is
        /// "BraneNo.WriteResults.WriteResultsFacade, BraneNo". An exception is thrown if the type
        /// cannot be found. The four arguments are passed to the subclass constructor, so that
        /// constructor must take them in this order; `as` yields null if the type is not a
        /// `WriteResultsFacadeBase`.
        /// </summary>
        public static WriteResultsFacadeBase GetInstance(EntityBll entityBll, FacadeBll facadeBll, IConnectionDal connDal, Events events)
        {
            var product = GetProductName();
            string methodName = string.Format("{0}{1}", "WriteResultsFacade", string.Empty);
            string assemblyName = product == Product.Acad ? "BraneNo" : "SelreVel",
                   nameSpace = string.Format("{0}.WriteResults", assemblyName);
            Type instanceType = Type.GetType(string.Format("{0}.{1}, {2}", nameSpace, methodName, assemblyName));
            if (instanceType == null)
                throw new Exception("cannot initialize WriteResultsFacade for this product. " + product.ToString());

            return Activator.CreateInstance(instanceType,entityBll, facadeBll, connDal, events) as WriteResultsFacadeBase;
        }

        #region Fields and Properties
        protected EntityBll entBll;
        protected FacadeBll fcdBll;
        /// <summary>
        /// Set in the constructor, but `InitialiseFacadeResult` replaces it when the service
        /// details carry their own connection.
        /// </summary>
        protected IConnectionDal conn;
        protected Events Events;

        protected string LegendDir = string.Empty;
        protected string FacadeName = string.Empty;

        public CalculationType calculationType;
        public Regulations regulation;
        public double LegendMultiplier;
        public bool ShowRatioWithSteps;

        public LegendMode LegendMode;
        public LegendInfo calcTypeLegendInfo;
        public bool createResultTexts;

        /// <summary>
        /// `HasBothGroups` is fixed before the pass/fail reset in `InitialiseFacadeResult`, so it
        /// can stay true after `HasExGroup` and `HasPrGroup` have both been cleared.
        /// </summary>
        public bool HasExGroup;
        public bool HasPrGroup;
        public bool HasBothGroups;
        public double FacadeOffset;

        protected Color[] gradientColors;
        public List<LegendColors> nonGradientColors;
        /// <summary>
        /// Maps each rendering group to the token used in file and layer names; `PROTECTED_LOSS` is
        /// shortened to "LOSS".
        /// </summary>
        protected Dictionary<GROUPS, string> fileNameForGroup = new Dictionary<GROUPS, string>();
        protected string facadeResultImageDir = string.Empty;
        protected List<Mesh> MeshesForReport = new List<Mesh>();

        /// <summary>
        /// Created only when `ShowRatioWithSteps` is set, and guards the area sums that parallel
        /// mesh iterations add to shared legend results.
        /// </summary>
        protected object applyRatioLock;
        protected double meshGridSpacing;
        protected FilterMode filterType;
        public ServiceDetails ServiceDetailForReport;
        #endregion

        #region Constructor

        /// <summary>
        /// Fills the group-to-name map once per instance, so these three groups always resolve to a
        /// name and any other group resolves to an empty string.
        /// </summary>
        public WriteResultsFacadeBase(EntityBll entityBll, FacadeBll facadeBll, IConnectionDal connDal,  Events events)
        {
            this.entBll = entityBll;
            this.fcdBll = facadeBll;
            this.conn = connDal;
            this.Events = events;
            this.meshGridSpacing = Settings.Instance.ConfigSection.Facade.QuadLength;
            fileNameForGroup.Add(GROUPS.EXPOSED, GROUPS.EXPOSED.ToString());
            fileNameForGroup.Add(GROUPS.PROTECTED, GROUPS.PROTECTED.ToString());
            fileNameForGroup.Add(GROUPS.PROTECTED_LOSS, "LOSS");
        }

        #endregion

        #region Public abstract methods

        /// <summary>
        /// Clear the result of the facade calculation.
        /// </summary>
        /// <param name="serviceDetails">Details of the facade calculation.</param>
        public abstract void ClearResults(ServiceDetails serviceDetails);
        public abstract void WriteResults(List<Mesh> meshes, GROUPS group, string headerInfo, bool createMesh = true);
        public abstract double GetAverage(List<Mesh> meshes, int resultIndex);
        public abstract double GetTotalMeshArea(List<Mesh> meshes);

        #endregion

        #region Public methods

        /// <summary>
        /// Initialise  WriteResultsFacade.
        /// </summary>
        /// <param name="serviceDetails">Details of the facade calculation, including its meshes.</param>
        public void InitialiseFacadeResult(ServiceDetails serviceDetails, double legendMultiplier, bool createResultTexts)
        {
            try
            {
                // Legend images go under the job folder's Images/FacadeLegend; `CreateDirectory`
                // makes every missing folder and does nothing if it already exists.
                LegendDir = Path.Combine(entBll.DocumentJobFolder, "Images", "FacadeLegend");
                Directory.CreateDirectory(LegendDir);
                this.LegendMultiplier = legendMultiplier;
                this.HasExGroup = serviceDetails.RenderingGroups.Contains(GROUPS.EXPOSED);
                this.HasPrGroup = serviceDetails.RenderingGroups.Contains(GROUPS.PROTECTED);
                this.HasBothGroups = this.HasExGroup && this.HasPrGroup;

                this.LegendMode = LegendSettings.Instance.LegendMode;
                this.regulation = serviceDetails.Regulation;
                this.calculationType = serviceDetails.Calc_Type;
                this.ShowRatioWithSteps = LegendSettings.Instance.ShowRatioWithSteps;
                this.FacadeOffset = Settings.Instance.ConfigSection.Facade.Offset;
                // `LegendMode` is passed by reference, so the legend settings may change the mode
                // that was read just above; the pass/fail check below sees the updated value.
                this.calcTypeLegendInfo = LegendSettings.Instance.GetCalcTypeActiveLegendInfo(this.calculationType, ref this.LegendMode);

                HashSet<CalculationType> OnlyExposedCalcTypes = new HashSet<CalculationType>()
                {
                    CalculationType.EU14351Whole,
                    CalculationType.NCCBASIX_V1
                };

                // Unless the calculation type is `EU14351Whole` or `NCCBASIX_V1`, pass/fail mode
                // with both groups present clears both group flags.
                if (!OnlyExposedCalcTypes.Contains(calculationType))
                {
                    if (LegendMode == LegendMode.PassFail && HasBothGroups)
                    {
                        HasExGroup = false;
                        HasPrGroup = false;
                    }
                }

                //logic for showing percentage results.
                ReportArgs reportArgs = new ReportArgs
                {
                    Message = string.Format("Creating Mesh"),
                    TotalJobs = serviceDetails.Meshes?.Count ?? 0
                };
                // TotalJobs is zero when the mesh list is null; mesh handling below is then
                // skipped.
                Events.OnReportStarted(this, reportArgs);

                // A null mesh list skips naming, the offset step and the report hook, leaving
                // `FacadeName` empty.
                var results = serviceDetails.Meshes;
                if (results != null)
                {
                    FacadeName = GetFacadeName(results);
                    // The moving offset is applied to the vertices of the meshes held by
                    // `serviceDetails`, so the change affects those shared objects, not a copy.
                    if (serviceDetails.IsModelMoved)
                    {
                        foreach (Mesh m in serviceDetails.Meshes)
                        {
                            m.Vertices.ForEach(v =>
                            {
                                v.Transfer(serviceDetails.MovingOffset.X, serviceDetails.MovingOffset.Y, serviceDetails.MovingOffset.Z);
                            });
                        }
                    }

                    // Runs after the offset step, so the subclass hook sees vertices that have
                    // already been given the moving offset.
                    InitialiseMeshForReport(serviceDetails.Meshes);
                }
                // A connection on the service details overrides the one given to the constructor;
                // a null one keeps the constructor's connection.
                if (serviceDetails.ConnectionDal != null)
                    this.conn = serviceDetails.ConnectionDal;

                this.createResultTexts = createResultTexts;
       
            }
            catch (Exception ex)
            {
                // The error is logged and shown to the user as a warning, then rethrown, so the
                // caller still sees the failure.
                Logger.Log(ex.Message);
                SELLARIOMessageBox.ShowWarning("Facade Analysis", ex.Message);
                throw ex;
            }
        }

        #endregion

        /// <summary>
        /// Hook for subclasses to prepare meshes for the report; the base does nothing.
        /// </summary>
        protected virtual void InitialiseMeshForReport(List<Mesh> meshes)
        {

        }

        #region Gradient and banded contour

        /// <summary>
        /// Scale the legend for all meshes in the group.
        /// </summary>
        /// <param name="meshes">Meshes of the facade analysis.</param>
        /// <param name="resultIndices">Indices of the results to scale.</param>
        /// <param name="legendMultiplier">The legend multiplier of this calculation.</param>
        public virtual void ScaleResults(List<Mesh> meshes, List<int> resultIndices, double legendMultiplier)
        {
        }

        #endregion

        #region GetFacadeMeshResults

        /// <summary>
        /// Requires `InitialiseFacadeResult` to have set `calculationType`, `regulation`,
        /// `LegendMode` and `calcTypeLegendInfo`. Each quad's colour is taken from the legend band
        /// chosen for the result that belongs to the given group.
        /// </summary>
        public virtual void GetFacadeMeshResults(List<Mesh> meshes, GROUPS group)
        {
            CalculationResults calcTypeDefaultResults = CalculationResults.GetInstance(this.calculationType, this.regulation, "meter");

            if (this.ShowRatioWithSteps)
            {
                // Totals are reset on every call, so repeated calls do not add onto the previous
                // percentages.
                applyRatioLock = new object();
                foreach (var legendResult in this.calcTypeLegendInfo.LegendResults)
                    legendResult.ResultPercent = 0;
            }

              // Meshes are processed concurrently; each quad's face is written by only one
              // iteration, and the shared legend totals are locked.
              Parallel.ForEach(meshes,  m =>
                {
                    foreach (Quad q in m.Quads)
                    {
                        int legendIndex = -1;

                        var result = q.Results[calcTypeDefaultResults.FacadeResultIndicesByGroup[group]];
                        // Band and gradient modes pick a band from the value alone; pass/fail mode
                        // also uses the extra result pair and the face normal. Any other mode
                        // leaves the index at -1.
                        if (this.LegendMode == LegendMode.Band || this.LegendMode == LegendMode.Gradient)
                            legendIndex = calcTypeDefaultResults.GetBandResultLegendIndex(this.calcTypeLegendInfo, result, group);
                        else if (this.LegendMode == LegendMode.PassFail)
                        {
                            var extra = calcTypeDefaultResults.GetFacadeExtraResult(q.Results);
                            legendIndex = calcTypeDefaultResults.GetPassFailResultLegendIndex(this.calcTypeLegendInfo, result, extra.Item1,extra.Item2, group, q.Face.Normal);
                        }


                        // A negative index, whether from an unhandled mode or from a helper that
                        // found no band, paints the face black and adds nothing to the totals.
                        q.Face.Color = (legendIndex >= 0) ? this.calcTypeLegendInfo.LegendResults[legendIndex].Color
                                                           : Color.Black;
                        if (this.ShowRatioWithSteps && legendIndex >= 0 && applyRatioLock != null)
                        {
                            // ResultPercent is summed here as raw area and converted to a
                            // percentage only after the loop. It is reset to zero before the
                            // loop, so each run starts from empty totals.
                            lock (applyRatioLock)
                                this.calcTypeLegendInfo.LegendResults[legendIndex].ResultPercent += q.Face.Area;
                        }

                    }
                }); 

            //Calculate the real percentage results.
            if (this.ShowRatioWithSteps)
            {
                // Percentages are taken against the meshes' total `SurfaceArea`. For example, band
                // areas of 30 and 10 over a total of 50 give 60 and 20, and the 20 left over is
                // black quads.
                var totalArea = meshes.Sum(m => m.SurfaceArea);
                for(int z =0; z < this.calcTypeLegendInfo.LegendResults.Count; z ++)
                {
                    this.calcTypeLegendInfo.LegendResults[z].ResultPercent = (this.calcTypeLegendInfo.LegendResults[z].ResultPercent * 100) / totalArea;
                }
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Returns the name of the first non-null mesh whose name is not blank. A null list, or one
        /// with no named mesh, gives an empty string.
        /// </summary>
        protected string GetFacadeName(List<Mesh> meshes)
        {
            if (meshes is not null)
            {
                var mesh = meshes.Where(m => m is not null && !string.IsNullOrWhiteSpace(m.Name)).FirstOrDefault();
                if (mesh is not null)
                    return string.Format("{0}", mesh.Name);
            }

            return string.Empty;
        }

        /// <summary>
        /// Groups missing from the constructor's map yield an empty string rather than an
        /// exception.
        /// </summary>
        protected string GetFileNameForGroup(GROUPS group)
        {
            if (!fileNameForGroup.ContainsKey(group))
                return "";

            return fileNameForGroup[group];
        }

        protected string GetFacadeLayerName(CalculationType calcType, string facadeName, GROUPS group)
        {
            // For example, facade "Tower", type `DF` and group `PROTECTED_LOSS` give
            // "Tower_DF_LOSS_Facade".
            return string.Format("{0}_{1}_{2}_Facade", facadeName, calcType, GetFileNameForGroup(group));
        }

        #endregion

        #region Private methods
        protected virtual void DrawResultText(List<Mesh> meshes, CalculationType calcType, GROUPS group)
        {

        }
        protected virtual Color InterpolateColor(List<LegendResult> legendResults, LegendMode legendMode, double value)
        {
            return LegendSettings.InterpolateColor(legendResults, this.LegendMode, value);
        }

        /// <summary>
        /// The base returns an empty string; subclasses override it to produce a texture image.
        /// </summary>
        protected virtual string CreateTextureImage(List<LegendResult> legendResults, Face face, List<GridPoint> gps, string fileName, int resultIndex)
        {
            return "";
        }

        #endregion
    }
}
