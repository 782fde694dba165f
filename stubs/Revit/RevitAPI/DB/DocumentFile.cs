// Stand-in for Revit's model file: reads and writes the stand-in's plain text document format (one element a line, see stubs/Revit/README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB.Architecture;

namespace Autodesk.Revit.DB
{
    internal static class DocumentFile
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Regex Token = new Regex("(?:\"[^\"]*\"|\\S)+");

        public static Document Read(string path)
        {
            var doc = new Document { PathName = Path.GetFullPath(path), Title = Path.GetFileName(path) };
            var pending = new List<Action>();
            var lines = File.ReadAllLines(path);
            for (int n = 0; n < lines.Length; n++)
            {
                var line = lines[n].Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                var words = new List<string>();
                var keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (Match m in Token.Matches(line))
                {
                    // key=value, where a quoted key or value may hold spaces.
                    var t = m.Value;
                    int eq = -1;
                    for (int i = 0, q = 0; i < t.Length && eq < 0; i++) { if (t[i] == '"') q ^= 1; else if (t[i] == '=' && q == 0) eq = i; }
                    if (eq < 0) words.Add(t.Trim('"'));
                    else keys[t.Substring(0, eq).Replace("\"", "")] = t.Substring(eq + 1).Trim('"');
                }
                long id;
                try { id = ReadLine(doc, words, keys, Path.GetDirectoryName(doc.PathName), pending); }
                catch (Exception ex) when (!(ex is InvalidDataException)) { throw new InvalidDataException(path + ":" + (n + 1) + ": " + ex.Message, ex); }
                if (id != 0) doc.lines[id] = line;
            }
            foreach (var a in pending) a();
            AddTemplateElements(doc);
            return doc;
        }

        static long ReadLine(Document doc, List<string> words, Dictionary<string, string> k, string folder, List<Action> pending)
        {
            string kind = words[0];
            if (kind == "Document")
            {
                if (k.TryGetValue("title", out var t)) doc.Title = t;
                return 0;
            }
            long id = long.Parse(words[1], Inv);
            Element e;
            switch (kind)
            {
                case "Level": e = new Level { Elevation = Num(k, "elevation", 0), Category = new Category(BuiltInCategory.OST_Levels) }; break;
                case "Phase": e = new Phase(); break;
                case "DesignOption": e = new DesignOption { IsPrimary = Num(k, "primary", 1) != 0 }; break;
                case "Material":
                    var rgb = Nums(k, "color") ?? new[] { 128.0, 128, 128 };
                    e = new Material { Color = new Color((byte)rgb[0], (byte)rgb[1], (byte)rgb[2]), Transparency = (int)Num(k, "transparency", 0), Category = new Category(BuiltInCategory.OST_Materials) };
                    break;
                case "TextNoteType": e = new TextNoteType(); break;
                case "ViewFamilyType": e = new ViewFamilyType { ViewFamily = (ViewFamily)Enum.Parse(typeof(ViewFamily), k["family"]) }; break;
                case "View":
                    var vt = (ViewType)Enum.Parse(typeof(ViewType), Str(k, "type", "ThreeD"));
                    View v = vt == ViewType.ThreeD ? new View3D() : vt == ViewType.FloorPlan || vt == ViewType.CeilingPlan ? (View)new ViewPlan() : new View();
                    v.ViewType = vt;
                    v.genLevelId = Id(k, "level");
                    v.Scale = (int)Num(k, "scale", 100);
                    v.ViewDirection = Point(k, "direction") ?? (vt == ViewType.ThreeD ? new XYZ(1, -1, 1).Normalize() : XYZ.BasisZ);
                    if (Num(k, "active", 0) != 0) doc.ActiveView = v;
                    e = v;
                    break;
                case "Wall":
                    var wall = new Wall { Category = new Category(BuiltInCategory.OST_Walls) };
                    e = wall;
                    break;
                case "Floor": e = new Floor { Category = new Category(BuiltInCategory.OST_Floors) }; break;
                case "Ceiling": e = new Ceiling { Category = new Category(BuiltInCategory.OST_Ceilings) }; break;
                case "Roof": e = new FootPrintRoof { Category = new Category(BuiltInCategory.OST_Roofs) }; break;
                case "Room":
                    var room = new Room { Category = new Category(BuiltInCategory.OST_Rooms), height = Num(k, "height", 8), BaseOffset = Num(k, "offset", 0), phaseId = Id(k, "phase"), upperLimitId = Id(k, "upper") };
                    room.polygon = Poly(k, "poly");
                    room.boundaryIds = (Str(k, "bounds", "")).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => new ElementId(long.Parse(s, Inv))).ToList();
                    foreach (var a in Str(k, "arcs", "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Split(',').Select(n => double.Parse(n, Inv)).ToArray()))
                        room.arcPoints[(int)a[0]] = new XYZ(a[1], a[2], 0);
                    e = room;
                    break;
                case "Topography":
                    var topo = new TopographySurface { Category = new Category(BuiltInCategory.OST_Topography) };
                    topo.mesh.vertices.AddRange(Poly(k, "points3d"));
                    topo.mesh.triangles.AddRange(Str(k, "triangles", "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Split(',').Select(int.Parse).ToArray()));
                    e = topo;
                    break;
                case "Link":
                    var link = new RevitLinkInstance { Category = new Category(BuiltInCategory.OST_RvtLinks) };
                    var file = Path.Combine(folder, k["file"]);
                    link.linkDocument = Read(file);
                    link.linkDocument.IsLinked = true;
                    // Every link instance has its link type, named after the linked file, as in the host.
                    link.typeId = doc.Add(new RevitLinkType { name = link.linkDocument.Title, Category = link.Category }).Id;
                    var o = Point(k, "origin");
                    if (o != null) link.transform = Transform.CreateTranslation(o);
                    e = link;
                    break;
                case "Window":
                case "Door":
                case "Mass":
                case "GenericModel":
                case "CurtainPanel":
                    var cat = kind == "Window" ? BuiltInCategory.OST_Windows : kind == "Door" ? BuiltInCategory.OST_Doors : kind == "Mass" ? BuiltInCategory.OST_Mass
                        : kind == "GenericModel" ? BuiltInCategory.OST_GenericModel : BuiltInCategory.OST_CurtainWallPanels;
                    var fi = new FamilyInstance { Category = new Category(cat), hostId = Id(k, "host"), fromRoomId = Id(k, "from"), toRoomId = Id(k, "to"), superComponentId = Id(k, "parent") };
                    e = fi;
                    break;
                default: throw new InvalidDataException("unknown element kind " + kind);
            }
            if (k.TryGetValue("name", out var name)) e.name = name;
            e.LevelId = Id(k, "level");
            e.DesignOptionId = Id(k, "option");
            doc.Add(e, id);

            var material = Id(k, "material");
            var box = Nums(k, "box");
            if (box != null) e.solid = Solid.Box(new XYZ(box[0], box[1], box[2]), new XYZ(box[3], box[4], box[5]), e, material);
            if (k.ContainsKey("poly") && !(e is SpatialElement))
            {
                var z = Num(k, "z", (doc.GetElement(e.LevelId) as Level)?.Elevation ?? 0);
                e.solid = Solid.Extrude(Poly(k, "poly").Select(p => new XYZ(p.X, p.Y, z)).ToList(), XYZ.BasisZ, Num(k, "height", 1), e, material);
            }
            foreach (var p in k.Where(x => x.Key.StartsWith("p.", StringComparison.OrdinalIgnoreCase)))
                e.SetParameter(p.Key.Substring(2), Value(p.Value));
            if (k.TryGetValue("number", out var number)) e.SetParameter(BuiltInParameterNames.NameOf(BuiltInParameter.ROOM_NUMBER), number);
            if (k.TryGetValue("mark", out var mark)) e.SetParameter(BuiltInParameterNames.NameOf(BuiltInParameter.ALL_MODEL_MARK), mark);
            if (e is SpatialElement && name != null) e.SetParameter(BuiltInParameterNames.NameOf(BuiltInParameter.ROOM_NAME), name);

            if (e is Wall w)
            {
                var bb = w.get_BoundingBox(null);
                var thinInX = bb != null && bb.Max.X - bb.Min.X < bb.Max.Y - bb.Min.Y;
                w.Orientation = Point(k, "orientation") ?? (thinInX ? XYZ.BasisX : XYZ.BasisY);
                // The thickness across the wall (along its orientation), also for a wall drawn by a turned outline.
                w.Width = bb == null ? 0 : k.ContainsKey("poly") ? Poly(k, "poly").Max(p => p.DotProduct(w.Orientation)) - Poly(k, "poly").Min(p => p.DotProduct(w.Orientation)) : thinInX ? bb.Max.X - bb.Min.X : bb.Max.Y - bb.Min.Y;
            }
            if (e is FamilyInstance f)
            {
                // The type (symbol) and family come from type= and family=; one of each is made on first use.
                var famName = Str(k, "family", kind);
                var typeName = Str(k, "type", famName);
                var fam = doc.LiveElements.OfType<Family>().FirstOrDefault(x => x.Name == famName) ?? doc.Add(new Family { name = famName, FamilyCategory = f.Category });
                var sym = doc.LiveElements.OfType<FamilySymbol>().FirstOrDefault(x => x.Name == typeName && x.familyId == fam.Id)
                    ?? doc.Add(new FamilySymbol { name = typeName, familyId = fam.Id, FamilyName = famName, Category = f.Category });
                f.typeId = sym.Id;
                if (e.name == null) e.name = typeName;
                if (f.solid != null)
                {
                    // Family geometry comes as an instance of the symbol's geometry, as in the host.
                    var gi = new GeometryInstance { Symbol = sym };
                    gi.symbol.objects.Add(f.solid);
                    f.solid = null;
                    f.extraGeometry.Add(gi);
                    var bb = f.get_BoundingBox(null);
                    f.Location = new LocationPoint((bb.Min + bb.Max) / 2);
                }
                pending.Add(() =>
                {
                    if (f.superComponentId != ElementId.InvalidElementId && doc.GetElement(f.superComponentId) is FamilyInstance parent) parent.subComponents.Add(f.Id);
                    f.FacingOrientation = Point(k, "facing") ?? (f.Host as Wall)?.Orientation ?? XYZ.BasisY;
                    f.HandOrientation = f.FacingOrientation.CrossProduct(XYZ.BasisZ);
                    // The placement frame, as in the host: origin at the location, X along the hand, Y along the facing; the symbol's geometry lies in it.
                    f.transform = Transform.CreateTranslation((f.Location as LocationPoint)?.Point ?? XYZ.Zero);
                    var hand = f.HandOrientation.IsZeroLength() ? XYZ.BasisX : f.HandOrientation.Normalize(); // a facing straight up keeps X
                    f.transform.BasisX = hand; f.transform.BasisY = f.FacingOrientation; f.transform.BasisZ = hand.CrossProduct(f.FacingOrientation);
                    foreach (var gi in f.extraGeometry.OfType<GeometryInstance>()) { gi.symbol = gi.symbol.GetTransformed(f.transform.Inverse); gi.Transform = f.transform; }
                    // The insert cuts its opening through its wall or roof, as in the host.
                    if (f.Host is Wall hw && hw.solid != null && f.get_BoundingBox(null) != null) hw.solid = Solid.Cut(hw.solid, hw.Orientation, f.get_Geometry(null).AllPoints(), hw);
                    if (f.Host is RoofBase hr && hr.solid != null && f.get_BoundingBox(null) != null) hr.solid = Solid.Cut(hr.solid, XYZ.BasisZ, f.get_Geometry(null).AllPoints(), hr, hand);
                });
            }
            if (e is SpatialElement se && se.polygon.Count > 0)
                se.Location = new LocationPoint(se.PlacedPoint);
            return id;
        }

        /// <summary>What a new model from the host's template holds: a phase, plan and 3D view types, a 3D view, a text type, the Default material (a generic appearance asset).</summary>
        static void AddTemplateElements(Document doc)
        {
            if (!doc.LiveElements.OfType<Phase>().Any()) doc.Add(new Phase { name = "New Construction" });
            if (!doc.LiveElements.OfType<ViewFamilyType>().Any(v => v.ViewFamily == ViewFamily.FloorPlan)) doc.Add(new ViewFamilyType { name = "Floor Plan", ViewFamily = ViewFamily.FloorPlan });
            if (!doc.LiveElements.OfType<ViewFamilyType>().Any(v => v.ViewFamily == ViewFamily.ThreeDimensional)) doc.Add(new ViewFamilyType { name = "3D View", ViewFamily = ViewFamily.ThreeDimensional });
            if (!doc.LiveElements.OfType<TextNoteType>().Any()) doc.Add(new TextNoteType { name = "2.5mm Arial" });
            if (!doc.LiveElements.OfType<Material>().Any(m => m.Name == "Default"))
                doc.Add(new Material { name = "Default", Category = new Category(BuiltInCategory.OST_Materials), AppearanceAssetId = doc.Add(new AppearanceAssetElement { name = "Default", asset = Visual.Asset.Generic(), Category = new Category(BuiltInCategory.OST_AppearanceAssets) }).Id });
            if (!doc.LiveElements.OfType<View3D>().Any()) doc.Add(new View3D { name = "{3D}", ViewType = ViewType.ThreeD, ViewDirection = new XYZ(1, -1, 1).Normalize() });
            if (doc.ActiveView == null) doc.ActiveView = doc.LiveElements.OfType<View>().First();
            foreach (var v in doc.LiveElements.OfType<View>()) v.SetParameter(BuiltInParameterNames.NameOf(BuiltInParameter.VIEW_PHASE), doc.LiveElements.OfType<Phase>().Last().Id);
            // Model elements lie in the phase they were made in, as in the host: a room's own (phase=), else the last phase.
            foreach (var e in doc.LiveElements.Where(x => x is FamilyInstance || x is HostObject || x is SpatialElement || x is TopographySurface))
                e.CreatedPhaseId = e is SpatialElement s && s.phaseId != ElementId.InvalidElementId ? s.phaseId : doc.LiveElements.OfType<Phase>().Last().Id;
        }

        /// <summary>Writes the elements read from the file (in their lines) back under the new path.</summary>
        public static void Write(Document doc, string path)
        {
            var outLines = new List<string> { "# stand-in document", "Document title=\"" + Path.GetFileName(path) + "\"" };
            outLines.AddRange(doc.elements.Where(e => !e.Value.deleted && doc.lines.ContainsKey(e.Key)).Select(e => doc.lines[e.Key]));
            File.WriteAllLines(path, outLines);
        }

        static object Value(string s)
        {
            if (int.TryParse(s, NumberStyles.Integer, Inv, out var i)) return i;
            if (double.TryParse(s, NumberStyles.Float, Inv, out var d)) return d;
            return s;
        }
        static string Str(Dictionary<string, string> k, string key, string def) => k.TryGetValue(key, out var v) ? v : def;
        static double Num(Dictionary<string, string> k, string key, double def) => k.TryGetValue(key, out var v) ? double.Parse(v, Inv) : def;
        static double[] Nums(Dictionary<string, string> k, string key) => k.TryGetValue(key, out var v) ? v.Split(',').Select(s => double.Parse(s, Inv)).ToArray() : null;
        static ElementId Id(Dictionary<string, string> k, string key) => k.TryGetValue(key, out var v) ? new ElementId(long.Parse(v, Inv)) : ElementId.InvalidElementId;
        static XYZ Point(Dictionary<string, string> k, string key) { var n = Nums(k, key); return n == null ? null : new XYZ(n[0], n[1], n[2]); }
        static List<XYZ> Poly(Dictionary<string, string> k, string key) =>
            k.TryGetValue(key, out var v) ? v.Split(';').Select(p => p.Split(',').Select(s => double.Parse(s, Inv)).ToArray()).Select(a => new XYZ(a[0], a[1], a.Length > 2 ? a[2] : 0)).ToList() : new List<XYZ>();
    }
}
