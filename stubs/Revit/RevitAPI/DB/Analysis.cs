// Stand-in for the Revit host's Autodesk.Revit.DB.Analysis (analysis results on faces): the spatial field manager keeps every value written.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Analysis
{
    /// <summary>
    /// Stores analysis display styles, result schemas and written results so a run can be read
    /// back. Each view holds at most one spatial field manager, looked up through a static table.
    /// Result schemas are numbered in the order they are registered. Each added primitive gets the
    /// next index and keeps the points, placed by its face and transform, and the values last
    /// written to it.
    /// </summary>
    public enum AnalysisDisplayStyleColorSettingsType { GradientColor, SolidColorRanges }
    public class AnalysisDisplayColorEntry
    {
        public AnalysisDisplayColorEntry(Color color, double value) { Color = color; Value = value; }
        public Color Color { get; set; }
        public double Value { get; set; }
    }
    public class AnalysisDisplayColorSettings
    {
        public AnalysisDisplayStyleColorSettingsType ColorSettingsType { get; set; }
        public Color MinColor { get; set; } = new Color(0, 0, 0);
        public Color MaxColor { get; set; } = new Color(255, 255, 255);
        /// <summary>
        /// This stub ignores the map and keeps no intermediate colors, whereas Revit stores these
        /// entries as the color stops between the minimum and maximum colors.
        /// </summary>
        public void SetIntermediateColors(IList<AnalysisDisplayColorEntry> map) { }
    }
    public class AnalysisDisplayColoredSurfaceSettings
    {
        public bool ShowGridLines { get; set; }
        public bool ShowContourLines { get; set; }
        public int Transparency { get; set; }
    }
    public class AnalysisDisplayLegendSettings
    {
        public bool ShowLegend { get; set; } = true;
        public bool ShowDataDescription { get; set; } = true;
        public int NumberOfSteps { get; set; } = 10;
        public ElementId TextTypeId { get; set; } = ElementId.InvalidElementId;
        public ElementId HeadingTextTypeId { get; set; } = ElementId.InvalidElementId;
        public double Rounding { get; set; }
    }
    public class AnalysisDisplayStyle : Element
    {
        public AnalysisDisplayColoredSurfaceSettings ColoredSurfaceSettings { get; internal set; }
        public AnalysisDisplayColorSettings ColorSettings { get; internal set; }
        public AnalysisDisplayLegendSettings LegendSettings { get; internal set; }
        public void SetColoredSurfaceSettings(AnalysisDisplayColoredSurfaceSettings s) { ColoredSurfaceSettings = s; }
        public void SetColorSettings(AnalysisDisplayColorSettings s) { ColorSettings = s; }
        public void SetLegendSettings(AnalysisDisplayLegendSettings s) { LegendSettings = s; }
        public static ElementId FindByName(Document document, string name) =>
            document.LiveElements.OfType<AnalysisDisplayStyle>().FirstOrDefault(s => s.Name == name)?.Id ?? ElementId.InvalidElementId;
        public static AnalysisDisplayStyle CreateAnalysisDisplayStyle(Document document, string name, AnalysisDisplayColoredSurfaceSettings surface, AnalysisDisplayColorSettings color, AnalysisDisplayLegendSettings legend)
        {
            if (FindByName(document, name) != ElementId.InvalidElementId) throw new Exceptions.ArgumentException("The name is already in use.");
            return document.AddNew(new AnalysisDisplayStyle { name = name, ColoredSurfaceSettings = surface, ColorSettings = color, LegendSettings = legend });
        }
    }

    public class AnalysisResultSchema
    {
        public AnalysisResultSchema(string name, string description) { Name = name; Description = description; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ElementId AnalysisDisplayStyleId { get; set; } = ElementId.InvalidElementId;
        public bool IsVisible { get; set; } = true;
        /// <summary>
        /// This stub ignores the unit names and multipliers, which Revit records as the units the
        /// schema's values can be displayed in.
        /// </summary>
        public void SetUnits(IList<string> names, IList<double> multipliers) { }
    }

    public abstract class FieldDomainPoints { internal abstract IList<XYZ> At(Face face); }
    public class FieldDomainPointsByUV : FieldDomainPoints
    {
        internal readonly IList<UV> points;
        public FieldDomainPointsByUV(IList<UV> points) { this.points = points.ToList(); }
        internal override IList<XYZ> At(Face face) => points.Select(p => face?.Evaluate(p) ?? new XYZ(p.U, p.V, 0)).ToList();
    }
    public class ValueAtPoint
    {
        public ValueAtPoint(IList<double> values) { Values = values.ToList(); }
        public IList<double> Values { get; }
    }
    public class FieldValues
    {
        public FieldValues(IList<ValueAtPoint> values) { Values = values.ToList(); }
        public IList<ValueAtPoint> Values { get; }
    }

    /// <summary>Results written on a primitive: the points and the values at them for one result schema.</summary>
    public class SpatialFieldPrimitiveData
    {
        public Reference Reference { get; internal set; }
        public int ResultIndex { get; internal set; }
        public IList<XYZ> Points { get; internal set; } = new List<XYZ>();
        public IList<ValueAtPoint> Values { get; internal set; } = new List<ValueAtPoint>();
    }

    public class SpatialFieldManager : Element
    {
        internal static readonly Dictionary<View, SpatialFieldManager> byView = new Dictionary<View, SpatialFieldManager>();
        readonly List<AnalysisResultSchema> results = new List<AnalysisResultSchema>();
        readonly Dictionary<int, SpatialFieldPrimitiveData> primitives = new Dictionary<int, SpatialFieldPrimitiveData>();
        int nextPrimitive;
        public bool LegendShowConfigurationName { get; set; } = true;
        public View View { get; private set; }

        public static SpatialFieldManager GetSpatialFieldManager(View view) => view != null && byView.TryGetValue(view, out var m) && !m.deleted ? m : null;
        /// <summary>
        /// This stub ignores numberOfMeasurements, so the number of values at each point is never
        /// checked. In Revit, this argument fixes how many values every point must carry.
        /// </summary>
        public static SpatialFieldManager CreateSpatialFieldManager(View view, int numberOfMeasurements)
        {
            if (GetSpatialFieldManager(view) != null) throw new Exceptions.InvalidOperationException("The view already has a spatial field manager.");
            var m = view.Document.Add(new SpatialFieldManager { View = view });
            byView[view] = m;
            return m;
        }

        public int RegisterResult(AnalysisResultSchema schema)
        {
            if (!IsResultSchemaNameUnique(schema.Name, -1)) throw new Exceptions.ArgumentException("The result schema name is already in use.");
            results.Add(schema);
            return results.Count - 1;
        }
        public IList<int> GetRegisteredResults() => Enumerable.Range(0, results.Count).ToList();
        public AnalysisResultSchema GetResultSchema(int index) => results[index];
        public void SetResultSchema(int index, AnalysisResultSchema schema) { results[index] = schema; }
        public bool IsResultSchemaNameUnique(string name, int resultIndexToSkip) => !results.Where((r, i) => i != resultIndexToSkip).Any(r => r.Name == name);

        public int AddSpatialFieldPrimitive(Reference reference) { primitives[nextPrimitive] = new SpatialFieldPrimitiveData { Reference = reference }; return nextPrimitive++; }
        /// <summary>A face with the transform that places it (a linked model's face where its link puts it), as in the host.</summary>
        public int AddSpatialFieldPrimitive(Face face, Transform transform) { primitives[nextPrimitive] = new SpatialFieldPrimitiveData { Reference = face.Reference }; faces[nextPrimitive] = face; transforms[nextPrimitive] = transform; return nextPrimitive++; }
        readonly Dictionary<int, Face> faces = new Dictionary<int, Face>();
        readonly Dictionary<int, Transform> transforms = new Dictionary<int, Transform>();
        public void UpdateSpatialFieldPrimitive(int index, FieldDomainPoints points, FieldValues values, int resultIndex)
        {
            if (!primitives.TryGetValue(index, out var p)) throw new Exceptions.ArgumentException("No primitive with this index.");
            if (resultIndex < 0 || resultIndex >= results.Count) throw new Exceptions.ArgumentException("The result index is not registered.");
            faces.TryGetValue(index, out var face);
            var pts = points.At(face ?? (p.Reference?.geometry as Face));
            if (transforms.TryGetValue(index, out var t) && t != null) pts = pts.Select(t.OfPoint).ToList();
            if (pts.Count != values.Values.Count) throw new Exceptions.ArgumentException("The number of points and values differ.");
            p.Points = pts; p.Values = values.Values; p.ResultIndex = resultIndex;
        }
        public void RemoveSpatialFieldPrimitive(int index) { primitives.Remove(index); faces.Remove(index); transforms.Remove(index); }
        public IList<int> GetSpatialFieldPrimitives() => primitives.Keys.ToList();
        /// <summary>Stand-in only: what was written on a primitive, so a run can be checked.</summary>
        public SpatialFieldPrimitiveData GetPrimitiveData(int index) => primitives.TryGetValue(index, out var p) ? p : null;
    }
}
