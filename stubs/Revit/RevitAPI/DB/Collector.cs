// Stand-in for the Revit host's FilteredElementCollector and element filters, run over the stand-in document's elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        IEnumerable<Element> query;
        readonly Document doc;
        public FilteredElementCollector(Document document)
        {
            doc = document;
            query = document.LiveElements.ToList();
        }
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            var view = document.GetElement(viewId) as View;
            // Elements seen in a view: model elements (not view specific, not types) and the view's own annotations,
            // minus hidden categories and elements; a plan shows its own level's elements.
            query = query.Where(e => !(e is ElementType) && !(e is View) && (e.OwnerViewId == ElementId.InvalidElementId || e.OwnerViewId == viewId)
                && (view == null || ((e.Category == null || !view.hiddenCategories.Contains(e.Category.Id.Value)) && !view.hiddenElements.Contains(e.Id.Value)))).ToList();
        }

        public FilteredElementCollector OfClass(Type type) { query = query.Where(e => type.IsInstanceOfType(e)).ToList(); return this; }
        public FilteredElementCollector OfCategory(BuiltInCategory category) { query = query.Where(e => e.Category?.BuiltInCategory == category).ToList(); return this; }
        public FilteredElementCollector WhereElementIsNotElementType() { query = query.Where(e => !(e is ElementType)).ToList(); return this; }
        public FilteredElementCollector WherePasses(ElementFilter filter) { query = query.Where(filter.PassesFilter).ToList(); return this; }
        public IList<Element> ToElements() => query.ToList();
        public void Dispose() { }
        public IEnumerator<Element> GetEnumerator() => query.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class ElementFilter
    {
        public bool Inverted { get; protected set; }
        internal abstract bool Test(Element e);
        public bool PassesFilter(Element e) => Test(e) != Inverted;
    }
    public class ElementClassFilter : ElementFilter
    {
        readonly Type type;
        public ElementClassFilter(Type type) { this.type = type; }
        internal override bool Test(Element e) => type.IsInstanceOfType(e);
    }
    public class ElementCategoryFilter : ElementFilter
    {
        readonly BuiltInCategory cat;
        public ElementCategoryFilter(BuiltInCategory category) { cat = category; }
        internal override bool Test(Element e) => e.Category?.BuiltInCategory == cat;
    }
    public class ElementMulticategoryFilter : ElementFilter
    {
        readonly HashSet<BuiltInCategory> cats;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) { cats = new HashSet<BuiltInCategory>(categories); }
        internal override bool Test(Element e) => e.Category != null && cats.Contains(e.Category.BuiltInCategory);
    }
    public class ElementDesignOptionFilter : ElementFilter
    {
        readonly ElementId option;
        public ElementDesignOptionFilter(ElementId designOptionId) { option = designOptionId; }
        internal override bool Test(Element e) => e.DesignOptionId == option;
    }

    public class ElementParameterFilter : ElementFilter
    {
        readonly FilterRule rule;
        public ElementParameterFilter(FilterRule rule) { this.rule = rule; }
        internal override bool Test(Element e) => rule.Passes(e);
    }

    public abstract class FilterRule { internal abstract bool Passes(Element e); }
    public class ParameterValueProvider
    {
        public ParameterValueProvider(ElementId parameterId) { Parameter = parameterId; }
        public ElementId Parameter { get; }
        internal Parameter Of(Element e) => e.get_Parameter((BuiltInParameter)Parameter.IntegerValue) ?? e.Parameters.FirstOrDefault(p => p.Id == Parameter);
    }
    public abstract class FilterStringRuleEvaluator { internal abstract bool Eval(string value, string rule, bool caseSensitive); }
    public class FilterStringEquals : FilterStringRuleEvaluator
    {
        internal override bool Eval(string v, string r, bool cs) => string.Equals(v, r, cs ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
    }
    public class FilterStringRule : FilterRule
    {
        readonly ParameterValueProvider provider; readonly FilterStringRuleEvaluator eval; readonly string value; readonly bool caseSensitive;
        public FilterStringRule(ParameterValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString) : this(valueProvider, evaluator, ruleString, true) { }
        public FilterStringRule(ParameterValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString, bool caseSensitive)
        { provider = valueProvider; eval = evaluator; value = ruleString; this.caseSensitive = caseSensitive; }
        internal override bool Passes(Element e) { var p = provider.Of(e); return p != null && eval.Eval(p.AsString() ?? p.AsValueString(), value, caseSensitive); }
    }
}
