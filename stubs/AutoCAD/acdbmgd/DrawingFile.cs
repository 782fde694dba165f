// Stand-in for the AutoCAD host's drawing file reader and writer (acdbmgd): the stand-in keeps drawings
// in its own small text format, one entity per line (described in stubs/AutoCAD/README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class DrawingFile
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private static Point3d P(string s)
        {
            var v = s.Split(',').Select(x => double.Parse(x, Inv)).ToArray();
            return new Point3d(v[0], v[1], v.Length > 2 ? v[2] : 0);
        }

        private static string S(Point3d p) => string.Format(Inv, "{0:R},{1:R},{2:R}", p.X, p.Y, p.Z);

        /// <summary>Points split into loops at "/" tokens.</summary>
        private static List<List<Point3d>> Loops(IEnumerable<string> tokens)
        {
            var r = new List<List<Point3d>> { new List<Point3d>() };
            foreach (var t in tokens) if (t == "/") r.Add(new List<Point3d>()); else r[r.Count - 1].Add(P(t));
            return r.Where(l => l.Count > 0).ToList();
        }

        private static object Value(short code, string text)
        {
            text = Uri.UnescapeDataString(text);
            if (code == 1010 || code == 1011 || (code >= 10 && code < 40)) return P(text);
            if ((code >= 1040 && code <= 1042) || (code >= 40 && code < 60)) return double.Parse(text, Inv);
            if (code == 1070 || (code >= 60 && code < 80)) return short.Parse(text, Inv);
            if (code == 1071 || (code >= 90 && code < 100)) return int.Parse(text, Inv);
            return text;
        }

        private static string Text(TypedValue v) =>
            v.TypeCode + ":" + Uri.EscapeDataString(v.Value is Point3d p ? S(p) : v.Value is double d ? d.ToString("R", Inv) : Convert.ToString(v.Value, Inv) ?? string.Empty);

        private static TypedValue[] Values(IEnumerable<string> tokens) =>
            tokens.Select(t => { int i = t.IndexOf(':'); short c = short.Parse(t.Substring(0, i), Inv); return new TypedValue(c, Value(c, t.Substring(i + 1))); }).ToArray();

        private static ObjectId Layer(Database db, Transaction tr, string name, short? color)
        {
            var lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
            LayerTableRecord l;
            if (lt.Has(name)) l = (LayerTableRecord)tr.GetObject(lt[name], OpenMode.ForWrite);
            else { l = new LayerTableRecord { Name = name }; lt.Add(l); tr.AddNewlyCreatedDBObject(l, true); }
            if (color.HasValue) l.Color = Color.FromColorIndex(ColorMethod.ByAci, color.Value);
            return l.ObjectId;
        }

        /// <summary>
        /// The whole file is read in one transaction. A bad line throws InvalidDataException naming
        /// the file and line, and disposing the uncommitted transaction rolls back everything read
        /// before it.
        /// </summary>
        public static void Read(Database db, string fileName)
        {
            var entities = new List<Entity>();
            int lineNo = 0;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(db.GetModelSpaceId(), OpenMode.ForWrite);
                DBObject last = null;
                var lines = File.ReadAllLines(fileName);
                // An entity takes back its saved handle ("Type@handle"); every other object takes one past the largest.
                db.nextHandle = Math.Max(db.nextHandle, 1 + lines.Select(l => l.Trim().Split(' ', '\t')[0].Split('@')).Where(t => t.Length == 2 && !t[0].StartsWith("#")).Select(t => Convert.ToInt64(t[1], 16)).DefaultIfEmpty(0).Max());
                foreach (var raw in lines)
                {
                    lineNo++;
                    var line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    var tok = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    try
                    {
                        var kh = tok[0].Split('@');
                        string kind = kh[0];
                        if (kind == "Layer")
                        {
                            var l = (LayerTableRecord)tr.GetObject(Layer(db, tr, Uri.UnescapeDataString(tok[1]), tok.Length > 2 ? short.Parse(tok[2], Inv) : (short?)null), OpenMode.ForWrite);
                            (l.IsOff, l.IsFrozen, l.IsLocked) = (tok.Skip(3).Contains("off"), tok.Skip(3).Contains("frozen"), tok.Skip(3).Contains("locked"));
                            continue;
                        }
                        if (kind == "XData") { if (!((RegAppTable)db.RegAppTableId.Target).Has(tok[1])) { var rt = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForWrite); var ra = new RegAppTableRecord { Name = tok[1] }; rt.Add(ra); tr.AddNewlyCreatedDBObject(ra, true); } last.XData = new ResultBuffer(new[] { new TypedValue(1001, tok[1]) }.Concat(Values(tok.Skip(2))).ToArray()); continue; }
                        if (kind == "Dict" || kind == "Nod")
                        {
                            if (kind == "Dict") last.CreateExtensionDictionary();
                            var d = (DBDictionary)tr.GetObject(kind == "Dict" ? last.ExtensionDictionary : db.NamedObjectsDictionaryId, OpenMode.ForWrite);
                            var x = new Xrecord { Data = new ResultBuffer(Values(tok.Skip(2))) };
                            d.SetAt(Uri.UnescapeDataString(tok[1]), x); tr.AddNewlyCreatedDBObject(x, true);
                            continue;
                        }
                        if (kind == "Group")
                        {
                            var gd = (DBDictionary)tr.GetObject(db.GroupDictionaryId, OpenMode.ForWrite);
                            var g = new Group(string.Empty, true);
                            gd.SetAt(Uri.UnescapeDataString(tok[1]), g); tr.AddNewlyCreatedDBObject(g, true);
                            foreach (var n in tok.Skip(2)) g.Append(entities[int.Parse(n, Inv) - 1].ObjectId);
                            continue;
                        }
                        if (kind == "Prop")
                        {
                            // A property of the entity above, e.g. "Prop ConstantWidth 0.05" or "Prop AlignmentPoint 3,3,0".
                            var pi = last.GetType().GetProperty(tok[1]);
                            pi.SetValue(last, pi.PropertyType == typeof(Point3d) ? P(tok[2]) : Convert.ChangeType(tok[2], pi.PropertyType, Inv));
                            continue;
                        }
                        var lc = tok[1].Split(':');
                        lc[0] = Uri.UnescapeDataString(lc[0]);
                        var args = tok.Skip(2).ToList();
                        Entity e = Create(kind, args);
                        Layer(db, tr, lc[0], null);
                        if (kh.Length > 1) db.SavedHandle = Convert.ToInt64(kh[1], 16);
                        ms.AppendEntity(e); tr.AddNewlyCreatedDBObject(e, true);
                        e.Layer = lc[0];
                        if (lc.Length > 1) e.ColorIndex = int.Parse(lc[1], Inv);
                        entities.Add(e); last = e;
                    }
                    catch (Exception ex) when (!(ex is InvalidDataException))
                    {
                        throw new InvalidDataException($"{fileName}({lineNo}): {ex.Message}", ex);
                    }
                }
                tr.Commit();
            }
        }

        private static Entity Create(string kind, List<string> a)
        {
            bool closed = a.Count > 0 && a[0] == "closed";
            List<Point3d> pts = null;
            if (kind != "Text" && kind != "MText" && kind != "Solid3d" && kind != "Attdef") pts = a.Where(t => t != "closed" && t != "/" && !t.StartsWith("normal=")).Select(P).ToList();
            switch (kind)
            {
                case "Line": return new Line(pts[0], pts[1]);
                case "Point": return new DBPoint(pts[0]);
                case "Polyline":
                {
                    var pl = new Polyline();
                    var raw = a.Where(t => t != "closed").ToList();
                    // A saved normal that differs from the outline's winding (a mirrored outline keeps +Z running clockwise).
                    var n = a.Where(t => t.StartsWith("normal=")).Select(t => P(t.Substring(7)).GetAsVector()).DefaultIfEmpty(Poly.Normal(pts)).First(); if (n.IsZeroLength()) n = Vector3d.ZAxis;
                    pl.SetFrom3d(pts, n);
                    for (int i = 0; i < raw.Count; i++) { var v = raw[i].Split(','); if (v.Length > 3) pl.SetBulgeAt(i, double.Parse(v[3], Inv)); }
                    pl.Closed = closed;
                    return pl;
                }
                case "Polyline3d": return new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(pts.ToArray()), closed);
                case "Face": return pts.Count == 3 ? new Face(pts[0], pts[1], pts[2], true, true, true, true) : new Face(pts[0], pts[1], pts[2], pts[3], true, true, true, true);
                case "Region": return new Region(pts);
                case "Text": return new DBText { Position = P(a[0]), Height = double.Parse(a[1], Inv), TextString = string.Join(" ", a.Skip(2)) };
                case "Attdef": return new AttributeDefinition { Position = P(a[0]), Height = double.Parse(a[1], Inv), Tag = a[2], TextString = string.Join(" ", a.Skip(3)) };
                case "MText": return new MText { Location = P(a[0]), TextHeight = double.Parse(a[1], Inv), Contents = string.Join(" ", a.Skip(2)) };
                case "Mesh":
                {
                    var m = new SubDMesh(); var v = new Point3dCollection(); var f = new Int32Collection();
                    foreach (var loop in Loops(a)) { f.Add(loop.Count); foreach (var p in loop) { f.Add(v.Count); v.Add(p); } }
                    m.SetSubDMesh(v, f, 0);
                    return m;
                }
                case "Solid3d":
                {
                    var s = new Solid3d();
                    if (a[0] == "box")
                    {
                        var lo = P(a[1]); var hi = P(a[2]);
                        s.CreateBox(hi.X - lo.X, hi.Y - lo.Y, hi.Z - lo.Z);
                        s.TransformBy(Matrix3d.Displacement(new Point3d((lo.X + hi.X) / 2, (lo.Y + hi.Y) / 2, (lo.Z + hi.Z) / 2).GetAsVector()));
                    }
                    else if (a[0] == "extrude")
                    {
                        var profile = a.Skip(2).Select(P).ToList();
                        var n = Poly.Normal(profile);
                        s.CreateExtrudedSolid(new Region(profile), n * double.Parse(a[1], Inv), new SweepOptions());
                    }
                    else if (a[0] == "faces")
                    {
                        var f = new Facets();
                        foreach (var loop in Loops(a.Skip(1))) f.AddFace(loop);
                        s = new Solid3d(f);
                    }
                    else throw new InvalidDataException("Solid3d needs box, extrude or faces.");
                    return s;
                }
            }
            throw new InvalidDataException("Unknown entity: " + kind);
        }

        /// <summary>Writes layers, model-space entities (with their handles, the properties jobs read, XData and extension-dictionary records), groups and the named-object dictionary's records.</summary>
        public static void Write(Database db, string fileName)
        {
            var w = new List<string> { "# AutoCAD stand-in drawing" };
            foreach (ObjectId id in (LayerTable)db.LayerTableId.Target)
            {
                var l = (LayerTableRecord)id.Target;
                w.Add($"Layer {Uri.EscapeDataString(l.Name)} {l.Color.ColorIndex}" + (l.IsOff ? " off" : "") + (l.IsFrozen ? " frozen" : "") + (l.IsLocked ? " locked" : ""));
            }
            var index = new Dictionary<ObjectId, int>();
            foreach (ObjectId id in (BlockTableRecord)db.GetModelSpaceId().Target)
            {
                var e = id.Target as Entity;
                string body = Describe(e);
                if (body == null) continue;
                string layer = Uri.EscapeDataString(e.Layer) + (e.Color.IsByLayer ? "" : ":" + e.ColorIndex);
                int sp = (body + " ").IndexOf(' ');
                w.Add(body.Substring(0, sp) + "@" + e.Handle + " " + layer + body.Substring(sp));
                index[id] = index.Count + 1;
                // The "Prop" properties the jobs read (a 2.5D outline's height, a room outline's width, a label's alignment point), when not 0.
                foreach (var pi in new[] { "Thickness", "ConstantWidth", "AlignmentPoint" }.Select(n => e.GetType().GetProperty(n)).Where(p => p != null && !p.GetValue(e).Equals(Activator.CreateInstance(p.PropertyType))))
                    w.Add("Prop " + pi.Name + " " + (pi.GetValue(e) is Point3d p ? S(p) : ((double)pi.GetValue(e)).ToString("R", Inv)));
                var xd = e.XData?.AsArray();
                if (xd != null)
                    for (int i = 0; i < xd.Length;)
                    {
                        int j = i + 1;
                        while (j < xd.Length && xd[j].TypeCode != 1001) j++;
                        w.Add("XData " + xd[i].Value + string.Concat(xd.Skip(i + 1).Take(j - i - 1).Select(v => " " + Text(v))));
                        i = j;
                    }
                if (!e.ExtensionDictionary.IsNull && e.ExtensionDictionary.Target is DBDictionary d)
                    foreach (var entry in d)
                        if (entry.Value.Target is Xrecord x)
                            w.Add("Dict " + Uri.EscapeDataString(entry.Key) + string.Concat((x.Data?.AsArray() ?? new TypedValue[0]).Select(v => " " + Text(v))));
            }
            foreach (var entry in (DBDictionary)db.GroupDictionaryId.Target)
            {
                var g = (Group)entry.Value.Target;
                w.Add("Group " + Uri.EscapeDataString(entry.Key) + string.Concat(g.GetAllEntityIds().Where(index.ContainsKey).Select(i => " " + index[i])));
            }
            foreach (var entry in (DBDictionary)db.NamedObjectsDictionaryId.Target)
                if (entry.Value.Target is Xrecord x)
                    w.Add("Nod " + Uri.EscapeDataString(entry.Key) + string.Concat((x.Data?.AsArray() ?? new TypedValue[0]).Select(v => " " + Text(v))));
            File.WriteAllLines(fileName, w);
        }

        private static string Describe(Entity e)
        {
            string Pts(IEnumerable<Point3d> p) => string.Join(" ", p.Select(S));
            string Faces(IEnumerable<IEnumerable<Point3d>> f) => string.Join(" / ", f.Select(Pts));
            switch (e)
            {
                case Line l: return "Line " + Pts(new[] { l.StartPoint, l.EndPoint });
                case DBPoint p: return "Point " + S(p.Position);
                case Polyline pl:
                    return "Polyline" + (pl.Closed ? " closed " : " ") + string.Join(" ", Enumerable.Range(0, pl.NumberOfVertices).Select(i => S(pl.GetPoint3dAt(i)) + (pl.GetBulgeAt(i) != 0 ? "," + pl.GetBulgeAt(i).ToString("R", Inv) : "")))
                        + (pl.Normal.IsEqualTo(Poly.Normal(Enumerable.Range(0, pl.NumberOfVertices).Select(pl.GetPoint3dAt).ToList())) ? "" : " normal=" + S(Point3d.Origin + pl.Normal));
                case Polyline3d p3:
                    var t = p3.Tessellate(); if (p3.Closed) t.RemoveAt(t.Count - 1);
                    return "Polyline3d" + (p3.Closed ? " closed " : " ") + Pts(t);
                case Face f: return "Face " + Pts(f.Corners());
                case Region r: return "Region " + Pts(r.Loops.First());
                case MText m: return "MText " + S(m.Location) + " " + m.TextHeight.ToString("R", Inv) + " " + m.Contents.Replace("\n", "\\P");
                case DBText tx: return "Text " + S(tx.Position) + " " + tx.Height.ToString("R", Inv) + " " + tx.TextString;
                case Solid3d s: return "Solid3d faces " + Faces(s.Body.F.Select(x => x.Select(k => s.Body.V[k])));
                case SubDMesh sm: return "Mesh " + Faces(sm.Polygons());
                case PolyFaceMesh pf: return "Mesh " + Faces(pf.Polygons());
                case PolygonMesh pm: return "Mesh " + Faces(pm.Quads());
            }
            return null;
        }
    }
}
