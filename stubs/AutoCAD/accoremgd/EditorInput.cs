// Stand-in for the AutoCAD host's command line (Autodesk.AutoCAD.EditorInput in accoremgd): prompts are
// written to standard output and answered from standard input, one line per prompt; selections name
// entities by handle (see stubs/AutoCAD/README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None = 5000, Modeless = 5027, Other = 5028, OK = 5100, Keyword = -5005, Cancel = -5002, Error = -5001 }
    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = -1 }

    public class Keyword
    {
        public string GlobalName { get; }
        public string LocalName { get; }
        public string DisplayName { get; }
        public Keyword(string globalName, string localName, string displayName) { GlobalName = globalName; LocalName = localName; DisplayName = displayName; }
    }

    public class KeywordCollection : IEnumerable<Keyword>
    {
        private readonly List<Keyword> list = new List<Keyword>();
        public string Default { get; set; }
        public int Count => list.Count;
        public void Add(string globalName) => Add(globalName, globalName, globalName);
        public void Add(string globalName, string localName, string displayName) { list.Add(new Keyword(globalName, localName, displayName)); }
        public string GetDisplayString(bool showNoDefault) => "[" + string.Join("/", list.Select(k => k.DisplayName)) + "]";
        internal Keyword Match(string text) => list.FirstOrDefault(k => string.Equals(k.LocalName, text, StringComparison.OrdinalIgnoreCase) || string.Equals(k.GlobalName, text, StringComparison.OrdinalIgnoreCase))
            ?? list.FirstOrDefault(k => text.Length > 0 && k.LocalName.StartsWith(text, StringComparison.OrdinalIgnoreCase));
        public IEnumerator<Keyword> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AppendKeywordsToMessage { get; set; } = true;
        internal string Text => Message + (Keywords.Count > 0 && AppendKeywordsToMessage && !Message.Contains("[") ? " " + Keywords.GetDisplayString(false) : "");
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        public bool AllowSpaces { get; set; }
        public string DefaultValue { get; set; } = string.Empty;
        public bool UseDefaultValue { get; set; }
    }

    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
    }

    public class PromptDistanceOptions : PromptOptions
    {
        public PromptDistanceOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowNegative { get; set; }
        public bool AllowZero { get; set; } = true;
        public double DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
    }

    public class PromptIntegerOptions : PromptOptions
    {
        public PromptIntegerOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowNegative { get; set; } = true;
        public bool AllowZero { get; set; } = true;
        public int DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
        public int LowerLimit { get; set; } = int.MinValue;
        public int UpperLimit { get; set; } = int.MaxValue;
        public bool AllowArbitraryInput { get; set; }
    }

    public class PromptEntityOptions : PromptOptions
    {
        private readonly List<Type> allowed = new List<Type>();
        internal string RejectMessage = "\nInvalid object.";
        public PromptEntityOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public void SetRejectMessage(string message) { RejectMessage = message; }
        /// <summary>
        /// The match flag is ignored, so subclasses of an added type are always accepted, and there
        /// is no check on SetRejectMessage; the host's method accepts only the exact class when
        /// match is true, and throws unless SetRejectMessage was called first.
        /// </summary>
        public void AddAllowedClass(Type type, bool match) { allowed.Add(type); }
        internal bool Allows(Type t) => allowed.Count == 0 || allowed.Any(a => a.IsAssignableFrom(t));
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "Select objects: ";
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool SingleOnly { get; set; }
        public bool SinglePickInSpace { get; set; }
        public bool ForceSubSelections { get; set; }
        public bool AllowDuplicates { get; set; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string text) { Status = status; StringResult = text ?? string.Empty; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
        public override string ToString() => $"({Status},{StringResult})";
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus s, string text, Point3d value) : base(s, text) { Value = value; }
        public Point3d Value { get; }
    }

    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus s, string text, double value) : base(s, text) { Value = value; }
        public double Value { get; }
    }

    /// <summary>
    /// Has no Value property, unlike the host's, which carries the parsed integer; the answer stays
    /// text in StringResult, and an empty answer that takes the default leaves StringResult empty
    /// rather than holding DefaultValue.
    /// </summary>
    public class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus s, string text) : base(s, text) { }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus s, string text, ObjectId id) : base(s, text) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public class SelectedSubObject
    {
        public FullSubentityPath FullSubentityPath { get; }
        public SelectedSubObject(FullSubentityPath path) { FullSubentityPath = path; }
    }

    public class SelectedObject
    {
        private readonly SelectedSubObject[] subs;
        public SelectedObject(ObjectId id, SelectedSubObject[] subentities) { ObjectId = id; subs = subentities ?? new SelectedSubObject[0]; }
        public ObjectId ObjectId { get; }
        public SelectedSubObject[] GetSubentities() => subs;
    }

    public class SelectionSet : IEnumerable
    {
        private readonly List<SelectedObject> items;
        internal SelectionSet(List<SelectedObject> items) { this.items = items; }
        public static SelectionSet FromObjectIds(ObjectId[] ids) => new SelectionSet(ids.Select(i => new SelectedObject(i, null)).ToList());
        public int Count => items.Count;
        public SelectedObject this[int index] => items[index];
        public ObjectId[] GetObjectIds() => items.Select(i => i.ObjectId).ToArray();
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    /// <summary>Conditions on entities: type (0) and layer (8) names with * and ? wildcards and commas, colour (62), XData application (1001), grouped by -4 "&lt;OR"/"&lt;AND"/"&lt;NOT".</summary>
    public class SelectionFilter
    {
        private readonly TypedValue[] values;
        public SelectionFilter(TypedValue[] value) { values = value ?? new TypedValue[0]; }

        internal bool Matches(Entity e)
        {
            int i = 0;
            return All(e, ref i, null);
        }

        private bool All(Entity e, ref int i, string end)
        {
            bool ok = true;
            while (i < values.Length)
            {
                var v = values[i++];
                if (v.TypeCode == -4)
                {
                    string op = ((string)v.Value).Trim().ToUpperInvariant();
                    if (op.EndsWith(">")) return ok;
                    bool r;
                    if (op == "<OR") r = Any(e, ref i);
                    else if (op == "<NOT") r = !All(e, ref i, "NOT>");
                    else r = All(e, ref i, "AND>");
                    ok &= r;
                }
                else ok &= One(e, v);
            }
            return ok;
        }

        private bool Any(Entity e, ref int i)
        {
            bool ok = false;
            while (i < values.Length)
            {
                var v = values[i];
                if (v.TypeCode == -4 && ((string)v.Value).Trim().EndsWith(">")) { i++; return ok; }
                if (v.TypeCode == -4) { i++; string op = ((string)v.Value).Trim().ToUpperInvariant(); ok |= op == "<NOT" ? !All(e, ref i, "NOT>") : op == "<OR" ? Any(e, ref i) : All(e, ref i, "AND>"); }
                else { i++; ok |= One(e, v); }
            }
            return ok;
        }

        private static bool Wild(string pattern, string text) =>
            pattern.Split(',').Any(p => Regex.IsMatch(text ?? string.Empty, "^" + Regex.Escape(p.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase));

        private static bool One(Entity e, TypedValue v)
        {
            switch (v.TypeCode)
            {
                case 0: return Wild((string)v.Value, RXObject.GetClass(e.GetType()).DxfName);
                case 8: return Wild((string)v.Value, e.Layer);
                case 62: return e.ColorIndex == Convert.ToInt32(v.Value);
                case 1001: return e.GetXDataForApplication((string)v.Value) != null;
                // Group codes not listed above match every entity in this stub, whereas the host's
                // filter tests them against the entity's data.
                default: return true;
            }
        }
    }

    public class PromptSelectionOptionsEventArgs : EventArgs
    {
        /// <summary>
        /// Carries nothing in this stub; the host's arguments expose the selection options being
        /// prompted with.
        /// </summary>
        public PromptSelectionOptionsEventArgs() { }
    }

    public class PromptSelectionResultEventArgs : EventArgs
    {
        /// <summary>
        /// Carries nothing in this stub; the host's arguments expose the selection result.
        /// </summary>
        public PromptSelectionResultEventArgs() { }
    }

    public delegate void PromptSelectionOptionsEventHandler(object sender, PromptSelectionOptionsEventArgs e);
    public delegate void PromptSelectionResultEventHandler(object sender, PromptSelectionResultEventArgs e);
    public delegate SamplerStatus DragCallback(Point3d current, ref Matrix3d transform);

    /// <summary>
    /// The command line: each prompt is written to standard output and answered by one line of
    /// standard input, which is echoed. An empty line answers with the default (or None), end of
    /// input or "*Cancel*" cancels.
    /// </summary>
    public sealed class Editor
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly Document document;
        private ObjectId[] implied = new ObjectId[0];
        private ObjectId[] previous = new ObjectId[0];

        internal Editor(Document doc) { document = doc; }

        public event PromptSelectionOptionsEventHandler PromptingForSelection;
        public event PromptSelectionResultEventHandler PromptedForSelection;
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;
        /// <summary>In a layout, the viewport numbered by CVPORT (1 is the paper viewport); none in Model.</summary>
        public ObjectId CurrentViewportObjectId
        {
            get
            {
                var db = document.Database;
                if (db.TileMode) return ObjectId.Null;
                int n = Convert.ToInt32(Application.GetSystemVariable("CVPORT"));
                using (var tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    var ps = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.PaperSpace], OpenMode.ForRead);
                    foreach (ObjectId id in ps)
                        if (tr.GetObject(id, OpenMode.ForRead) is Viewport v && v.Number == n) return id;
                }
                return db.PaperSpaceVportId;
            }
        }

        public ObjectId ActiveViewportId => CurrentViewportObjectId;
        /// <summary>
        /// Fixed at true in this stub; the host reports false while a command or prompt is active.
        /// </summary>
        public bool IsQuiescent => true;

        public void WriteMessage(string message) => Console.Write(message);
        public void WriteMessage(string message, params object[] parameter) => Console.Write(parameter == null || parameter.Length == 0 ? message : string.Format(message, parameter));
        /// <summary>
        /// Regen and UpdateScreen do nothing in this stub; the host's versions regenerate the
        /// drawing and refresh the display.
        /// </summary>
        public void Regen() { }
        public void UpdateScreen() { }
        public void SwitchToPaperSpace() { document.Database.TileMode = false; }
        /// <summary>The view the command line works in: the plan view of the drawing's extents.</summary>
        public ViewTableRecord GetCurrentView()
        {
            var db = document.Database; db.UpdateExt(true);
            var c = db.Extmin.X <= db.Extmax.X ? db.Extmin + (db.Extmax - db.Extmin) * 0.5 : Point3d.Origin;
            // Only Target and ViewDirection are set, and height, width and centre keep their
            // defaults, unlike the host's record, which describes the view on screen.
            return new ViewTableRecord { Target = c, ViewDirection = Vector3d.ZAxis };
        }
        public void SetImpliedSelection(SelectionSet selectionSet) { implied = selectionSet?.GetObjectIds() ?? new ObjectId[0]; }

        /// <summary>Writes the prompt and reads its answer; null means cancelled (end of input or *Cancel*).</summary>
        private static string Ask(string prompt)
        {
            Console.Write(prompt.StartsWith("\n") ? prompt : "\n" + prompt);
            if (!prompt.TrimEnd().EndsWith(":")) Console.Write(": ");
            else if (!prompt.EndsWith(" ")) Console.Write(" ");
            var line = Console.In.ReadLine();
            Console.WriteLine(line ?? "*Cancel*");
            if (line == null || line.Trim() == "*Cancel*") return null;
            return line.Trim();
        }

        private bool Keyword(PromptOptions o, string text, out string keyword)
        {
            var k = o.Keywords.Match(text);
            keyword = k?.GlobalName;
            return k != null;
        }

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));

        public PromptResult GetString(PromptStringOptions options)
        {
            var s = Ask(options.Text);
            if (s == null) return new PromptResult(PromptStatus.Cancel, null);
            if (s.Length == 0 && options.UseDefaultValue) return new PromptResult(PromptStatus.OK, options.DefaultValue);
            // As on the host's command line, a space ends the answer unless it is typed in double quotes (dropped).
            if (!options.AllowSpaces && s.StartsWith("\"")) s = s.IndexOf('"', 1) < 0 ? s.Substring(1) : s.Substring(1, s.IndexOf('"', 1) - 1);
            else if (!options.AllowSpaces && s.Contains(' ')) s = s.Substring(0, s.IndexOf(' '));
            if (options.Keywords.Count > 0 && Keyword(options, s, out var k)) return new PromptResult(PromptStatus.Keyword, k);
            return new PromptResult(PromptStatus.OK, s);
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                var s = Ask(options.Text);
                if (s == null) return new PromptResult(PromptStatus.Cancel, null);
                if (s.Length == 0)
                {
                    if (!string.IsNullOrEmpty(options.Keywords.Default)) return new PromptResult(PromptStatus.OK, options.Keywords.Default);
                    if (options.AllowNone) return new PromptResult(PromptStatus.None, null);
                }
                else if (Keyword(options, s, out var k)) return new PromptResult(PromptStatus.OK, k);
                else if (options.AllowArbitraryInput) return new PromptResult(PromptStatus.OK, s);
                Console.Write("\nInvalid option keyword.");
            }
        }

        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            while (true)
            {
                var s = Ask(options.Text + (options.UseDefaultValue ? $" <{options.DefaultValue}>" : ""));
                if (s == null) return new PromptIntegerResult(PromptStatus.Cancel, null);
                if (s.Length == 0)
                {
                    if (options.UseDefaultValue) return new PromptIntegerResult(PromptStatus.OK, s);
                    if (options.AllowNone) return new PromptIntegerResult(PromptStatus.None, s);
                    continue;
                }
                if (Keyword(options, s, out var k)) return new PromptIntegerResult(PromptStatus.Keyword, k);
                if (int.TryParse(s, NumberStyles.Integer, Inv, out int v) && v >= options.LowerLimit && v <= options.UpperLimit && (options.AllowNegative || v >= 0) && (options.AllowZero || v != 0))
                    return new PromptIntegerResult(PromptStatus.OK, s);
                if (options.AllowArbitraryInput) return new PromptIntegerResult(PromptStatus.Other, s);
                Console.Write("\nRequires an integer value.");
            }
        }

        public PromptDoubleResult GetDistance(PromptDistanceOptions options)
        {
            while (true)
            {
                var s = Ask(options.Text + (options.UseDefaultValue ? $" <{options.DefaultValue.ToString(Inv)}>" : ""));
                if (s == null) return new PromptDoubleResult(PromptStatus.Cancel, null, 0);
                if (s.Length == 0)
                {
                    if (options.UseDefaultValue) return new PromptDoubleResult(PromptStatus.OK, s, options.DefaultValue);
                    if (options.AllowNone) return new PromptDoubleResult(PromptStatus.None, s, 0);
                    continue;
                }
                if (Keyword(options, s, out var k)) return new PromptDoubleResult(PromptStatus.Keyword, k, 0);
                if (double.TryParse(s, NumberStyles.Float, Inv, out double v) && (options.AllowNegative || v >= 0) && (options.AllowZero || v != 0))
                    return new PromptDoubleResult(PromptStatus.OK, s, v);
                // With UseBasePoint a point answers as the second point: the distance from the base point to it.
                if (options.UseBasePoint && TryPoint(s, out var p)) return new PromptDoubleResult(PromptStatus.OK, s, options.BasePoint.DistanceTo(p));
                // Without UseBasePoint, a typed point is refused here, where the host's distance
                // prompt takes it as the first of two points.
                Console.Write("\nRequires numeric distance.");
            }
        }

        private static bool TryPoint(string s, out Point3d p)
        {
            p = Point3d.Origin;
            var v = s.Split(',');
            if (v.Length < 2 || v.Length > 3) return false;
            var d = new double[3];
            for (int i = 0; i < v.Length; i++) if (!double.TryParse(v[i], NumberStyles.Float, Inv, out d[i])) return false;
            p = new Point3d(d[0], d[1], d[2]);
            return true;
        }

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));

        /// <summary>Reads a point as "x,y" or "x,y,z".</summary>
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                var s = Ask(options.Text);
                if (s == null) return new PromptPointResult(PromptStatus.Cancel, null, Point3d.Origin);
                if (s.Length == 0) { if (options.AllowNone) return new PromptPointResult(PromptStatus.None, s, Point3d.Origin); continue; }
                if (TryPoint(s, out var p)) return new PromptPointResult(PromptStatus.OK, s, p);
                if (Keyword(options, s, out var k)) return new PromptPointResult(PromptStatus.Keyword, k, Point3d.Origin);
                if (options.AllowArbitraryInput) return new PromptPointResult(PromptStatus.Other, s, Point3d.Origin);
                Console.Write("\nInvalid point.");
            }
        }

        private IEnumerable<Entity> ModelSpace
        {
            get
            {
                var db = document.Database;
                var ms = !db.TileMode && Convert.ToInt32(Application.GetSystemVariable("CVPORT")) < 2 ? db.CurrentSpaceId : SymbolUtilityServices.GetBlockModelSpaceId(db);
                using (var tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    var list = ((BlockTableRecord)tr.GetObject(ms, OpenMode.ForRead)).Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead) as Entity).Where(e => e != null).ToList();
                    tr.Commit();
                    return list;
                }
            }
        }

        private Entity ByHandle(string hex)
        {
            if (!long.TryParse(hex, NumberStyles.HexNumber, Inv, out long h)) return null;
            return document.Database.TryGetObjectId(new Handle(h), out var id) && !id.IsErased ? ModelSpace.FirstOrDefault(e => e.ObjectId == id) : null;
        }

        /// <summary>
        /// Reads a selection: entity handles in hexadecimal (a solid's face as HANDLE:FACE), "all",
        /// "last", "previous" or "layer=NAME", separated by spaces; entities that fail the filter
        /// are left out. An empty answer with nothing chosen gives Error.
        /// </summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            options = options ?? new PromptSelectionOptions();
            PromptingForSelection?.Invoke(this, new PromptSelectionOptionsEventArgs());
            PromptSelectionResult result;
            var s = Ask(options.MessageForAdding + (options.Keywords.Count > 0 ? " " + options.Keywords.GetDisplayString(false) : ""));
            if (s == null) result = new PromptSelectionResult(PromptStatus.Cancel, null);
            else
            {
                var chosen = new List<SelectedObject>();
                var ms = ModelSpace.ToList();
                void Add(Entity e, SelectedSubObject[] subs)
                {
                    if (e == null || (filter != null && !filter.Matches(e))) return;
                    // Faces picked on a solid already chosen join its subentities, as the host gives them.
                    var i = chosen.FindIndex(c => c.ObjectId == e.ObjectId);
                    if (i >= 0 && subs != null) { chosen[i] = new SelectedObject(e.ObjectId, chosen[i].GetSubentities().Concat(subs).ToArray()); return; }
                    if (!options.AllowDuplicates && i >= 0) return;
                    chosen.Add(new SelectedObject(e.ObjectId, subs));
                }
                foreach (var tok in s.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var k = options.Keywords.Match(tok);
                    if (k != null) continue;
                    // As the host's ALL (ssget "_A"), it takes the objects on thawed layers only.
                    if (tok.Equals("all", StringComparison.OrdinalIgnoreCase)) ms.Where(e => (e.LayerId.Target as LayerTableRecord)?.IsFrozen != true).ToList().ForEach(e => Add(e, null));
                    else if (tok.Equals("last", StringComparison.OrdinalIgnoreCase)) Add(ms.LastOrDefault(), null);
                    else if (tok.Equals("previous", StringComparison.OrdinalIgnoreCase)) foreach (var id in previous) Add(ms.FirstOrDefault(e => e.ObjectId == id), null);
                    else if (tok.StartsWith("layer=", StringComparison.OrdinalIgnoreCase)) ms.Where(e => string.Equals(e.Layer, tok.Substring(6), StringComparison.OrdinalIgnoreCase)).ToList().ForEach(e => Add(e, null));
                    else
                    {
                        var parts = tok.Split(':');
                        var e = ByHandle(parts[0]);
                        if (e == null) { Console.Write("\n*Invalid selection*: " + tok); continue; }
                        SelectedSubObject[] subs = null;
                        if (parts.Length > 1 && int.TryParse(parts[1], out int face))
                            subs = new[] { new SelectedSubObject(new FullSubentityPath(new[] { e.ObjectId }, new SubentityId(SubentityType.Face, new IntPtr(face)))) };
                        Add(e, subs);
                    }
                    if (options.SingleOnly && chosen.Count > 0) break;
                }
                result = chosen.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(chosen));
                if (chosen.Count > 0) { previous = chosen.Select(c => c.ObjectId).ToArray(); Console.Write($"{chosen.Count} found"); }
            }
            PromptedForSelection?.Invoke(this, new PromptSelectionResultEventArgs());
            return result;
        }

        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);
        public PromptSelectionResult GetSelection() => GetSelection(null, null);

        private PromptSelectionResult Of(IEnumerable<Entity> entities, SelectionFilter filter)
        {
            var ids = entities.Where(e => filter == null || filter.Matches(e)).Select(e => new SelectedObject(e.ObjectId, null)).ToList();
            return ids.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        /// <summary>
        /// Takes only the entities of the one space that ModelSpace reads, where the host's
        /// SelectAll, like ssget "_X", scans the whole drawing, paper space layouts included.
        /// </summary>
        public PromptSelectionResult SelectAll() => Of(ModelSpace, null);
        public PromptSelectionResult SelectAll(SelectionFilter filter) => Of(ModelSpace, filter);
        public PromptSelectionResult SelectLast() => Of(ModelSpace.Reverse().Take(1), null);
        /// <summary>The entities picked before the command started (set by SetImpliedSelection).</summary>
        public PromptSelectionResult SelectImplied() => Of(ModelSpace.Where(e => implied.Contains(e.ObjectId)), null);


        /// <summary>Reads one entity handle (or "last"); an entity of a class the options exclude is rejected and asked again.</summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                var s = Ask(options.Text);
                if (s == null) return new PromptEntityResult(PromptStatus.Cancel, null, ObjectId.Null);
                if (s.Length == 0) { if (options.AllowNone) return new PromptEntityResult(PromptStatus.None, s, ObjectId.Null); continue; }
                if (Keyword(options, s, out var k)) return new PromptEntityResult(PromptStatus.Keyword, k, ObjectId.Null);
                var e = s.Equals("last", StringComparison.OrdinalIgnoreCase) ? ModelSpace.LastOrDefault() : ByHandle(s);
                if (e == null) { Console.Write("\n*Invalid selection*"); continue; }
                if (!options.Allows(e.GetType())) { Console.Write(options.RejectMessage); continue; }
                return new PromptEntityResult(PromptStatus.OK, s, e.ObjectId);
            }
        }

        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));

        /// <summary>Asks for the point the selection is dragged to; the callback gets that point once.</summary>
        public PromptPointResult Drag(SelectionSet selection, string message, DragCallback callback)
        {
            var r = GetPoint(message);
            // The transform the callback fills in is not used afterward.
            if (r.Status == PromptStatus.OK && callback != null) { var m = Matrix3d.Identity; callback(r.Value, ref m); }
            return r;
        }
    }
}
