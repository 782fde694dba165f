/*
 * Tracks edits to room and amenity outlines stored as polylines carrying BRIROLIA extended data.
 * When such a polyline is opened for write, Open records its vertex positions in a dictionary
 * keyed by object id. Close later compares the current vertices with that snapshot and removes the
 * entry. If the count differs or any vertex moved, Close writes a true re-registration flag into
 * the xdata at a type-specific slot, padding older room records first. Open and Close share only
 * the snapshot dictionary, and any exception in either clears all of it.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;

namespace BrameRo.DataAccessLayer
{
    /// <summary>
    /// Snapshots the vertices of room and amenity polylines opened for write, and on close flags
    /// their BRIROLIA xdata for re-registration if any vertex moved or the vertex count changed.
    /// </summary>
    class AcadRoomOverrule : ObjectOverrule
    {
        /// <summary>
        /// Matched against the second xdata value, which holds the record type.
        /// </summary>
        private const string amnttype = "AMENITY";
        private const string roomtype = "ROOM";
        /// <summary>
        /// Pending snapshots for objects opened for write and not yet closed, one entry per object
        /// id.
        /// </summary>
        private readonly Dictionary<ObjectId, Point3dCollection> polyPrestate = new Dictionary<ObjectId, Point3dCollection>();

        /// <summary>
        /// Zero-based slot of the flag in the xdata array; an amenity record needs at least 8
        /// values to hold it, a room record 22.
        /// </summary>
        private const int amntReregisterFieldindex = 7;
        private const int roomReregisterFieldindex = 21;

        public AcadRoomOverrule() { }

        public override void Open(DBObject dbObject, OpenMode mode)
        {
            base.Open(dbObject, mode);

            // Read opens take no snapshot, so their Close finds no entry and returns early.
            if (mode != OpenMode.ForWrite)
                return;

            if (dbObject is Polyline)
            {
                try
                {
                    Polyline lwObj = dbObject as Polyline;
                    if (lwObj.XData != null)
                    {
                        using (ResultBuffer rb = lwObj.GetXDataForApplication("BRIROLIA"))
                        {
                            if (rb != null)
                            {
                                TypedValue[] XD = rb.AsArray();
                                // A record with fewer than two values throws here, and the catch
                                // below then drops every pending snapshot.
                                string ORtype = XD[1].Value.ToString();
                                if (ORtype == roomtype || ORtype == amnttype)
                                {
                                    Point3dCollection p3dcol = new Point3dCollection();
                                    for (int i = 0; i < lwObj.NumberOfVertices; i++)
                                    {
                                        p3dcol.Add(lwObj.GetPoint3dAt(i));
                                    }
                                    // The indexer replaces any earlier snapshot, so a second
                                    // write-open of the same object resets the baseline.
                                    polyPrestate[lwObj.ObjectId] = p3dcol;
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Once everything is cleared, the closes that follow return early and their
                    // edits go unflagged until new write-opens record fresh snapshots.
                    polyPrestate.Clear();
                    BridaNex.Helper.Logger.Log(ex);
                }
            }
        }

        public override void Close(DBObject dbObject)
        {
            base.Close(dbObject);

            // Quick exit for closes that happen while no tracked polyline is open.
            if (polyPrestate.Count == 0)
                return;

            if (dbObject is Polyline)
            {
                try
                {
                    Polyline lwObj = (Polyline)dbObject;
                    // This return leaves Close directly from inside the try.
                    if (!polyPrestate.ContainsKey(lwObj.ObjectId))
                        return;

                    using (ResultBuffer rb = lwObj.GetXDataForApplication("BRIROLIA"))
                    {
                        if (rb != null)
                        {
                            TypedValue[] XD = rb.AsArray();
                            string ORtype = XD[1].Value.ToString();
                            // If the type changed since Open, the snapshot is not removed here and
                            // stays until the next write-open replaces it.
                            if (ORtype == roomtype || ORtype == amnttype)
                            {
                                bool rereg = false;
                                Point3dCollection p3dcol = polyPrestate[lwObj.ObjectId];
                                // A changed vertex count flags the outline on its own and also
                                // keeps the indexed loop below within the snapshot's bounds.
                                if (p3dcol == null || lwObj.NumberOfVertices != p3dcol.Count)
                                    rereg = true;

                                if (!rereg)
                                {
                                    for (int i = 0; i < lwObj.NumberOfVertices; i++)
                                    {
                                        // IsEqualTo uses the global tolerance, so drift smaller
                                        // than it is not treated as a move.
                                        if (!p3dcol[i].IsEqualTo(lwObj.GetPoint3dAt(i)))
                                        {
                                            rereg = true;
                                            break;
                                        }
                                    }
                                }

                                polyPrestate.Remove(lwObj.ObjectId);
                                // The flag is only ever set to true here. When nothing moved, the
                                // stored xdata is left as it was, so an earlier flag is never
                                // cleared.
                                if (rereg)
                                {
                                    bool isRoom = ORtype == roomtype;
                                    int count = XD.GetLength(0);
                                    // For example, an amenity with 6 values is resized to 8 and
                                    // gets the flag in slot 7.
                                    int index = isRoom ? roomReregisterFieldindex : amntReregisterFieldindex;

                                    //Room only, ensures room API is compatible with older versions of SELLARIO
                                    if(!isRoom || count >= roomReregisterFieldindex - 2)
                                    {
                                        // Example: a room record with 19 values is padded to 22
                                        // slots. Slot 19 gets an empty description, slot 20 a
                                        // false placeholder and slot 21 the flag. Rooms with
                                        // fewer than 19 values are left untouched.
                                        if (count < index + 1)
                                            Array.Resize(ref XD, index + 1);

                                        //Room only, for backwards compatibility
                                        if (isRoom && count < roomReregisterFieldindex - 1)
                                            XD[roomReregisterFieldindex - 2] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, string.Empty);
                                        // Existing values in slots 19 and 20 are kept; these
                                        // defaults fill only slots the record never had.
                                        if (isRoom && count < roomReregisterFieldindex)
                                            XD[roomReregisterFieldindex - 1] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, false);

                                        XD[index] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, rereg);
                                        // Assigning XData replaces the stored BRIROLIA values with
                                        // the padded array.
                                        dbObject.XData = new ResultBuffer(XD);
                                    }
                                    
                                }
                                XD = null;
                            }
                        }
                    }

                }
                catch (System.Exception ex)
                {
                    // As in Open, a failure discards every snapshot and is only logged, so the
                    // close itself still completes.
                    polyPrestate.Clear();
                    BridaNex.Helper.Logger.Log(ex);
                }
            }
        }
    }
}
