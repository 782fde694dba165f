/*
 * Supplies a drawing context that reports the current working database and says the draw is
 * neither boundary clipping, plot generation nor PostScript output.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;

namespace BrameRo.DataAccessLayer.AcadOverruleDraw
{
    public class AcadContext : Context
    {
        public override Database Database => HostApplicationServices.WorkingDatabase;

        public override bool IsBoundaryClipping => false;

        public override bool IsPlotGeneration => false;

        public override bool IsPostScriptOut => false;
    }
}
