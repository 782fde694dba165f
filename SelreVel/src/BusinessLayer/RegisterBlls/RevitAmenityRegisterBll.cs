/*
 * Handles amenities in the register: it inserts them with an optional label, removes them together
 * with their label and solids, and updates them after checking that a changed reference is free.
 * It also builds a room's grid points. CreateGridPoints walks each inner face of the room's face
 * and calls CreateFaceGridPoints to fill that face's area and perimeter points. It then stamps the
 * points with the face normal and adds new GridPoint objects built from them to the room's list.
 * CreateFaceGridPoints lays the grid on a clone of the face in the face's own coordinate system,
 * drops points that fall inside holes and adds perimeter points. It then maps the clone back to
 * world coordinates before storing both lists on the original face.
 */
using BridaNex;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelreVel.BusinessLayer.RegisterBlls
{
    class RevitAmenityRegisterBll : AmenityRegisterBll
    {
        public override bool Add(Amenity a, Point3D shiftCoord, bool addLabel, IConnectionDal conn = null)
        {
            bool status = amenityDal.Insert(a, conn);
            // The label is added only when the insert reports success, so a failed insert leaves
            // no label behind.
            if (status && addLabel)
                txtBll.AddAmenityLabel(a, false, conn);
            return status;
        }

        public override bool Delete(Amenity a, IConnectionDal conn = null)
        {
            // The label and solids go first, as the base and the Revit window delete take them off.
            txtBll.DeleteLabel(a, conn);
            new DrasaVan.BusinessLayer.SolidBll().DeleteAllSolids(a, conn);
            // Only the DAL result is returned; the label and solid deletions above give no status.
            return amenityDal.Delete(a, conn);
        }

        public override void Update(Amenity a, Point3D shiftCoord, string oldUniqueId, IConnectionDal conn = null)
        {
            //in case it is not same as old
            if (a.IsUniqueIdNotSameAs(oldUniqueId))
            {
                //check if exists
                if (GetNamesBy(a.BuildingName, a.FloorName, a.Name).Count > 0)
                    throw new Exception(string.Format("Amenity reference is reserved :{0}\nTry another combination.", a.UniqueId));
            }

            amenityDal.Update(a, conn);
        }

        protected override void CreateGridPoints(Room r, bool isHorizontal)
        {
            // The list is replaced on each call, so calling this again does not pile new points
            // onto old ones.
            r.AreaGridPoints = new List<GridPoint>();

            // Only the inner faces of the room's face are gridded here; the outer face itself
            // contributes no points.
            foreach (Face f in r.Face.InnerFaces)
            {
                //create area and permimeter gridpoints for each face
                CreateFaceGridPoints(f, r.GridSpacing);
                // A face contributes only when both its area and perimeter lists have points;
                // otherwise it is logged and skipped.
                if (f.AreaGridPoints.HasElement() && f.PerimeterGridPoints.HasElement())
                {
                    LightVector faceNormal = f.Normal.ToLightVector();
                    // ForEach sets the normal on the face's own points too, not only on the room's
                    // new GridPoint objects.
                    f.AreaGridPoints.ForEach(gp => gp.Normal = faceNormal);
                    foreach (GridPoint gp in f.AreaGridPoints)
                        r.AreaGridPoints.Add(new GridPoint(gp));

                    if (f.PerimeterGridPoints.HasElement())
                    {
                        f.PerimeterGridPoints.ForEach(gp => gp.Normal = faceNormal);
                        foreach (GridPoint gp in f.PerimeterGridPoints)
                            r.AreaGridPoints.Add(new GridPoint(gp));
                    }
                }
                else
                {
                    Helper.Logger.Log(string.Format("Cannot create grid points for face with \nID: {0} \nArea:{1}", f.Id.ToString(), f.Area));
                }
            }

            // If every face was skipped, the room has no points and the caller gets an
            // ArithmeticException.
            if (r.AreaGridPoints.Count == 0)
            {
                throw new ArithmeticException("Cannot create grid points.");
            }
        }

        private void CreateFaceGridPoints(Face face, double gridSpacing)
        {
            #region manage differences between grid and line spacing of faces

            //compare line lengths to prevent till up.
            foreach (Line e in face.Edges)
            {
                // Bumping the spacing moves grid lines off the edge ends. For example, an edge of
                // 3.0 with spacing 0.5 gives mod 0, so the spacing becomes 0.5001. IsEqual catches
                // floating remainders just below the spacing. The loop breaks after the first hit,
                // so the spacing is raised at most once.
                double mod = e.Length % gridSpacing;
                if (Entity.isZero(mod) || Entity.IsEqual(mod, gridSpacing))
                {
                    gridSpacing += 0.0001;
                    break;
                }
            }
            #endregion

            CoordinateSystem cs = face.CoordinateSystem;
            cs.XAxis.ToLightVector();
            cs.YAxis.ToLightVector();
            cs.ZAxis.ToLightVector();
            cs.Origin.ToLightVector();

            // The clone is what gets moved to local coordinates, so the caller's face stays in
            // world coordinates; only the point lists are copied back at the end.
            Face process_f = Helper.CloneObject(face);

            // The face is mapped into its own plane first so that CreateGridPoints can lay a flat
            // grid on it.
            process_f.ToLocal(cs);
            process_f.RemoveRedundantVertices();
            process_f.CreateGridPoints(gridSpacing, gridSpacing);

            if (face.InnerFaces.HasElement())
            {
                process_f.InnerFaces = new List<Face>();
                // The holes are rebuilt in the same local coordinates from their vertices, with
                // the outer face's normal, redundant vertices removed and ends joined, so IsWithin
                // compares like with like.
                foreach (var innerFace in face.InnerFaces)
                {
                    List<Point3D> pts = new List<Point3D>();
                    foreach (var pt in innerFace.Vertecies)
                    {
                        pts.Add(pt.ToLocal(cs));
                    }
                    Face inner = new Face(pts);
                    inner.Normal = (Vector)face.Normal.Clone();
                    inner.RemoveRedundantVertices();
                    inner.JoinEnds();
                    process_f.InnerFaces.Add(inner);
                }

                // A HashSet records an index once even when overlapping holes both contain the
                // point.
                HashSet<int> removedIndx = new HashSet<int>();
                for (int i = 0; i < process_f.AreaGridPoints.Count; i++)
                {
                    Point3D p = Point3D.FromLightVector(process_f.AreaGridPoints[i].Point);
                    foreach (var innerFace in process_f.InnerFaces)
                    {
                        if (innerFace.IsWithin(p))
                        {
                            removedIndx.Add(i);
                        }
                    }
                }
                // Removing from the highest index down keeps lower indices valid. With removals at
                // 2 and 5 in ascending order, the second removal would hit the original point 6.
                var itemsToRemove = removedIndx.OrderByDescending(v => v).ToList();
                foreach (var indx in itemsToRemove)
                {
                    process_f.AreaGridPoints.RemoveAt(indx);
                }
            }
            // Perimeter values are made after the hole filter, which touches only area points.
            process_f.CreatePrimeterValues(gridSpacing);
            //back to world and save in face
            process_f.ToWorld(cs);
            // The lists are assigned after ToWorld, so the face's points are in world coordinates.
            face.AreaGridPoints = process_f.AreaGridPoints;
            face.PerimeterGridPoints = process_f.PerimeterGridPoints;
        }
    }
}
