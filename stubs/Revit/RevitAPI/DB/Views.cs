// Stand-in for the Revit host's views (View, View3D, ViewPlan, ViewFamilyType) and graphic overrides.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewType { Undefined, FloorPlan, CeilingPlan, Elevation, ThreeD, Schedule, DrawingSheet, ProjectBrowser, Report, DraftingView, Legend, EngineeringPlan, AreaPlan, Section, Detail, CostReport, LoadsReport, PresureLossReport, ColumnSchedule, PanelSchedule, Walkthrough, Rendering, SystemBrowser, Internal }
    public enum ViewFamily { Invalid, ThreeDimensional, Walkthrough, ImageView, Schedule, CostReport, LoadsReport, PressureLossReport, Legend, PanelSchedule, GraphicalColumnSchedule, StructuralPlan, Elevation, Section, Detail, FloorPlan, CeilingPlan, AreaPlan, Drafting, Sheet, SystemsAnalysisReport }
    public enum DisplayStyle { Undefined = 0, Wireframe = 1, HLR = 2, Shading = 3, ShadingWithEdges = 4, Rendering = 6, Realistic = 7, RealisticWithEdges = 8, Textures = 9, FlatColors = 10 }

    public class View : Element
    {
        internal readonly HashSet<long> hiddenCategories = new HashSet<long>();
        internal readonly HashSet<long> hiddenElements = new HashSet<long>();
        internal ElementId genLevelId = ElementId.InvalidElementId;

        public ViewType ViewType { get; internal set; } = ViewType.ThreeD;
        public bool IsTemplate { get; internal set; }
        public int Scale { get; set; } = 100;
        public Level GenLevel => Document.GetElement(genLevelId) as Level;
        public XYZ ViewDirection { get; internal set; } = new XYZ(0, 0, 1);
        public XYZ Origin { get; internal set; } = XYZ.Zero;
        public DisplayStyle DisplayStyle
        {
            get => (DisplayStyle)(get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE)?.AsInteger() ?? 0);
            set => get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE).Set((int)value);
        }
        public bool CropBoxActive { get; set; }
        public bool CropBoxVisible { get; set; }
        public BoundingBoxXYZ CropBox { get; set; }
        public ElementId AnalysisDisplayStyleId { get; set; } = ElementId.InvalidElementId;
        public bool GetCategoryHidden(ElementId categoryId) => hiddenCategories.Contains(categoryId.Value);
        public void SetCategoryHidden(ElementId categoryId, bool hide) { Document.CheckModifiable(); if (hide) hiddenCategories.Add(categoryId.Value); else hiddenCategories.Remove(categoryId.Value); }
        public void HideElements(ICollection<ElementId> ids) { Document.CheckModifiable(); foreach (var i in ids) hiddenElements.Add(i.Value); }
        public void UnhideElements(ICollection<ElementId> ids) { Document.CheckModifiable(); foreach (var i in ids) hiddenElements.Remove(i.Value); }
        /// <summary>
        /// The settings are dropped and only the modifiability check runs, whereas Revit applies
        /// the overrides to the element in this view.
        /// </summary>
        public void SetElementOverrides(ElementId id, OverrideGraphicSettings settings) { Document.CheckModifiable(); }
    }

    public class View3D : View
    {
        /// <summary>
        /// Always false in this stub; Revit reports whether the 3D view is actually locked.
        /// </summary>
        public bool HasBeenLocked() => false;
    }

    public class ViewPlan : View
    {
        readonly PlanViewRange viewRange = new PlanViewRange();
        public PlanViewRange GetViewRange() => viewRange;
        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            var level = document.GetElement(levelId) as Level;
            var vft = document.GetElement(viewFamilyTypeId) as ViewFamilyType;
            if (level == null || vft == null) throw new Exceptions.ArgumentException("The level or view family type is not valid.");
            var v = document.AddNew(new ViewPlan { ViewType = vft.ViewFamily == ViewFamily.CeilingPlan ? ViewType.CeilingPlan : ViewType.FloorPlan, typeId = viewFamilyTypeId, genLevelId = levelId, ViewDirection = XYZ.BasisZ });
            var name = level.Name;
            for (int i = 1; document.LiveElements.OfType<ViewPlan>().Any(x => x != v && x.Name == name); i++) name = level.Name + " (" + i + ")";
            v.name = name;
            return v;
        }
    }

    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; internal set; }
    }

    public class OverrideGraphicSettings
    {
        /// <summary>
        /// Both setters return this without storing anything, unlike Revit, where the line weight
        /// and colour are kept in the settings.
        /// </summary>
        public OverrideGraphicSettings SetProjectionLineWeight(int w) { return this; }
        public OverrideGraphicSettings SetProjectionLineColor(Color c) { return this; }
    }
}
