// Stand-in for the AutoCAD host's layouts and viewports (Autodesk.AutoCAD.DatabaseServices in acdbmgd):
// the layout manager switching between Model and the one layout, and viewport entities with the view
// they show and the layers frozen in them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class LayoutEventArgs : EventArgs
    {
    }

    public delegate void LayoutEventHandler(object sender, LayoutEventArgs e);

    /// <summary>Switches the working drawing between "Model" and its layout ("Layout1"), that is, its TileMode.</summary>
    public class LayoutManager
    {
        public const string ModelName = "Model";
        public const string LayoutName = "Layout1";
        public static LayoutManager Current { get; } = new LayoutManager();
        public event LayoutEventHandler LayoutSwitched;

        public string CurrentLayout
        {
            get => HostApplicationServices.WorkingDatabase?.TileMode == false ? LayoutName : ModelName;
            set
            {
                var db = HostApplicationServices.WorkingDatabase;
                if (db == null) return;
                bool tile = string.Equals(value, ModelName, StringComparison.OrdinalIgnoreCase);
                if (!tile && !string.Equals(value, LayoutName, StringComparison.OrdinalIgnoreCase)) throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound, "No layout " + value);
                if (db.TileMode == tile) return;
                db.TileMode = tile;
                LayoutSwitched?.Invoke(this, new LayoutEventArgs());
            }
        }
    }

    /// <summary>A viewport on a layout: the paper area it covers and the model view it shows.</summary>
    public class Viewport : Entity
    {
        private List<ObjectId> frozen = new List<ObjectId>();
        public Point3d CenterPoint { get; set; }
        public double Width { get; set; } = 297;
        public double Height { get; set; } = 210;
        public int Number { get; internal set; }
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public Point3d ViewTarget { get; set; }
        public Point2d ViewCenter { get; set; }
        public double ViewHeight { get; set; } = 210;
        public double TwistAngle { get; set; }

        public bool IsLayerFrozenInViewport(ObjectId layerId) => frozen.Contains(layerId);
        public void FreezeLayersInViewport(IEnumerator layerIds) { TrackChange(); while (layerIds.MoveNext()) { var id = (ObjectId)layerIds.Current; if (!frozen.Contains(id)) frozen.Add(id); } }
        public void ThawLayersInViewport(IEnumerator layerIds) { TrackChange(); while (layerIds.MoveNext()) frozen.Remove((ObjectId)layerIds.Current); }
        public void ThawAllLayersInViewport() { TrackChange(); frozen.Clear(); }

        internal override IEnumerable<Point3d> ExtentPoints() => new[] { CenterPoint - new Vector3d(Width / 2, Height / 2, 0), CenterPoint + new Vector3d(Width / 2, Height / 2, 0) };
        internal override void Transform(Matrix3d m) { CenterPoint = CenterPoint.TransformBy(m); }
    }
}
