/*
 * Draws a per-direction result for one room. Around every grid point, each view division becomes a
 * small arc-edged wedge, coloured from that division's result through the legend. Optional text is
 * placed at the wedge's edge. All wedges go into one block, whose instance and definition ids
 * become the room's only ids in the given slot. The texts are written on their own layer
 * afterwards.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BraneNo.WriteResults
{
    class WriteResultsSGA : WriteResultsClimate
    {
        public WriteResultsSGA()
            : base()
        {
        }

        protected override void DrawResults(Room room, ServiceDetails serviceDetails, Helper.GROUPS group, int cntrIdIndx)
        {


            double contourHeight = room.CalculationHeight;
            string layerName = roomBll.CreateContourLayer(room.LayerId, this.calculationType, group, conn, false, string.Empty);

            //Glare Calculation Parameters
            int divAngle = serviceDetails.GlareViewDivs;
            // Each division spans 360/divAngle degrees, so divAngle 8 gives 45°. With 0 divisions
            // the inner loop draws nothing.
            double angle = Helper.ToRadian(360.0 / divAngle);
            double limDist = room.GridSpacing * 0.4; //Distance from the grid point to line start/end
            // Each wedge is trimmed by 5° on both sides, so neighbours leave a gap; division 0 of
            // 8 spans 5° to 40°.
            double sideInc = Helper.ToRadian(5);

            List<Face> faces = new List<Face>();
            List<Text> texts = new List<Text>();
            string textLayerName = string.Format("{0}Text", layerName);

            this.calcTypeLegendInfo.InitializeLegendResults(legendMode, group);
            foreach (GridPoint gp in room.AreaGridPoints)
            {
                for (int i = 0; i < divAngle; i++)
                {
                    // Results must hold at least divAngle values per grid point. Each value is
                    // scaled by 100 before colouring and text, e.g. 0.25 becomes 25.
                    double factor = gp.Results[i] * 100;
                    double start = i * angle + sideInc;
                    double end = (i + 1) * angle - sideInc;

                    Face face = new Face();

                    //translate point to two outer polyline points
                    LightVector start3D = new LightVector(Math.Cos(start), Math.Sin(start), 0);
                    LightVector end3D = new LightVector(Math.Cos(end), Math.Sin(end), 0);
                    face.Normal = (Vector)room.Face.Normal.Clone();
                    face.Vertecies = new List<Point3D>()
                    { Point3D.FromLightVector(gp.Point), Point3D.FromLightVector(gp.Point.Extent(start3D, limDist)),
                        Point3D.FromLightVector(gp.Point.Extent(end3D, limDist))};
                    // The arc segment's bulge is tan(sweep/4), the usual polyline bulge; a 35°
                    // sweep gives tan(8.75°). The two straight edges have bulge 0.
                    face.Bulges = new List<double>() { 0, Math.Tan((end - start) / 4), 0 };

                    face.Color = InterpolateColor(calcTypeLegendInfo.LegendResults, this.legendMode, factor);

                    face.Closed = true;
                    face.LayerName = layerName;
                    faces.Add(face);

                    if (ResultsState.CreateResultText)
                    {
                        string text = ResultsState.ResultToText(new[] { factor }, 0);
                        // The text sits at the wedge's first outer point.
                        texts.Add(CreateText(text, face.Vertecies[1], up, contourHeight, textLayerName, ResultsState.State.FontSize, Color.White));
                    }
                }
            }

            // The block name combines room id, calculation type and group, so each room and group
            // gets its own block.
            Block block = new Block(string.Format("{0}_{1}_{2}", room.UniqueId, calculationType, group), Point3D.Zero);
            block.LayerName = layerName;

            uiBase.EntityBll.InsertFace(faces.ToArray(), conn, true, block);
            if (room.ContourIds[cntrIdIndx] == null)
            {
                room.ContourIds[cntrIdIndx] = new ContourIdsWrapper();
            }
            else
            {
                room.ContourIds[cntrIdIndx].Ids.Clear();
            }
            // Both the block's id and its definition id are stored in the slot, which was created
            // or emptied just before.
            room.ContourIds[cntrIdIndx].Ids.Add(block.Id);
            room.ContourIds[cntrIdIndx].Ids.Add(block.DefinitionId);

            if (ResultsState.CreateResultText)
            {
                uiBase.EntityBll.CreateLayer(textLayerName, Color.White, false, false, false, conn);
                txtBll.CreateTexts(texts);
            }
        }
    }
}
