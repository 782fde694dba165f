/*
 * Builds the grid of calculation points for a room, using a local frame aligned with the room's
 * first face edge for horizontal grids and the base class otherwise. For a horizontal grid it
 * adjusts the grid spacing, re-expresses the face vertices in a frame whose origin is the first
 * vertex and whose direction is 90° from the first edge, and generates the grid there. It then
 * maps the points back and sets their height. The face vertices are restored in a finally block,
 * so the face geometry is shared state that must be put back whether or not the grid step
 * succeeds.
 */
using System;
using System.Collections.Generic;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;

namespace BraneNo.BusinessLayer.RegisterBlls
{
    internal class AcadAmenityRegisterBll : AmenityRegisterBll
    {
        protected override void CreateGridPoints(Room entity, bool isHorizontal)
        {
            // Only horizontal grids use the edge-aligned frame; any other orientation goes
            // unchanged to the base implementation.
            if (isHorizontal)
            {
                #region New Algorithm In 2015 - 7 - 13

                CoordinateSystem coordSys = null;
                CoordinateSystem coordSysDefault = CoordinateSystem.GetWorldUCS();
                try
                {
                    // If an edge length is an exact multiple of the spacing, points would fall on
                    // the edge, so the spacing is nudged; e.g. edge 10 with spacing 2.5 leaves
                    // remainder 0, so spacing becomes 2.5001. Only the first matching edge
                    // triggers this.
                    foreach (var line in entity.Face.Edges)
                    {
                        var tmpRemainder = line.Length % entity.GridSpacing;
                        if (Entity.isZero(tmpRemainder) || Entity.IsEqual(tmpRemainder, entity.GridSpacing))
                        {
                            entity.GridSpacing = entity.GridSpacing + 0.0001;
                            break;
                        }
                    }

                    entity.Face.CreatePrimeterValues(entity.GridSpacing);

                    // The frame direction is the first edge's 2D angle plus a quarter turn, so the
                    // grid rows follow that edge.
                    var angle = new Vector(entity.Face.Vertecies[0], entity.Face.Vertecies[1]).Angle2D + Math.PI / 2;
                    var vUnit = new Vector(Math.Cos(angle), Math.Sin(angle), 0);
                    coordSys = CoordinateSystem.Create(entity.Face.Vertecies[0], vUnit);

                    var insertH = entity.CalculationHeight;
                    // The vertices are moved into the local frame before the bounding box is
                    // recalculated, so grid generation works on the rotated outline.
                    entity.Face.Vertecies = this.Move(entity.Face.Vertecies, coordSys, coordSysDefault);
                    entity.Face.CalculateBoundingBox();

                    var countPoints = entity.Face.CreateGridPoints(entity.GridSpacing, entity.GridSpacing);
                    // A face that yields no grid points raises an exception, which the empty catch
                    // absorbs, leaving the area grid as generated so far.
                    if (countPoints == 00)
                        throw new ArithmeticException();

                    var ch = entity.CalculationHeight;
                    var points = new List<Point3D>();

                    for (int i = 0; i < entity.AreaGridPoints.Count; i++)
                    {
                        var gp = entity.AreaGridPoints[i];
                        points.Add(new Point3D(gp.Point.X, gp.Point.Y, ch));
                    }

                    // The arguments are reversed from the earlier move, taking the points from the
                    // local frame back to world coordinates.
                    points = Move(points, coordSysDefault, coordSys);

                    for (int i = 0; i < points.Count; i++)
                    {
                        entity.AreaGridPoints[i].Point.X = points[i].X;
                        entity.AreaGridPoints[i].Point.Y = points[i].Y;
                        // Z is set from the calculation height after the move, so only X and Y
                        // come from the transformed points.
                        entity.AreaGridPoints[i].Point.Z = insertH;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // coordSys is non-null only once the local frame exists, so the vertices are
                    // moved back only after they could have been moved out.
                    if (coordSys != null)
                    {
                        entity.Face.Vertecies = this.Move(entity.Face.Vertecies, coordSysDefault, coordSys);
                        entity.Face.CalculateBoundingBox();
                        entity.Face.CalculateCenter();
                    }
                }

                #endregion
            }
            else
            {
                base.CreateGridPoints(entity, isHorizontal);
            }
        }
    }
}
