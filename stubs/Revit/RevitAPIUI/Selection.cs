// Stand-in for the Revit host's Autodesk.Revit.UI.Selection: picks are answered on standard input (ids), prompts go to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element, PointOnElement, Edge, Face, LinkedElement, Subelement }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    /// <summary>
    /// One answer line per pick: element ids separated by spaces or commas; "linkId:elementId" for an element
    /// in a link; "elementId/faceIndex" for a face; "x,y,z" for a point. An empty line picks nothing;
    /// "esc" or the end of input cancels, as the Escape key does.
    /// </summary>
    public class Selection
    {
        readonly UIDocument uidoc;
        List<ElementId> selected = new List<ElementId>();
        internal Selection(UIDocument d) { uidoc = d; }

        public ICollection<ElementId> GetElementIds() => selected.ToList();
        public void SetElementIds(ICollection<ElementId> ids) { selected = ids.ToList(); }

        public Reference PickObject(ObjectType type, string prompt) => PickObject(type, null, prompt);
        public Reference PickObject(ObjectType type, ISelectionFilter filter, string prompt)
        {
            while (true)
            {
                var refs = Pick(type, filter, prompt);
                if (refs.Count > 0) return refs[0];
                Console.WriteLine("Nothing picked.");
            }
        }
        public IList<Reference> PickObjects(ObjectType type, string prompt) => PickObjects(type, null, prompt);
        public IList<Reference> PickObjects(ObjectType type, ISelectionFilter filter, string prompt) => Pick(type, filter, prompt);
        public XYZ PickPoint(string prompt)
        {
            var line = Ask(prompt + " (x,y,z)");
            var n = line.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new XYZ(n[0], n[1], n[2]);
        }

        static string Ask(string prompt)
        {
            Console.WriteLine(prompt);
            var line = Console.ReadLine();
            if (line == null || line.Trim().Equals("esc", StringComparison.OrdinalIgnoreCase))
                throw new Exceptions.OperationCanceledException("The user aborted the pick operation.");
            return line.Trim();
        }

        IList<Reference> Pick(ObjectType type, ISelectionFilter filter, string prompt)
        {
            var doc = uidoc.Document;
            var result = new List<Reference>();
            foreach (var token in Ask(prompt).Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Reference r;
                if (type == ObjectType.LinkedElement)
                {
                    var parts = token.Split(':');
                    var link = doc.GetElement(new ElementId(long.Parse(parts[0], CultureInfo.InvariantCulture))) as RevitLinkInstance;
                    if (link == null || parts.Length < 2) { Console.WriteLine(token + ": not an element in a link."); continue; }
                    var linked = link.GetLinkDocument()?.GetElement(new ElementId(long.Parse(parts[1], CultureInfo.InvariantCulture)));
                    if (linked == null) { Console.WriteLine(token + ": no such element in the link."); continue; }
                    if (filter != null && !filter.AllowElement(link)) { Console.WriteLine(token + ": not allowed."); continue; }
                    r = new Reference(linked).CreateLinkReference(link);
                }
                else
                {
                    var parts = token.Split('/');
                    var e = doc.GetElement(new ElementId(long.Parse(parts[0], CultureInfo.InvariantCulture)));
                    if (e == null) { Console.WriteLine(token + ": no such element."); continue; }
                    // Revit applies the filter while the cursor passes over elements; here it runs
                    // once per typed id, after the id has been resolved.
                    if (filter != null && !filter.AllowElement(e)) { Console.WriteLine(token + ": not allowed."); continue; }
                    if (type == ObjectType.Face)
                    {
                        var faces = e.get_Geometry(new Options()).AllObjects().OfType<Solid>().SelectMany(s => s.Faces.Cast<Face>()).ToList();
                        int i = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0;
                        if (i >= faces.Count) { Console.WriteLine(token + ": no such face."); continue; }
                        r = faces[i].Reference ?? new Reference(e);
                    }
                    else r = new Reference(e);
                }
                if (filter != null && !filter.AllowReference(r, r.GlobalPoint)) { Console.WriteLine(token + ": not allowed."); continue; }
                result.Add(r);
            }
            return result;
        }
    }
}
