using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using System;
using System.Linq;
using Face = Autodesk.Revit.DB.Face;
using Material = Autodesk.Revit.DB.Material;
using Mesh = Autodesk.Revit.DB.Mesh;
using Room = Autodesk.Revit.DB.Architecture.Room;

namespace ZallaRia.DataAccessLayer
{
    /// <summary>
    /// Exposes methods used to trangulate a Wall in Revit
    /// </summary>
    internal class RevitWallTriangulateDal : RevitTriangulateDal
    {
        /// <summary>
        /// Reused for every normal lookup on the interior side face.
        /// </summary>
        UV uv = new UV(0, 0);
        /// <summary>
        /// These fields hold state for the wall being processed and are read by
        /// TriangulateSolidByFace and SetMaterial, so Triangulate must set them before
        /// base.Triangulate runs.
        /// </summary>
        private Phase currentPhase;
        private XYZ wallNormal;
        private XYZ innerFaceOrientation;
        private Face innerFace;
        private bool isInnerFace = false;
        /// <summary>
        /// Distance a probe point is moved off a face before asking for a room; it is in Revit
        /// internal units.
        /// </summary>
        double offsetFromFace = 3.2;
        /// <summary>
        /// Width of the wall being processed, used when probing; walls thinner than 1.5 use 1.5.
        /// </summary>
        double wallWidth = 1.5;

        protected override void Triangulate(Element element, ElementTriangulationOptions elementTriOptions)
        {
            try
            {
                if (element is Wall)
                {
                    wallNormal = (element as Wall).Orientation;

                    // Set for each wall, with 1.5 as the floor.
                    wallWidth = Math.Max((element as Wall).Width, 1.5);

                    // Cleared for each wall so a side face from an earlier wall is never compared
                    // with this one.
                    innerFace = null;
                    innerFaceOrientation = null;
                    if (_detectInteriorSurfaces)
                    {
                        var sideFaces = HostObjectUtils.GetSideFaces(element as Wall, ShellLayerType.Interior);
                        if (sideFaces.HasElement())
                        {
                            // Only the first interior side face is kept for the later area and
                            // orientation match.
                            innerFace = element.GetGeometryObjectFromReference(sideFaces[0]) as Face;
                            if (innerFace != null)
                            {
                                innerFaceOrientation = innerFace.ComputeNormal(uv);
                            }
                        }
                    }
                    currentPhase = hostDocument.GetElement((element as Wall).CreatedPhaseId) as Phase;

                    // Each member of a stacked wall is triangulated on its own before the host
                    // wall itself.
                    if ((element as Wall).IsStackedWall)
                    {
                        foreach(var ele in (element as Wall).GetStackedWallMemberIds())
                        {
                            Element stackedEle = hostDocument.GetElement(ele);
                            if(stackedEle != null)
                            {
                                base.Triangulate(stackedEle, elementTriOptions);
                            }
                        }
                    }

                    // If it's a curtain wall
                    if ((element as Wall).WallType.Kind == WallKind.Curtain)
                    {
                        try
                        {
                            var panels = (element as Wall).CurtainGrid.GetPanelIds();
                            if (panels.Count > 0)
                            {
                                foreach (var panelId in panels)
                                {
                                    //Dont triangulate panel idnependently if it has been selected to be
                                    //triangulated as it will trigger an automatic trinagulation of the doors and windows.
                                    if (hostDocument.IsLinked)
                                    {
                                        if (idsToTriangulateLinkedModel.Contains(panelId))
                                            continue; // Skip this element
                                    }
                                    else
                                    {
                                        if (idsToTriangulate.Contains(panelId))
                                            continue; // Skip this element
                                    }

                                    Element panel = hostDocument.GetElement(panelId);
                                    if (panel != null)
                                    {
                                        this.TriangulateObjType(panel);
                                    }
                                }
                            }
                        }
                        catch 
                        {
                        }
                        
                    }
                }

                base.Triangulate(element, elementTriOptions);
            }
            catch (Exception e)
            {
                // A failing wall is logged and skipped, so one bad wall does not stop the
                // conversion.
                Helper.Logger.Log(e, $"Failed to triangulate wall {RevitVersionHandler.GetElementIdAsLongValue(element.Id)}");
            }
        }

        /// <summary>
        /// Prepare a list of Triangles for a wall created by Model Face creation
        /// </summary>
        /// <param name="solid">Face whose mesh is to be triangulated</param>
        /// <param name="elementTriOptions">The family metadata of an instance of the given element.</param>
        protected override void TriangulateSolidByFace(Solid solid, ElementTriangulationOptions elementTriOptions)
        {
            try
            {
                if (solid.Faces.Size == 0)
                    return;

                foreach (Face wallFace in solid.Faces)
                {
                    Mesh faceMesh = wallFace.Triangulate(faceTriangulationLevelOfDetail);

                    if (faceMesh != null && faceMesh.NumTriangles > 0)
                    {
                        if (_detectInteriorSurfaces)
                        {
                            // The bounding box is in the face's UV space, so its centre is a
                            // parameter point and not a model point.
                            var boundingBox = wallFace.GetBoundingBox();
                            var uvMidPoint = (boundingBox.Min + boundingBox.Max) * 0.5;
                            var thisOrientation = geometryTransform.Inverse.OfVector(wallFace.ComputeNormal(uvMidPoint));
                            // Reset for each face so a result from the previous face never carries
                            // over into SetMaterial.
                            isInnerFace = false;
                            // The check for the normal of the face ending up within a Room seems to work reasonably well
                            // when it comes to smaller wall segments, but falls over when it comes to long and wide run of walls.
                            // So, the option is to either move the face normal position close to the face boundaries if it is wide, or to skip the check completely
                            // From the source, it seems that a wall always has the exterior surface as element 0 in the side face list.
                            if (wallNormal.IsAlmostEqualTo(thisOrientation, 0.0001)
                                || wallNormal.IsAlmostEqualTo(-thisOrientation, 0.0001))
                            {
                                var midPoint = geometryTransform.Inverse.OfPoint(wallFace.Evaluate(uvMidPoint));
                                // The probe is pushed 3.2 units outward along the face normal,
                                // into the space the face looks at.
                                midPoint += thisOrientation * offsetFromFace;
                                Room theRoom = hostDocument.GetRoomAtPoint(midPoint, currentPhase);
                                if (theRoom == null)
                                {
                                    // Second try: a point one wall width from the UV minimum
                                    // corner along the box diagonal. Example: a width of 1.5 puts
                                    // the probe 1.5 UV units in from that corner.
                                    UV uvDirection = (boundingBox.Max - boundingBox.Min).Normalize();
                                    double dist =  wallWidth;
                                    midPoint = geometryTransform.Inverse.OfPoint(wallFace.Evaluate(boundingBox.Min + uvDirection * dist));
                                    midPoint += thisOrientation * offsetFromFace;
                                    theRoom = hostDocument.GetRoomAtPoint(midPoint, currentPhase);
                                }

                                if (theRoom != null) 
                                {
                                    isInnerFace = true;
                                }
                                else if (innerFace != null
                                    && DrasaVan.DataAccessLayer.Framework.Entity.IsEqual(wallFace.Area, innerFace.Area)
                                    && innerFaceOrientation.IsAlmostEqualTo(thisOrientation, 0.0001))
                                {
                                    //If not we try another longshot where we check for Room at offSet + wallWidth behind the face
                                    // Reverse the orientation so it moves it through the wall space
                                    midPoint = geometryTransform.Inverse.OfPoint(wallFace.Evaluate(uvMidPoint));
                                    XYZ reverseThisOrientation = thisOrientation * -1;
                                    // The probe goes through the wall, offset plus width behind
                                    // the face. A room there means this face looks away from the
                                    // room, so it is not interior.
                                    midPoint += reverseThisOrientation * (offsetFromFace + wallWidth);
                                    theRoom = hostDocument.GetRoomAtPoint(midPoint, currentPhase);
                                    if (theRoom != null)
                                    {
                                        isInnerFace = false;
                                    }
                                    else
                                    {
                                        isInnerFace = true;
                                    }
                                }
                            }
                        }

                        // SetFaceMaterial reads isInnerFace, so the probe above has to finish
                        // first.
                        SetFaceMaterial(wallFace, elementTriOptions);
                        GetTrianglesFromMesh(faceMesh, elementTriOptions);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Set material for a list of triangles.
        /// Reason for overriding the material setter method:
        /// 
        /// Faces that represent interior surfaces that face a space.
        /// 
        /// </summary>
        /// <param name="faceMaterial">Material to apply to solid.</param>
        /// <param name="elementTriOptions">Face metadata</param>
        protected override void SetMaterial(Material faceMaterial, ElementTriangulationOptions elementTriOptions)
        {
            // Interior faces all share one grey diffuse material stored under a fixed name,
            // whatever their own material is.
            if(isInnerFace)
            {
                string matName = "sellario_interiorwalls";

                // If the name is absent, TryGetValue leaves LayerMaterial null, and the block
                // below builds and stores the entry.
                if(!_materialsMap.TryGetValue(matName, out elementTriOptions.LayerMaterial))
                {
                    MaterialDetails matDetails = new MaterialDetails();
                    matDetails.Material = new Diffuse(new LightVector(0.5));
                    matDetails.MaterialString = matDetails.Material.ToString();
                    matDetails.Type = Helper.Material_Types.None;
                    // lastLayerID goes up only when the entry is first made, so every interior
                    // face shares one layer id.
                    elementTriOptions.LayerMaterial = new Tuple<LayerMaterial, MaterialDetails>(new LayerMaterial(matName, Layer.NA) { LayerID = ++lastLayerID }, matDetails);
                    _materialsMap.Add(matName, elementTriOptions.LayerMaterial);

                }
                SetLayerMaterialGroupName(elementTriOptions);
            }
            else
            {
                base.SetMaterial(faceMaterial, elementTriOptions);
            }

            elementTriOptions.LayerMaterial.Item1.Category = elementTriOptions.CategoryName;
        }
    }
}
