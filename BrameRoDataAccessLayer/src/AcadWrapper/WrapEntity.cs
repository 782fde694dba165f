/*
 * Base for the converters that map AutoCAD database objects to framework entities and back. The
 * virtual Wrap, Write and WriteResults members do nothing here and are overridden per entity type,
 * as WrapBuilding does; the protected database given at construction is their shared context. The
 * other helpers turn AutoCAD polylines, arcs, segments, points, vectors and object ids into
 * framework Face, Curve, Line, Point3D, Vector and ID objects. They also pack texts, solids and
 * calculation info into TypedValue arrays of ASCII strings stored under string keys in an
 * extended-data dictionary, and ParseXData reads single slots back.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;
using BridaNex;
using Entity = DrasaVan.DataAccessLayer.Framework.Entity;
using Group = DrasaVan.DataAccessLayer.Framework.Group;
using Face = DrasaVan.DataAccessLayer.Framework.Face;
using Line = DrasaVan.DataAccessLayer.Framework.Line;
using Curve = DrasaVan.DataAccessLayer.Framework.Curve;

namespace BrameRo.DataAccessLayer.AcadWrapper
{
    public class WrapEntity
    {
        protected Database database;

        public WrapEntity(Database db)
        {
            database = db;
        }

        public virtual Entity Wrap(Autodesk.AutoCAD.DatabaseServices.Entity acadEntity)
        {
            return null;
        }

        public virtual Entity Wrap(Dictionary<string, object> exData, Autodesk.AutoCAD.DatabaseServices.Entity acadEntity)
        {
            return null;
        }

        public virtual void Write(Entity entity, Autodesk.AutoCAD.DatabaseServices.Entity acadEntity, ref Dictionary<string, object> exData)
        { }

        public virtual void WriteResults(Entity entity, Autodesk.AutoCAD.DatabaseServices.Entity acadEntity, ref Dictionary<string, object> exData, Helper.CalculationType calcType, Helper.Regulations regulation)
        { }

        /// <summary>
        /// TextsId is rebuilt from scratch, and the result holds key/handle pairs, two slots per
        /// text. Texts without an Id are skipped but the array is not shrunk, so their slots stay
        /// at the end as default TypedValues: three texts with one missing Id give six slots, with
        /// the last two empty. With no texts, the result is the single pair "Ref" and hex -1, so a
        /// zero-length array is never returned.
        /// </summary>
        public object WriteTexts(ComputableEntity entity)
        {
            entity.TextsId = new Dictionary<string, ID>();

            TypedValue[] xData;

            if (entity.Texts.Count > 0)
            {
                xData = new TypedValue[entity.Texts.Count * 2];

                var enumerator = entity.Texts.GetEnumerator();
                var i = -1;
                while (enumerator.MoveNext())
                {
                    // Skip, if no AutoCAD Database is Referenced
                    if (enumerator.Current.Value.Id != null)
                    {
                        xData[++i] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, enumerator.Current.Key);
                        xData[++i] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, enumerator.Current.Value.Id.HandleId);
                        entity.TextsId.Add(enumerator.Current.Key, enumerator.Current.Value.Id);
                    }
                }
            }
            else
            {
                xData = new TypedValue[2];
                xData[0] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Ref");
                xData[1] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, (-1).ToString("X"));
            }

            return xData;
        }

        /// <summary>
        /// Uses the same pair layout and placeholder as WriteTexts, built from SolidId. Pairs are
        /// skipped when HandleId is null, and TextsId is not touched.
        /// </summary>
        public object WriteSolids(ComputableEntity entity)
        {
            TypedValue[] xData;

            if (entity.SolidId.Count > 0)
            {
                xData = new TypedValue[entity.SolidId.Count * 2];

                var enumerator = entity.SolidId.GetEnumerator();
                var i = -1;
                while (enumerator.MoveNext())
                {
                    // Skip, if no AutoCAD Database is Referenced
                    if (enumerator.Current.Value.HandleId != null)
                    {
                        xData[++i] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, enumerator.Current.Key);
                        xData[++i] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, enumerator.Current.Value.HandleId);
                    }
                }
            }
            else
            {
                xData = new TypedValue[2];
                xData[0] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Ref");
                xData[1] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, (-1).ToString("X"));
            }

            return xData;
        }

        /// <summary>
        /// A null AutoCAD group yields an empty Group rather than null.
        /// </summary>
        public Group WrapGroup(Autodesk.AutoCAD.DatabaseServices.Group acGr)
        {
            var gr = new Group();

            if (acGr != null)
            {
                gr.Name = acGr.Name;
                gr.Id = WrapId(acGr.ObjectId);
            }

            return gr;
        }

        /// <summary>
        /// Each vertex is copied, and each segment becomes either a Line or an arc Curve. A vertex
        /// whose segment query throws still contributes its point, and segment types other than
        /// line and arc add nothing, so edges and curves can number fewer than vertices.
        /// </summary>
        public Face WrapFace(Polyline poly)
        {
            var vert = new List<Point3D>();
            var edges = new List<Line>();
            var curves = new List<Curve>();

            for (var v = 0; v < poly.NumberOfVertices; v++)
            {
                vert.Add(WrapPoint3D(poly.GetPoint3dAt(v)));
                try
                {
                    var st = poly.GetSegmentType(v);
                    if (st == SegmentType.Line)
                        edges.Add(WrapLine(poly.GetLineSegmentAt(v)));
                    else if (st == SegmentType.Arc)
                        curves.Add(WrapCurve(poly.GetArcSegmentAt(v)));
                }
                catch (System.Exception)
                {
                }
            }

            var face = new Face(WrapVector(poly.Normal), edges, vert) { Curves = curves, Elevation = poly.Elevation, Area = poly.Area, Closed = poly.Closed, LayerName = poly.Layer };

            // Color index 256 is AutoCAD's ByLayer; it maps to Color.Empty instead of a concrete
            // color.
            face.Color = poly.ColorIndex == 256 ? System.Drawing.Color.Empty : AcadHelper.GetColor(poly.ColorIndex);

            face.Id = WrapId(poly.ObjectId);

            return face;
        }

        /// <summary>
        /// Needs an open transaction, because each vertex is opened read-only through tr. Only
        /// vertex positions are read, so no curves, normal or elevation are set.
        /// </summary>
        public Face WrapFace3D(Polyline3d poly, Autodesk.AutoCAD.DatabaseServices.Transaction tr)
        {
            var vert = new List<Point3D>();
            var edges = new List<Line>();
            var curves = new List<Curve>();


            foreach (ObjectId objectId in poly)
            {
                var c3d = (PolylineVertex3d)tr.GetObject(objectId, OpenMode.ForRead);
                vert.Add(new Point3D(c3d.Position.X, c3d.Position.Y, c3d.Position.Z));
            }

            var face = new Face(vert);
            // For an open polyline, the last edge in the list built by the Face constructor is
            // dropped.
            if (!poly.Closed)
            {
                face.Edges.RemoveAt(face.Edges.Count - 1);
            }
            // If reading Area throws, the error is swallowed and Area keeps the value the Face was
            // built with.
            try
            {
                face.Area = poly.Area;
            }
            catch (System.Exception)
            {
            }

            face.Closed = poly.Closed;
            face.LayerName = poly.Layer;

            face.Color = poly.ColorIndex == 256 ? System.Drawing.Color.Empty : AcadHelper.GetColor(poly.ColorIndex);

            face.Id = WrapId(poly.ObjectId);

            return face;
        }

        public Curve WrapCurve(CircularArc3d c)
        {
            var curve = new Curve();

            var p1 = new Point3D(c.StartPoint.X, c.StartPoint.Y, c.StartPoint.Z);
            var p2 = new Point3D(c.EndPoint.X, c.EndPoint.Y, c.EndPoint.Z);
            var p3 = new Point3D(c.Center.X, c.Center.Y, c.Center.Z);
            curve.CenterPoint = p3;
            curve.EndPoint = p2;
            curve.StartPoint = p1;
            curve.StartAngle = c.StartAngle;
            curve.EndAngle = c.EndAngle;
            curve.Normal = WrapVector(c.Normal);

            curve.SamplePoints = new List<Point3D>();
            foreach (PointOnCurve3d pp in c.GetSamplePoints(10))
            {
                Point3D p = WrapPoint3D(pp.Point);
                if (p != null)
                {
                    curve.SamplePoints.Add(p);
                }
            }

            return curve;
        }

        public Line WrapLine(LineSegment3d l)
        {
            var p = new Point3D(l.StartPoint.X, l.StartPoint.Y, l.StartPoint.Z);
            var p2 = new Point3D(l.EndPoint.X, l.EndPoint.Y, l.EndPoint.Z);
            return new Line(p, p2);
        }

        /// <summary>
        /// Reads stored calculation info back. Slot i of the array belongs to CalcTypes[i], so the
        /// array must be no longer than CalcTypes. Each non-blank slot is split on '#' into a fresh
        /// three-entry array, so it may hold at most three parts: "A#B#C" gives A, B, C, while
        /// "A#B" leaves the third entry null. Blank slots leave any existing CalculationsInfo entry
        /// untouched, and a missing key changes nothing.
        /// </summary>
        protected void WrapCalcInfo(ComputableEntity ent, string calcValuesKey, List<Helper.CalculationType> CalcTypes, ref Dictionary<string, object> extDict)
        {
            TypedValue[] vals = null;
            if (extDict.ContainsKey(calcValuesKey))
            {
                vals = (TypedValue[])extDict[calcValuesKey];
                if (vals != null)
                {
                    var l = vals.GetLength(0);
                    var partsPerCalculation = 3; // Number of data per calkulation
                    for (var i = 0; i < l; i++)
                    {
                        var v = vals[i];
                        if (v.Value != null && !string.IsNullOrWhiteSpace(v.Value.ToString()))
                        {
                            ent.CalculationsInfo[CalcTypes[i]] = new string[partsPerCalculation];
                            var param = v.Value.ToString().Split('#');
                            for (var j = 0; j < param.Length; j++)
                            {
                                ent.CalculationsInfo[CalcTypes[i]][j] = param[j];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores one calculation's info in the array under calcValuesKey, sized to CalcTypes.Count
        /// and indexed the way WrapCalcInfo reads it. A short existing array is resized and stored
        /// back, because Resize makes a new array; a long enough one is edited in place. A newly
        /// created array is added to the dictionary only at the end.
        /// </summary>
        protected void WriteCalcInfo(ComputableEntity ent, string calcValuesKey, Helper.CalculationType calcType, List<Helper.CalculationType> CalcTypes, ref Dictionary<string, object> extDict)
        {
            TypedValue[] vals = null;
            if (extDict.ContainsKey(calcValuesKey))
            {
                vals = (TypedValue[])extDict[calcValuesKey];
                if (vals.GetLength(0) < CalcTypes.Count)
                {
                    System.Array.Resize(ref vals, CalcTypes.Count);
                    extDict[calcValuesKey] = vals;
                }
            }
            else
            {
                vals = new TypedValue[CalcTypes.Count];
            }

            var al = string.Empty;
            var np = string.Empty;
            var geb = string.Empty;
            // Without usable info, the three parts stay empty and the stored text is "##", which
            // WrapCalcInfo splits back into three empty strings.
            if (ent.CalculationsInfo != null && ent.CalculationsInfo.ContainsKey(calcType) && ent.CalculationsInfo[calcType] != null && ent.CalculationsInfo[calcType].Length > 1)
            {
                al = ent.CalculationsInfo[calcType][0];
                np = ent.CalculationsInfo[calcType][1];
                geb = ent.CalculationsInfo[calcType][2];
            }

            var val = $"{al}#{np}#{geb}";

            // ALL writes the same text into every slot. Any other type writes only its own slot,
            // and a type not listed in CalcTypes writes nothing.
            if (calcType == Helper.CalculationType.ALL)
            {
                for (var i = 0; i < CalcTypes.Count; i++)
                {
                    vals[i] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, val);
                }
            }
            else
            {
                var index = CalcTypes.IndexOf(calcType);
                if (index >= 0)
                {
                    vals[index] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, val);
                }
            }


            if (!extDict.ContainsKey(calcValuesKey))
                extDict.Add(calcValuesKey, vals);
        }

        public Point3D WrapPoint3D(Point3d p)
        {
            return new Point3D(p.X, p.Y, p.Z);
        }

        public Vector WrapVector(Vector3d v)
        {
            return new Vector(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Null, invalid or erased ids map to a default ID. Otherwise the handle is stored as
        /// uppercase hex without leading zeros, so handle 255 becomes "FF". SerializableId keeps
        /// the raw OldIdPtr as a 64-bit number.
        /// </summary>
        public ID WrapId(ObjectId acId)
        {
            if (acId.IsNull || !acId.IsValid || acId.IsErased)
                return new ID();

            return new ID(acId)
            {
                SerializableId = (acId.OldIdPtr).ToInt64(),
                HandleId = acId.Handle.Value.ToString("X")
            };
        }

        /// <summary>
        /// The result has the same length as the input. Ids that WrapId turns into a null ID leave
        /// a null slot at their position instead of being removed.
        /// </summary>
        public ID[] WrapId(ObjectId[] acIds)
        {
            if (acIds.HasNoElement())
                return null;
            var ids = new ID[acIds.Length];

            for (var i = 0; i < acIds.Length; i++)
            {
                var acId = acIds[i];
                var id = WrapId(acId);
                if (!ID.IsNull(id))
                {
                    ids[i] = id;
                }
            }

            return ids;
        }

        /// <summary>
        /// Only appends the face vertices the polyline lacks; existing vertices are never removed
        /// or moved. NumberOfVertices grows with each AddVertexAt, so the index read advances too:
        /// a 5-vertex face on a 3-vertex polyline adds face vertex 3, then vertex 4. Z is dropped
        /// and bulge and widths are zero, so the added segments are straight.
        /// </summary>
        public void WriteFace(Face f, Polyline poly)
        {
            if (f.Vertecies.Count > poly.NumberOfVertices)
            {
                var add = f.Vertecies.Count - poly.NumberOfVertices;
                for (var i = 0; i != add; i++)
                {
                    var vert = f.Vertecies[poly.NumberOfVertices];
                    var point = new Point2d(vert.X, vert.Y);
                    poly.AddVertexAt(poly.NumberOfVertices, point, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// Reads one slot as the type of defaultValue, chosen by its runtime type. Supported types
        /// are string, int, double, float and bool; any other type, or a null default, returns
        /// defaultValue. A missing index, blank text or failed parse also returns defaultValue.
        /// Numbers are parsed with the current culture.
        /// </summary>
        public T ParseXData<T>(TypedValue[] xData, int index, T defaultValue)
        {
            if (xData.Length <= index)
                return defaultValue;

            var value = xData[index].Value.ToString();
            if (string.IsNullOrWhiteSpace(value))
                return defaultValue;

            if (defaultValue is string)
                return (T)(object)value;
            if (defaultValue is int outInt32)
            {
                if (int.TryParse(value, out outInt32))
                {
                    return (T)(object)outInt32;
                }
                return defaultValue;
            }

            if (defaultValue is double outDbl)
            {
                if (double.TryParse(value, out outDbl))
                {
                    return (T)(object)outDbl;
                }
                return defaultValue;
            }

            if (defaultValue is float outFlt)
            {
                if (float.TryParse(value, out outFlt))
                {
                    return (T)(object)outFlt;
                }
                return defaultValue;
            }

            if (defaultValue is bool outBool)
            {
                if (bool.TryParse(value, out outBool))
                {
                    return (T)(object)outBool;
                }
                // Flags written as reals (1040) read back as numbers: 0 is false.
                if (double.TryParse(value, out var outNum))
                {
                    return (T)(object)(outNum != 0);
                }
                return defaultValue;
            }

            return defaultValue;
        }
    }
}
