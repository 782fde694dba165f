using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;

namespace DrasaVan.DataAccessLayer
{
    /// <summary>
    /// Room storage together with attached windows, texts, result meshes and images.
    /// </summary>
    public interface IRoomDal : IDALBase
    {
        //ideally to insert room with brep, window, shd etc along
        bool Insert(Room r, IConnectionDal conn = null);

        // using the ID to re-load room
        Room Reload(Room room, bool loadAttachedData);

        //using IDs to re-load a list of rooms
        List<Room> Reload(List<Room> rooms, bool loadAttachedData);

        List<Room> SelectAll();

        List<Room> SelectByGroup(string groupId, bool loadAttachedData);

        Room SelectByWindowID(string buildingId, string floorId, string windowId);

        /// <summary>
        /// Fills room data onto the given windows, returning nothing.
        /// </summary>
        void SelectRoomBy(List<Window> wins, IConnectionDal conn = null);

        List<Room> SelectRoomsBy(string buildingId, string floorId, string roomId, bool loadAttachedData);

        Room SelectRoomBy(string buildingId, string floorId, string roomId);

        Room SelectRoomFromCommand(string msg, bool loadAttachedData = false, bool loadTexts = false);

        List<Room> SelectRoomsFromCommand(string msg, bool loadAttachedData = false, bool loadTexts = false);

        List<Room> SelectBy(ID[] ids, bool loadAttachedData = false, bool loadTexts = false);

        HashSet<string> SelectNamesBy(string buildingId, string floorId, string roomId);

        /// <summary>
        /// Returns a single room without any selection criteria.
        /// </summary>
        Room SelectLucky();

        ID[] GetPreSelected();

        /// <summary>
        /// Loads windows into the given rooms in place.
        /// </summary>
        void SelectWindows(List<Room> rooms, IConnectionDal conn = null);

        // to delete room also meta data from room
        bool Delete(Room r, IConnectionDal conn = null);

        void Update(List<Room> rooms, IConnectionDal conn = null);

        void Update(Room room, IConnectionDal conn = null);

        void RemoveWindowsRef(Room room, ID window_Id);

        void UpdateWindowsRef(Room room);

        // to calculate and write back EP/SAMMs
        void WriteResults(List<Room> rooms, CalculationType calcType, Regulations regulation);

        void WriteResult(Room room, CalculationType calcType, Regulations regulation);

        void Drag(out List<Room> rooms, out Point3D from, out Point3D to);

        /// <summary>
        /// ShiftCoord offsets mesh points; useUniformGridPointsForRoom picks a regular grid of
        /// sample points.
        /// </summary>
        List<Mesh> CreateMeshByID(Room room, double length, IConnectionDal conn, Point3D ShiftCoord, bool loadheavydata, double offset, bool useUniformGridPointsForRoom);

        // compute offset face
        Face GetRoomOffsetFace(Room room, double offsetFromWall);

        // to insert result Image .. pass Face.CS as original, Image placement and crop is handled internally
        ID InsertAndCropImage(Room room, CoordinateSystem roomCS, string resultImagePath, double transparency, IConnectionDal conn);

        // no transparency
        ID InsertResultImage(Face offsetFace, CoordinateSystem originalCS, string resultImagePath, IConnectionDal conn);
    }
}
