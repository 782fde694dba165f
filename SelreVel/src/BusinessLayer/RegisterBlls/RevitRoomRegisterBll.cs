/*
 * Handles rooms in the register for Revit. Add only inserts the record, and mesh creation
 * delegates to CreateMeshByID and turns an empty result into an exception. Deleting removes the
 * label and then the record, and can also delete the room's windows through a
 * RevitWindowRegisterBll. The full Update checks that a changed reference is free and passes a new
 * building name on to the windows. It then calls the short Update, which recomputes the average
 * surface reflectance before saving.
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
    class RevitRoomRegisterBll : RoomRegisterBll
    {
        /// <summary>
        /// One window register is shared by the cascading window deletes and updates in this class.
        /// </summary>
        RevitWindowRegisterBll winRgstBll = new RevitWindowRegisterBll();

        public RevitRoomRegisterBll() : base()
        {
            // This runs after the base constructor, so it takes precedence over whatever the base
            // set.
            VertexBasedCalculation = true;
        }

        public override bool Add(Room r, Point3D shiftCoord, double autofindWinTolerance, bool findInwardFacingWindows = false, IConnectionDal conn = null)
        {
            return roomDal.Insert(r, conn);
        }
        public override void CreateTriangles(Room room)
        {
            CreateMeshTriangles(room);
        }
        public override List<Mesh> CreateMeshFromRoom(Room r, IConnectionDal conn, Point3D shiftCoord, double offsetFromWall, bool useUniformGridPointsForRoom)
        {
            List<Mesh> meshes;

            try
            {
                bool serializedMeExists = false;

                // The room's own GridSpacing is used, whatever spacing other callers may hold.
                meshes = CreateMeshByID(r, r.GridSpacing, conn, shiftCoord, serializedMeExists, offsetFromWall, useUniformGridPointsForRoom);

                // Only the first mesh is checked for vertices; an empty list or a first mesh with
                // no vertices fails with the room's UniqueId in the message.
                if (meshes.HasNoElement() || meshes[0].Vertices.HasNoElement())
                    throw new Exception("Cannot create mesh from room polyline: " + r.UniqueId);
            }
            catch (Exception x)
            {
                throw x;
            }
            return meshes;
        }

        public override void SerializeMesh(List<Mesh> meshes, string roomId, bool highPlot, double meshoffset, bool useUniformGridPointsForRoom)
        {
        }

        public override List<Mesh> DeserializeMesh(string roomId, bool highPlot, double meshoffset, bool useUniformGridPointsForRoom)
        {
            return null;
        }

        public override bool Delete(Room r, bool unregisterWins, bool keepRoomTypeOnLayer, IConnectionDal conn = null)
        {
            if (r == null)
                return false;

            txtBll.DeleteLabel(r, conn);
            bool status = roomDal.Delete(r, conn);
            // Windows are deleted only when the room record was deleted and unregisterWins is set.
            // An exception stops the loop at that window, but the room's status is still returned.
            if (status && unregisterWins)
            {
                try
                {
                    foreach (var w in r.Windows)
                        winRgstBll.Delete(w, false, conn);
                }
                catch (Exception) { }
            }
            return status;
        }
        public override bool Delete(Room r, IConnectionDal conn = null)
        {
            if (r == null)
                return false;

            txtBll.DeleteLabel(r, conn);
            // This overload removes the label and record but never touches the windows.
            return roomDal.Delete(r, conn);
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="r"></param>
        /// <param name="oldUniqueId"></param>
        /// <param name="shiftCoord"></param>
        /// <param name="addLabel"></param>
        /// <param name="updateWindowFloorName"></param>
        /// <param name="conn"></param>
        /// <exception cref="Exception"></exception>
        public override void Update(Room r, string oldUniqueId, Point3D shiftCoord, bool addLabel, bool updateWindowFloorName, IConnectionDal conn = null)
        {
            //in case it is not same as old
            if (r.IsUniqueIdNotSameAs(oldUniqueId))
            {
                //check if exists
                if (GetNamesBy(r.BuildingName, r.FloorName, r.Name).Count > 0)
                    throw new Exception(string.Format("Room reference is reserved: {0}\n Try another combination.", r.UniqueId));
                //update the windows building name too
                foreach (var w in r.Windows)
                    if (w.BuildingName != r.BuildingName)
                    {
                        // The old id is kept before the building name changes, so the window's
                        // Update can see that the reference moved and run its own name check.
                        string winOldId = w.UniqueId;
                        w.BuildingName = r.BuildingName;
                        w.Face.LayerName = ""; //need to take new colour.
                        winRgstBll.Update(w, winOldId, addLabel, conn);
                    }
            }

            //update with new values
            Update(r, conn);
        }

        public override void Update(Room r, IConnectionDal conn = null)
        {
            // Recomputing here keeps the stored average in step with the room's current surfaces.
            r.AvgSurfaceReflectance = r.CalculateAvgSurfReflectance(false);
            roomDal.Update(r, conn);
        }
    }
}
