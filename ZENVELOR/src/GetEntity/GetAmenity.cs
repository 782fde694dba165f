/*
 * Prepares outdoor amenity areas for an illuminance run under PDS566. It fixes the diagram type,
 * resolves the amenities from the current selection or a group, and clears earlier results. It
 * then makes sure each amenity has area and perimeter grid points and resets their normals,
 * positions and result slots. For a moved model it shifts each amenity back by the moving offset.
 * It returns the amenity count, and logs any exception and returns 0.
 */
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using ZENVELOR.UIBase;

namespace ZENVELOR.GetEntity
{
    /// <summary>
    /// Prepares outdoor amenity areas for an illuminance run; on failure it logs and reports 0
    /// rather than throwing.
    /// </summary>
    class GetAMENITY : GetEntityBase
    {
        public override Regulations GetRegulation() => Regulations.PDS566;
        protected override int PrepareEntity(SelectionMode selectMode, string groupName, ServiceDetails serviceDetails)
        {
            try
            {
                // The diagram type is set before the None check, so it is Illuminance even when
                // nothing is prepared.
                serviceDetails.DiagramTypes = new List<Diagram_Type>() { Diagram_Type.Illuminance };
                if (selectMode == SelectionMode.None)
                {
                    return 0;
                }
                else if (selectMode == SelectionMode.Selected)
                {
                    // A selection is refreshed from the supplied amenities, and the refreshed list
                    // replaces the old one.
                    serviceDetails.Amenities = amenityBll.Reload(serviceDetails.Amenities);
                }
                else if (selectMode == SelectionMode.ALL)
                {
                    // "AG_ALL" rebuilds its group from every amenity so that the group matches the
                    // current model.
                    if (groupName == "AG_ALL")
                    {
                        // The same GetAll list feeds both the rebuilt group's face IDs and the
                        // amenities to prepare.
                        serviceDetails.Amenities = amenityBll.GetAll();
                        uiBase.GroupBll.Delete(groupName);

                        List<ID> allIDs = serviceDetails.Amenities.Select(a => a.Face.Id).ToList();
                        uiBase.GroupBll.Add(groupName, allIDs);
                    }
                    else
                    {
                        // Other group names are resolved by name, and the group itself is left
                        // unchanged.
                        serviceDetails.Amenities = amenityBll.GetBy(groupName);
                    }
                }
                // Results are cleared before the grid points are reset below, so the fresh -1
                // markers are the last values written.
                WriteResultsInstance.ClearResults(serviceDetails);

                // The product is read once; only the Illuminance product overwrites point normals
                // with the face normal, and other products keep each point's existing normal.
                var productName = GetProductName();

                foreach (Amenity amnt in serviceDetails.Amenities)
                {
                    AmenityRegisterBll amntRgstr = AmenityRegisterBll.GetInstance();
                    // The grid is rebuilt when either point list is empty, which replaces both
                    // lists.
                    if (amnt.AreaGridPoints.HasNoElement() || amnt.PerimeterGridPoints.HasNoElement())
                    {
                        amntRgstr.CreateGridPoints(amnt);
                    }

                    // These are read after any grid rebuild, so rebuilt points get the same height
                    // and normal.
                    double calculationHeight = amnt.CalculationHeight;
                    bool isFaceHorizontal = amnt.Face.IsHorizontal();
                    LightVector rmNormal = amnt.Face.Normal.ToLightVector();

                    foreach (GridPoint item in amnt.AreaGridPoints)
                    {
                        if (productName == Product.Illuminance)
                        {
                            item.Normal = rmNormal;
                        }

                        // Horizontal faces take the calculation height as an absolute Z; other
                        // faces are nudged 0.001 along the point normal.
                        if (isFaceHorizontal)
                        {
                            // The Z value is set outright, not added: a calculation height of 0.85
                            // puts every point at Z 0.85, whatever its earlier Z was.
                            item.Point.Z = calculationHeight;
                        }
                        else
                        {
                            // Extent's result is assigned back, and the nudge follows item.Normal,
                            // which equals the face normal only under the Illuminance product.
                            item.Point = item.Point.Extent(item.Normal, 0.001);
                        }
                        // Marks both results as not yet calculated.
                        item.Results = new double[] { -1, -1 };
                    }
                    // Perimeter points and inner-face points are handled only when the amenity has
                    // perimeter points.
                    if (amnt.PerimeterGridPoints.HasElement())
                    {
                        foreach (GridPoint item in amnt.PerimeterGridPoints)
                        {
                            if (productName == Product.Illuminance)
                            {
                                item.Normal = rmNormal;
                            }

                            if (isFaceHorizontal)
                            {
                                item.Point.Z = calculationHeight;
                            }
                            else
                            {
                                item.Point = item.Point.Extent(item.Normal, 0.001);
                            }
                            item.Results = new double[] { -1, -1 };
                        }
                        // Inner-face perimeter points get zeroed results rather than -1 and keep
                        // their geometry unchanged.
                        if (amnt.Face.InnerFaces.HasElement())
                        {
                            foreach (Face inner in amnt.Face.InnerFaces)
                            {
                                // These points belong to the inner Face objects, not to the
                                // amenity's own perimeter list.
                                List<GridPoint> innerGrids = inner.PerimeterGridPoints;
                                if (innerGrids.HasElement())
                                {
                                    foreach (GridPoint item in innerGrids)
                                    {
                                        // A new double[2] holds {0, 0}.
                                        item.Results = new double[2];
                                    }
                                }
                            }
                        }
                    }
                }

                // The shift runs after the grids are set, so the calculation height is moved along
                // with the points.
                if (serviceDetails.IsModelMoved)
                {
                    foreach (Amenity rm in serviceDetails.Amenities)
                    {
                        // Each amenity moves by the negated offset: an offset of (10, 5, 0) moves
                        // it by (-10, -5, 0), grid points and height included.
                        rm.Transfer(-serviceDetails.MovingOffset.X, -serviceDetails.MovingOffset.Y, -serviceDetails.MovingOffset.Z);
                    }
                }

                return serviceDetails.Amenities.Count;
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                // Failures are logged and reported as 0, the same value that None returns.
                return 0;
            }
        }

    }
}
