/*
 * Converts between an AutoCAD polyline, together with its dictionary of stored TypedValue arrays,
 * and an Amenity object, and writes that object back into the dictionary. Wrap builds the Amenity
 * from the polyline's face and area and from each key present in the dictionary, and the stored
 * file version decides how the flat point arrays are laid out. Write refreshes the descriptive
 * XData and the geometry and handle arrays, but only under keys the dictionary already holds.
 * WriteResults stores the lit areas and the calculation info. Both calculation info and contour
 * handles go through WrapRoom's shared helpers with the AMENITY calculation type.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework;
using Entity = DrasaVan.DataAccessLayer.Framework.Entity;

namespace BrameRo.DataAccessLayer.AcadWrapper
{
    internal class WrapAmenity : WrapRoom
    {
        /// <summary>
        /// Holds only AMENITY; the same list goes to WrapCalcInfo when reading and to WriteCalcInfo
        /// when writing, so both sides cover the same calculation types.
        /// </summary>
        private readonly List<CalculationType> CalcValuesCalcTypes = new List<CalculationType>() {
            CalculationType.AMENITY
        };
        public WrapAmenity(Database db) : base(db) { }

        /// <summary>
        /// Each section below runs only when its key exists in exData, so a missing key leaves the
        /// matching Amenity member at its default. The XData block must come before the grid
        /// sections because it sets FileVersion, which decides their layout.
        /// </summary>
        public override Entity Wrap(Dictionary<string, object> exData, Autodesk.AutoCAD.DatabaseServices.Entity acadEntity)
        {
            Amenity ent = new Amenity();
            Polyline roomPoly = (Polyline)acadEntity;

            ent.Face = WrapFace(roomPoly);
            ent.Face.Area = roomPoly.Area;
            ent.Id = ent.Face.Id;

            TypedValue[] xData;
            if (exData.ContainsKey(AcadEntityDataKeys.XData))
            {
                xData = (TypedValue[])exData[AcadEntityDataKeys.XData];
                // Slots 0 and 1 are not read here, while slots 2 to 5 are required, and an array
                // shorter than six entries throws IndexOutOfRangeException.
                ent.BuildingName = xData[2].Value.ToString();
                ent.FloorName = xData[3].Value.ToString();
                ent.Name = xData[4].Value.ToString();
                ent.GridSpacing = Convert.ToDouble(xData[5].Value);

                // The version and re-register flag are optional trailing slots, so six-entry
                // arrays still load and keep the defaults for these two members.
                if (xData.GetLength(0) > 6)
                {
                    ent.FileVersion = xData[6].Value.ToString();
                }

                if (xData.GetLength(0) > 7)
                {
                    ent.ReregisterRequired = Convert.ToBoolean(xData[7].Value);
                }
            }

            if (exData.ContainsKey(RoomDictionaryKeys.AreaValues))
            {
                xData = (TypedValue[])exData[RoomDictionaryKeys.AreaValues];
                ent.LitAreas[CalculationType.AMENITY] = new DoubleArrayWrapper(new double[] {
                    Convert.ToDouble(xData[0].Value), Convert.ToDouble(xData[1].Value) });
            }
            else
            {
                // No stored areas gives two zeros, so LitAreas[AMENITY] always exists for WriteResults.
                ent.LitAreas[CalculationType.AMENITY] = new DoubleArrayWrapper(new double[2]);
            }

            bool isMigrationRequire = Helper.CompareVer(ent.FileVersion, "1.5.0.0") < 0;
            bool hasZValue = Helper.CompareVer(ent.FileVersion, "1.5.0.6") >= 0;
            if (exData.ContainsKey(RoomDictionaryKeys.PolyGridValues))
            {
                xData = (TypedValue[])exData[RoomDictionaryKeys.PolyGridValues];
                ent.AreaGridPoints = new List<GridPoint>();
                for (int itr = 0; itr < xData.Length; itr++)
                {
                    GridPoint acadG = new GridPoint();
                    acadG.Point = new LightVector(
                        Convert.ToDouble(xData[itr].Value),
                        Convert.ToDouble(xData[++itr].Value),
                        hasZValue ? Convert.ToDouble(xData[++itr].Value) : 0);
                    // Every loaded point starts with both results at -1, and since Write stores
                    // only coordinates, results are never loaded from the drawing.
                    acadG.Results = new double[] { -1, -1 };

                    if (isMigrationRequire)
                    {
                        itr += 2;
                    }

                    ent.AreaGridPoints.Add(acadG);
                }
            }

            if (exData.ContainsKey(RoomDictionaryKeys.PolyValues))
            {
                xData = (TypedValue[])exData[RoomDictionaryKeys.PolyValues];
                ent.PerimeterGridPoints = new List<GridPoint>();
                // The same stride rules as the area grid apply to the perimeter points, and a
                // length that does not fit the stride reads past the end and throws.
                for (int itr = 0; itr < xData.Length; itr++)
                {
                    GridPoint acadG = new GridPoint();
                    acadG.Point = new LightVector(
                        Convert.ToDouble(xData[itr].Value),
                        Convert.ToDouble(xData[++itr].Value),
                        hasZValue ? Convert.ToDouble(xData[++itr].Value) : 0);
                    acadG.Results = new double[] { -1, -1 };

                    if (isMigrationRequire)
                    {
                        itr += 2;
                    }

                    ent.PerimeterGridPoints.Add(acadG);
                }
            }

            if (exData.ContainsKey(RoomDictionaryKeys.TrigValues))
            {
                xData = (TypedValue[])exData[RoomDictionaryKeys.TrigValues];
                ent.TriangleValues = new List<Triangle>();
                // Each triangle always takes three entries, whatever the file version, and
                // Convert.ToInt64 accepts the reals that Write stores.
                for (int itr = 0; itr < xData.Length; itr++)
                {
                    Triangle tri = new Triangle();
                    tri.A = Convert.ToInt64(xData[itr].Value);
                    tri.B = Convert.ToInt64(xData[++itr].Value);
                    tri.C = Convert.ToInt64(xData[++itr].Value);
                    ent.TriangleValues.Add(tri);
                }
            }

            if (exData.ContainsKey(AcadEntityDataKeys.TextsHandle))
            {
                xData = (TypedValue[])exData[AcadEntityDataKeys.TextsHandle];
                ent.TextsId = new Dictionary<string, ID>();
                // Entries alternate between a key and a handle string. Dictionary.Add throws
                // ArgumentException on a repeated key, and an odd length throws when the last key
                // has no partner.
                for (int itr = 0; itr < xData.Length; itr++)
                {
                    var key = xData[itr];
                    var value = xData[++itr];
                    ent.TextsId.Add(key.Value.ToString(), new ID(value.Value.ToString()));
                }
            }

            if (exData.ContainsKey(AcadEntityDataKeys.SolidHandle))
            {
                xData = (TypedValue[])exData[AcadEntityDataKeys.SolidHandle];
                ent.SolidId = new Dictionary<string, ID>();
                for (int itr = 0; itr < xData.Length; itr++)
                {
                    var key = xData[itr];
                    var value = xData[++itr];
                    ID id = new ID(value.Value.ToString());
                    // LoadId is given this wrapper's database. An entry is kept only if its
                    // SessionId is non-null afterwards, so the rest are silently dropped from
                    // SolidId.
                    AcadHelper.LoadId(database, id);
                    if (id.SessionId != null)
                    {
                        ent.SolidId.Add(key.Value.ToString(), id);
                    }
                }
            }

            WrapCalcInfo(ent, AcadEntityDataKeys.CalcValues, CalcValuesCalcTypes, ref exData);

            // Properties cannot be passed by ref, so the contour members are copied into locals,
            // handed to WrapRoomContourHandles, and assigned back afterwards.
            var contourFaces = ent.ContourFaces;
            var contourIds = ent.ContourIds;
            // These four contour keys are passed to the base helper as keys to ignore while it
            // reads ContourKeys.
            List<string> ignoreKeys = new List<string>(){
                RoomDictionaryKeys.ROLContourEx,
                RoomDictionaryKeys.ROLContourPr,
                RoomDictionaryKeys.DDContourEx,
                RoomDictionaryKeys.DDContourPr
            };
            WrapRoomContourHandles(ref contourFaces, ref contourIds, ref exData, ignoreKeys, RoomDictionaryKeys.ContourKeys);
            ent.ContourFaces = contourFaces;
            ent.ContourIds = contourIds;

            return ent;
        }

        /// <summary>
        /// Updates exData in place for an Amenity. The geometry and handle sections write only when
        /// their key already exists, so Write never adds those keys to a dictionary that lacks
        /// them.
        /// </summary>
        public override void Write(Entity ent, Autodesk.AutoCAD.DatabaseServices.Entity acadEntity, ref Dictionary<string, object> exData)
        {
            TypedValue[] xData;
            Amenity ws = (Amenity)ent;

            if (exData.ContainsKey(AcadEntityDataKeys.XData))
            {
                xData = (TypedValue[])exData[AcadEntityDataKeys.XData];

                // Array.Resize allocates a new array, so the grown array must be put back into
                // exData or the dictionary would still hold the old, short one.
                if (xData.GetLength(0) < 8)
                {
                    Array.Resize(ref xData, 8);
                    exData[AcadEntityDataKeys.XData] = xData;
                }
                // Slots 2 to 5 keep whatever type code they already had. Slots 6 and 7 are always
                // written as ASCII strings, and slot 6 gets Helper.GetFileVersion(), which is the
                // value Wrap compares next time to choose the point stride.
                xData[2] = new TypedValue((int)xData[2].TypeCode, ws.BuildingName);
                xData[3] = new TypedValue((int)xData[3].TypeCode, ws.FloorName);
                xData[4] = new TypedValue((int)xData[4].TypeCode, ws.Name);
                xData[5] = new TypedValue((int)xData[5].TypeCode, ws.GridSpacing);
                xData[6] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, Helper.GetFileVersion());
                xData[7] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, ws.ReregisterRequired);
            }

            if (exData.ContainsKey(RoomDictionaryKeys.PolyGridValues) && ws.AreaGridPoints != null)
            {
                using (ResultBuffer rb = new ResultBuffer())
                {
                    foreach (GridPoint ag in ws.AreaGridPoints)
                    {
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, ag.Point.X));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, ag.Point.Y));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, ag.Point.Z));
                    }
                    exData[RoomDictionaryKeys.PolyGridValues] = rb.AsArray();
                }
            }

            if (exData.ContainsKey(RoomDictionaryKeys.PolyValues) && ws.PerimeterGridPoints != null)
            {
                using (ResultBuffer rb = new ResultBuffer())
                {
                    foreach (GridPoint pg in ws.PerimeterGridPoints)
                    {
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, pg.Point.X));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, pg.Point.Y));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, pg.Point.Z));
                    }
                    exData[RoomDictionaryKeys.PolyValues] = rb.AsArray();
                }
            }

            if (exData.ContainsKey(RoomDictionaryKeys.TrigValues) && ws.TriangleValues != null)
            {
                using (ResultBuffer rb = new ResultBuffer())
                {
                    foreach (Triangle tri in ws.TriangleValues)
                    {
                        // Triangle indices are stored as reals, and Wrap reads them back with
                        // Convert.ToInt64.
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, tri.A));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, tri.B));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, tri.C));
                    }
                    exData[RoomDictionaryKeys.TrigValues] = rb.AsArray();
                }
            }

            // Texts entries whose Id is null are skipped. For example, three texts with one
            // lacking an Id give six slots, of which four are filled, and the array is resized to
            // four. If no text has an Id, idsIterator stays -1 and an empty array is stored.
            if (exData.ContainsKey(AcadEntityDataKeys.TextsHandle) && ws.Texts.Count > 0)
            {
                // Sized for every entry; the array is trimmed to the filled slots before it is
                // stored.
                var ids = new TypedValue[ws.Texts.Count * 2];
                var enumerator = ws.Texts.GetEnumerator();
                int idsIterator = -1;
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current.Value.Id != null)
                    {
                        ids[++idsIterator] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, enumerator.Current.Key);
                        ids[++idsIterator] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, enumerator.Current.Value.Id.HandleId);
                    }
                }
                Array.Resize(ref ids, idsIterator + 1);
                exData[AcadEntityDataKeys.TextsHandle] = ids;
            }

            if (exData.ContainsKey(AcadEntityDataKeys.SolidHandle) && ws.SolidId.Count > 0)
            {
                // This uses the same key and handle pairing as the text handles, but an entry is
                // skipped when HandleId itself is null.
                var ids = new TypedValue[ws.SolidId.Count * 2];
                var enumerator = ws.SolidId.GetEnumerator();
                int idsIterator = -1;
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current.Value.HandleId != null)
                    {
                        ids[++idsIterator] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, enumerator.Current.Key);
                        ids[++idsIterator] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, enumerator.Current.Value.HandleId);
                    }
                }
                Array.Resize(ref ids, idsIterator + 1);
                exData[AcadEntityDataKeys.SolidHandle] = ids;
            }


            // Unlike the sections above, this step does not check for an existing key; it runs
            // whenever ContourIds is non-null.
            if (ws.ContourIds != null)
            {
                WriteRoomContourHandles(ws.ContourIds, ref exData, RoomDictionaryKeys.ContourKeys, CalculationType.AMENITY, false);
            }
        }

        /// <summary>
        /// Stores the calculated AMENITY results in three steps: the two lit area values, then the
        /// calculation info, then the contour handles. It reads LitAreas[AMENITY].Result[0] and
        /// [1], so that entry must exist, and Wrap sets it up for every entity it builds.
        /// </summary>
        public override void WriteResults(Entity entity, Autodesk.AutoCAD.DatabaseServices.Entity acadEntity, ref Dictionary<string, object> exData, CalculationType calcType, Regulations regulation)
        {
            Polyline roomPoly = (Polyline)acadEntity;
            Amenity ws = (Amenity)entity;
            TypedValue[] xData;

            if (exData.ContainsKey(RoomDictionaryKeys.AreaValues))
            {
                // The existing array is changed in place and keeps its two type codes, so the
                // dictionary already holds the update and no reassignment is needed. When the key
                // is missing, a new array of two reals is added instead.
                xData = (TypedValue[])exData[RoomDictionaryKeys.AreaValues];
                xData[0] = new TypedValue((int)xData[0].TypeCode, ws.LitAreas[CalculationType.AMENITY].Result[0]);
                xData[1] = new TypedValue((int)xData[1].TypeCode, ws.LitAreas[CalculationType.AMENITY].Result[1]);
            }
            else
            {
                xData = new TypedValue[] { new TypedValue((int)DxfCode.ExtendedDataReal, ws.LitAreas[CalculationType.AMENITY].Result[0]),
                    new TypedValue((int)DxfCode.ExtendedDataReal, ws.LitAreas[CalculationType.AMENITY].Result[1])};
                exData.Add(RoomDictionaryKeys.AreaValues, xData);
            }

            WriteCalcInfo(ws, AcadEntityDataKeys.CalcValues, CalculationType.AMENITY, CalcValuesCalcTypes, ref exData);

            if (ws.ContourIds != null)
            {
                WriteRoomContourHandles(ws.ContourIds, ref exData, RoomDictionaryKeys.ContourKeys, CalculationType.AMENITY, false);
            }
        }
    }
}
