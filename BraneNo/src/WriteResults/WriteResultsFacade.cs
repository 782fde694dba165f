/*
 * Writes facade analysis results into the drawing and prepares the matching report data.
 * InitialiseMeshForReport keeps a separate copy of the result meshes for the report, and
 * ScaleResults multiplies chosen result slots in place. WriteResults works inside one transaction
 * on the shared connection. It creates a layer named from the calculation type, facade name and
 * group, inserts the meshes there along with a legend image, and can add per-quad value labels on
 * a matching "_Text" layer. ClearResults finds entities by those same layer names and deletes
 * them. Both methods dispose the connection when they finish.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using ZENVELOR.WPFControls.View;
using ZENVELOR.WriteResults;
using ZENVELORHelper;

namespace BraneNo.WriteResults
{
    /// <summary>
    /// Write facade results to Autocad drawing
    /// </summary>
    internal class WriteResultsFacade : WriteResultsFacadeBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="entityBll"></param>
        /// <param name="facadeBll"></param>
        /// <param name="connDal"></param>
        /// <param name="events"></param>
        public WriteResultsFacade(EntityBll entityBll, FacadeBll facadeBll, IConnectionDal  connDal, Events events) : base(entityBll, facadeBll, connDal, events)
        {
        }

        /// <summary>
        /// Initialise meshes for report 
        /// </summary>
        /// <param name="meshes"></param>
        protected override void InitialiseMeshForReport(List<Mesh> meshes)
        {
            // Clearing first makes each call replace the report copy rather than append to it, so
            // input with no elements leaves the report copy empty.
            MeshesForReport.Clear();

            if (meshes.HasNoElement())
                return;

            foreach (var mesh in meshes)
            {
                // Each quad gets a new Results array filled element by element, so later changes
                // to the source arrays, such as ScaleResults, do not reach the report copy.
                Mesh meshNew = new Mesh();
                foreach (var quad in mesh.Quads)
                {
                    var quadNew = new Quad
                    {
                        Results = new double[quad.Results.Length],
                        Face = quad.Face
                    };
                    for (int i = 0; i < quad.Results.Length; i++)
                        quadNew.Results[i] = quad.Results[i];
                    meshNew.Quads.Add(quadNew);
                }
                meshNew.SurfaceArea = mesh.SurfaceArea;
                MeshesForReport.Add(meshNew);
            }
        }

        /// <summary>
        /// Scale results in results meshes
        /// </summary>
        /// <param name="meshes"></param>
        /// <param name="resultIndices"></param>
        /// <param name="legendMultiplier"></param>
        public override void ScaleResults(List<Mesh> meshes, List<int> resultIndices, double legendMultiplier)
        {
            // Scaling changes the given meshes in place and returns nothing.
            foreach (var mesh in meshes)
            {
                foreach (var quad in mesh.Quads)
                {
                    if (quad.Results.HasNoElement())
                        continue;

                    for (int i = 0; i < quad.Results.Length; i++)
                    {
                        // Only slots listed in resultIndices are scaled. For example, indices {0,
                        // 2} with multiplier 100 turn Results [0.1, 0.2, 0.3] into [10, 0.2, 30].
                        if (resultIndices.Contains(i))
                            quad.Results[i] *= legendMultiplier;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the model results.
        /// </summary>
        /// <param name="meshes">The result meshes.</param>
        /// <param name="group"></param>
        /// <param name="headerInfo"></param>
        /// <param name="createMesh"></param>
        public override void WriteResults(List<Mesh> meshes, Helper.GROUPS group, string headerInfo, bool createMesh)
        {
            try
            {

                // When createMesh is false, nothing is drawn, and only the report details and
                // window focus are handled.
                if (createMesh)
                {
                    // Layer creation, mesh insertion and labels share one transaction. If any step
                    // throws, the commit below is skipped and the catch block reports the error.
                    conn.StartTransaction();

                    calcTypeLegendInfo.InitializeLegendResults(LegendMode, group);
                    GetFacadeMeshResults(meshes, group);

                    //Get facade name
                    string facadeName = GetFacadeLayerName(calculationType, FacadeName, group);
                    // ClearResults rebuilds this same layer name to find the meshes, so both
                    // methods must derive it the same way.
                    entBll.CreateLayer(facadeName, Color.FromArgb(Settings.Instance.ConfigSection.Color.LabelWin), false, false, false, conn);
                    fcdBll.InsertMeshes(meshes, facadeName, conn, 0, Settings.Instance.ConfigSection.Facade.Offset);

                    // The legend image takes the layer name, so each calculation type and group
                    // pair gets its own file in LegendDir.
                    string legendImagePath = Path.Combine(LegendDir, facadeName + ".png");
                    calcTypeLegendInfo.CreateLegendResultImage(legendImagePath, headerInfo, LegendSettings.Instance.LegendKeyTextColor, true);
                    if (createResultTexts)
                    {
                        DrawResultText(meshes, calculationType, group);
                    }

                    conn.CommitTransaction();
                }

                // Report details are set for one group only: BOTH when both groups exist,
                // otherwise INTERIOR.
                if ((HasBothGroups && group == Helper.GROUPS.BOTH) || (!HasBothGroups && group == Helper.GROUPS.INTERIOR))
                {
                    //Initalise service details for report
                    ServiceDetailForReport = new ServiceDetails
                    {
                        Meshes = MeshesForReport,
                        Calc_Type = calculationType,
                        ModelGroup = FacadeName,
                        VertexCalculation = false,
                        RenderingGroups = new List<Helper.GROUPS> { group }
                    };
                }

                Helper.SetFocus(entBll.MainWindowHandlePtr);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex.Message);
                SELLARIOMessageBox.ShowError("Facade Analysis", ex.Message);
            }
            finally
            {
                // The event is raised in finally, so listeners hear of it even after a failure.
                Events.OnReportCreated(this, null);
                // The connection is disposed after every call, so each later call relies on conn
                // being usable again.
                conn?.Dispose(false);
            }
        }

        /// <summary>
        /// Clears the model results.
        /// </summary>
        public override void ClearResults(ServiceDetails serviceDetails)
        {
            try
            {
                conn.StartTransaction();

                Helper.CalculationType calcType = serviceDetails.Calc_Type;

                var ids = new List<ID>();
                // NONE has no layer of its own and is skipped.
                foreach (var group in serviceDetails.RenderingGroups)
                {
                    if (group == Helper.GROUPS.NONE)
                        continue;

                    var layerName = GetFacadeLayerName(calcType, FacadeName, group);

                    var meshIds = entBll.GetEntitiesByLayer(layerName, conn);
                    if (meshIds.HasElement())
                        ids.AddRange(meshIds);

                    // The "_Text" suffix matches the layer name that DrawResultText builds for the
                    // value labels.
                    var textIds = entBll.GetEntitiesByLayer(layerName + "_Text", conn);
                    if (textIds.HasElement())
                        ids.AddRange(textIds);
                }

                // The BOTH layers are added even when RenderingGroups does not list BOTH, so
                // combined results are cleared as well.
                if (HasBothGroups)
                {
                    var layerName = GetFacadeLayerName(calcType, FacadeName, Helper.GROUPS.BOTH);

                    var meshIds = entBll.GetEntitiesByLayer(layerName, conn);
                    if (meshIds != null && meshIds.Length > 0)
                        ids.AddRange(meshIds);

                    var textIds = entBll.GetEntitiesByLayer(layerName + "_Text", conn);
                    if (textIds.HasElement())
                        ids.AddRange(textIds);
                }

                // Deletion happens in a single call, and it is skipped when none of the layers
                // held entities.
                if (ids.Count > 0)
                    entBll.DeleteEntity(ids.ToArray(), conn);

                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
            finally
            {
                conn?.Dispose(false);
            }
        }

        /// <summary>
        /// Get total mesh area
        /// </summary>
        /// <param name="meshes"></param>
        /// <returns></returns>
        public override double GetTotalMeshArea(List<Mesh> meshes)
        {
            // Adds up every face area across all meshes. An empty list gives 0.
            return meshes.SelectMany(m => m.Quads).Sum(q => q.Face.Area);
        }

        public override double GetAverage(List<Mesh> meshes, int resultIndex)
        {
            // LINQ Average throws InvalidOperationException when there are no quads. For example,
            // values 1 and 3 at resultIndex with LegendMultiplier 10 give 20.
            return meshes.SelectMany(m => m.Quads).Average(q => q.Results[resultIndex]) * LegendMultiplier;
        }

        protected override void DrawResultText(List<Mesh> meshes, Helper.CalculationType calcType, Helper.GROUPS group)
        {
            var texts = new List<Text>();
            // The result slot to label depends on both the calculation type and the group.
            int resultIndex = fcdBll.GetResultBasedIndex(calcType, group);

            //Get facade name
            string facadeName = GetFacadeLayerName(calcType, FacadeName, group) + "_Text";
            entBll.CreateLayer(facadeName, Color.White);

            // Meshes are inserted at the configured facade offset, and labels are pushed 0.001
            // further along the face normal than that.
            double extentDistance = Settings.Instance.ConfigSection.Facade.Offset + 0.001;
            // Each label sits at its face centre shifted by the document's last translation point.
            var trans = entBll.DocumentUserData.LastTranslationPoint;

            foreach (var mesh in meshes)
            {
                foreach (var quad in mesh.Quads)
                {
                    // Each quad gets one label showing its result at resultIndex, formatted by
                    // WrapNumberToText with argument 2.
                    var text = new Text(UIHelper.WrapNumberToText(quad.Results[resultIndex], 2), quad.Face.Centre + trans, quad.Face.Normal);
                    text.Location.Extent(text.Normal, extentDistance);
                    text.Allignment = ContentAlignment.MiddleCenter;
                    text.Color = Color.White;
                    text.Height = 0.08;
                    text.LayerName = facadeName;
                    text.Rotation = 0;
                    texts.Add(text);
                }
            }

            //Write results to texts
            var textBll = new TextBll();
            // All labels are created in one call after the loop has built them.
            textBll.CreateTexts(texts);
        }
    }
}
