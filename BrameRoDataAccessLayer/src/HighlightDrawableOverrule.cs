using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace BrameRo.DataAccessLayer
{
    /// <summary>
    /// Draws the entities handed to it in the highlight colour while it runs (Start to Stop), so
    /// the entities a command works on stand out in the drawing.
    /// </summary>
    internal class HighlightDrawableOverrule : DrawableOverrule
    {
        private readonly short colorIndex;
        private readonly int lineWeight;
        private readonly HashSet<ObjectId> entities = new HashSet<ObjectId>();
        private bool running;

        /// <summary>colorIndex is an AutoCAD colour index, lineWeight is in tenths of a millimetre (7 draws 0.70 mm).</summary>
        public HighlightDrawableOverrule(short colorIndex, int lineWeight)
        {
            this.colorIndex = colorIndex;
            this.lineWeight = lineWeight;
        }

        public void AddHightlightEntities(ObjectId[] ids)
        {
            foreach (var id in ids) entities.Add(id);
        }

        public void RemoveHighlightEntities()
        {
            entities.Clear();
        }

        public void Start(bool regen)
        {
            if (running) return;
            Overrule.AddOverrule(RXObject.GetClass(typeof(Entity)), this, true);
            Overrule.Overruling = true;
            running = true;
        }

        public void Stop(bool regen)
        {
            if (!running) return;
            Overrule.RemoveOverrule(RXObject.GetClass(typeof(Entity)), this);
            running = false;
        }

        public override bool IsApplicable(RXObject overruledSubject) =>
            overruledSubject is Entity ent && entities.Contains(ent.ObjectId);

        public override bool WorldDraw(Drawable drawable, WorldDraw wd)
        {
            wd.SubEntityTraits.Color = colorIndex;
            wd.SubEntityTraits.LineWeight = (LineWeight)(lineWeight * 10);
            return base.WorldDraw(drawable, wd);
        }
    }
}
