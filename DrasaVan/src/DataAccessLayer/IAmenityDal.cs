/*
 * Declares a FilterType enum and the data-access contract for amenities: lookups by group,
 * building, floor and ID or from a command message, reloading, insert, delete and update with an
 * optional shared connection, and writing results for one regulation.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;

namespace DrasaVan.DataAccessLayer
{
    /// <summary>
    /// Unnumbered members continue from 6, so Polyline is 7, Selection 8 and RoomWin 9.
    /// </summary>
    public enum FilterType { Group=0, Window= 1, Room= 2, Face=3, SolidFace=4, Amenity=5, Links=6, Polyline, Selection, RoomWin}
    public interface IAmenityDal:IDALBase
    {
        Face GetAmenityFace(Amenity amenity);
        List<Amenity> SelectAll();
        List<Amenity> SelectByGroup(string groupId);
        List<Amenity> SelectBy(string buildingId, string floorId, string amenityId);
        Amenity SelectById(string buildingId, string floorId, string amenityId);
        List<Amenity> SelectAmenitiesFromCommand(string msg, bool loadTexts = false);
        Amenity SelectAmenityFromCommand(string msg, bool loadTexts);
        Amenity SelectLucky();
        ID[] GetPreSelected();
        HashSet<string> SelectNamesBy(string buildingId, string floorId, string winId);
        List<Amenity> Reload(List<Amenity> amnts, bool loadAttachedData);
        bool Insert(Amenity a, IConnectionDal conn = null);
        bool Delete(Amenity a, IConnectionDal conn = null);
        void Update(Amenity amenity, IConnectionDal conn = null);
        void WriteResult(List<Amenity> amenities, Helper.Regulations regulation);
    }
}
