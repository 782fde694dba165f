/*
 * Registers amenity faces on the drawing and keeps their records, labels and layers in step. Add
 * rejects a name already used on the floor and skips a face that is already registered. Otherwise
 * it puts the face on a per-floor "_AmenityArea" layer, and Register builds grid points and
 * triangles and inserts the record. Update relabels the amenity and, when the identity changes or
 * the file is old, rebuilds its layers. It then re-registers without inserting, rewrites the face
 * and record, and stamps the current file version. Delete removes the label and solids and moves
 * the face to DefaultRegLayer before deleting the record.
 */
using BridaNex;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DrasaVan.BusinessLayer.RegisterBlls
{
    /// <summary>
    /// 2D item register. In contrast to cad calculation layers, an entity in
    /// a register respects all the calculation layer points.
    /// </summary>
    public abstract class AmenityRegisterBll : AmenityBll
    {
        public AmenityRegisterBll() : base(true) { }

        /// <summary>
        /// Builds an assembly-qualified type name from the product enum name and loads that
        /// subclass by reflection. For Revit the name is
        /// "SelreVel.BusinessLayer.RegisterBlls.RevitAmenityRegisterBll, SelreVel"; any other
        /// product uses "BraneNo" in both places. The method returns null when no such type exists,
        /// and the "as" cast also gives null when the type does not derive from this class.
        /// </summary>
        public static AmenityRegisterBll GetInstance()
        {
            Helper.Product product = Helper.GetProductName();
            string productName = product.ToString();

            string innerLibrary = product == Helper.Product.Revit ? "SelreVel" : "BraneNo";
            string outterlibrary = innerLibrary;
            Type type = Type.GetType(string.Format("{0}.BusinessLayer.RegisterBlls.{1}AmenityRegisterBll, {2}", outterlibrary, productName, innerLibrary));
            if (type == null)
            {
                return null;
            }
            return Activator.CreateInstance(type) as AmenityRegisterBll;
        }

        #region Properties
        /// <summary>
        /// Delete moves faces onto this layer, so a deleted amenity's face is left on it.
        /// </summary>
        public string DefaultRegLayer { get { return "Amenity_Polylines"; } }
        public Color RegLayerColor { get { return Color.Blue; } }
        #endregion Properties
        #region Register
        /// <summary>
        /// Rejects a face with curves before any work. It then builds grid points and triangulates
        /// only if at least one point came out; an empty grid throws before any insert. The record
        /// is inserted only in new mode, because Update writes it later through
        /// UpdateAmenityAndFace.
        /// </summary>
        protected virtual void Register(Amenity a, Point3D shiftCoord, bool newMode, IConnectionDal conn = null)
        {
            if (a.Face.Curves.HasElement())
            {
                string msg = string.Format(" Handle Id: {0}", ID.IsNull(a.Face.Id) ? "Unknown" : a.Face.Id.HandleId);
                throw new Exception("Curves are not allowed for Amenity. " + msg);
            }

            CreateGridPoints((Room)a);
            if (a.AreaGridPoints.Count > 0)
            {
                CreateTriangles(a);
            }
            else
            {
                throw new Exception("Cannot create grid/primitives points.");
            }

            if (newMode && !amenityDal.Insert(a, conn))
            {
                throw new RegisteredEntityException(Helper.EntityType.Amenity, a.UniqueId);
            }
        }

        /// <summary>
        /// Returns false for a null amenity or face, or for a face already registered. A name that
        /// is already taken throws instead.
        /// </summary>
        public virtual bool Add(Amenity a, Point3D shiftCoord, bool addLabel, IConnectionDal conn = null)
        {
            if (a == null || a.Face == null)
            {
                return false;
            }

            // Any existing amenity with the same building, floor and name blocks the add, even
            // when the face itself is new.
            if (GetBy(a.BuildingName, a.FloorName, a.Name).Count > 0)
            {
                throw new Exception("Amenity name " + a.UniqueId + " is already in use.");
            }

            // Checks the registration both as the "AMENITY" kind and in general; either match
            // means nothing is added.
            bool isAdded = IsRegistered(a.Face.Id, "AMENITY", conn);
            if (!IsRegistered(a.Face.Id, conn) && !isAdded)
            {
                // For example, LayerId "L1" gives layer "L1_AmenityArea". The layer must exist and
                // be set on the face before Register inserts it.
                string layerName = a.LayerId + "_AmenityArea";
                CreateLayer(layerName, RegLayerColor, false, false, false, conn, false);
                a.Face.LayerName = layerName;
                Register(a, shiftCoord, true, conn);
                // This runs only after Register returns, since Register throws when triangulation
                // or the insert fails.
                if (addLabel)
                {
                    txtBll.AddAmenityLabel(a, false, conn);
                }

                return true;
            }
            return false;
        }

        public virtual void Update(Amenity a, Point3D shiftCoord, string oldUniqueId, IConnectionDal conn = null)
        {
            bool isUniqueIdUpdated = a.IsUniqueIdNotSameAs(oldUniqueId);
            // Throws only when the unique id changed and the new building, floor and name
            // combination is already held.
            if (GetById(a.BuildingName, a.FloorName, a.Name) != null && isUniqueIdUpdated)
            {
                throw new Exception("Amenity reference is reserved: " + a.UniqueId + "\nTry another combination.");
            }

            string layerName = a.LayerId + "_AmenityArea";
            // Labels and layers are rebuilt when the identity changes or when the file is older
            // than 1.2.7.0, after the label is written (its layer then takes the label colour).
            bool updateLayers = isUniqueIdUpdated || Helper.CompareVer(a.FileVersion, "1.2.7.0") < 0;

            a.Face.LayerName = layerName;
            if (!isUniqueIdUpdated)
            {
                txtBll.GetEntityTexts(a, conn);
                isUniqueIdUpdated = a.Texts.HasNoElement();
            }
            if (isUniqueIdUpdated)
            {
                txtBll.AddAmenityLabel(a, false, conn);
            }
            if (updateLayers)
            {
                UpdateLabelLayers(a, "Amenity", a.LayerId,
                    new List<Helper.CalculationType> { Helper.CalculationType.E_AMENITY }, conn);
                CreateLayer(layerName, RegLayerColor, false, false, false, conn, false);
                // Its written contours and loss image go to the new floor's contour layers, as a moved room's do.
                foreach (var (group, hatch) in new[] { (Helper.GROUPS.EXISTING, false), (Helper.GROUPS.PROPOSED, false), (Helper.GROUPS.EXISTING, true) })
                {
                    // Index 1 of the contour slot holds line contours and index 2 holds hatch
                    // contours. A slot is skipped when it is null or empty, or when its first
                    // handle equals -1 in hex ("FFFFFFFF").
                    var cids = a.ContourIds?[Room.GetContourArrayIndex(Helper.CalculationType.AMENITY, group)[hatch ? 2 : 1]];
                    if (cids != null && cids.Ids.Count > 0 && cids.Ids[0].HandleId != (-1).ToString("X"))
                        cids.Ids.ForEach(id => UpdateEntityLayer(id, CreateContourLayer(a.LayerId, Helper.CalculationType.AMENITY, group, conn, hatch), conn));
                }
            }

            // patch to recalculate amenity coordinates
            if (Helper.CompareVer(a.FileVersion, "1.2.9.1") < 0)
            {
                // The shift is applied before Register, so the grid points and triangles are
                // rebuilt from the moved face.
                a.Face.Transfer(0, 0, -0.001);
            }

            // Non-new mode regenerates the grid and triangles without inserting a second record.
            Register(a, shiftCoord, false, conn);
            // The vertices and normal are passed as null, and the face keeps its elevation and
            // closed state. If this fails, an empty exception is thrown before the version stamp,
            // so the version-gated steps run again on the next update.
            if (!UpdateAmenityAndFace(a, null, null, a.Face.Elevation, layerName, RegLayerColor, a.Face.Closed, conn))
            {
                throw new Exception();
            }
            a.FileVersion = Helper.GetFileVersion();
        }

        /// <summary>
        /// The layer is created and assigned first. The amenity record is written only when the
        /// face update reports success.
        /// </summary>
        private bool UpdateAmenityAndFace(Amenity a, List<Point3D> vertecies, Vector normal, 
            double elevation, string layerName, Color layerColor, bool closed, IConnectionDal conn = null)
        {
            CreateLayer(layerName, layerColor, false, false, false, conn, false);
            a.Face.LayerName = layerName;
            bool updated = UpdateFace(a.Face.Id, vertecies, normal, elevation, layerName, Color.Empty, closed, conn);
            if (updated)
            {
                Update(a, conn);
            }
            return updated;
        }

        private void Update(Amenity amenity, IConnectionDal conn = null)
        {
            amenityDal.Update(amenity, conn);
        }
        #endregion Register
        #region Change 
        /// <summary>
        /// Removes the label and all solids first. The face then goes to the default layer, created
        /// white, and the result of the record delete is returned.
        /// </summary>
        public virtual bool Delete(Amenity a, IConnectionDal conn = null)
        {
            txtBll.DeleteLabel(a, conn);
            SolidBll solidBll = new SolidBll();
            solidBll.DeleteAllSolids(a, conn);
            a.Face.LayerName = DefaultRegLayer;
            CreateLayer(DefaultRegLayer, Color.White, false, false, false, conn, false);
            return amenityDal.Delete(a, conn);
        }
        #endregion Change
    }
}
