/*
 * Stands in for a real viewport with fixed answers, so code that asks for view information while
 * drawing gets them without a window: window id zero, a zero viewport id, no perspective, and
 * identity for every eye, model and world transform. Because all four transforms are identity, a
 * point has the same coordinates in model, world and eye space.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using System;

namespace BrameRo.DataAccessLayer.AcadOverruleDraw
{
    internal class AcadViewport : Autodesk.AutoCAD.GraphicsInterface.Viewport
    {
        public AcadViewport() : base()
        {

        }

        public override int AcadWindowId => 0;

        public override Autodesk.AutoCAD.Geometry.Point3d CameraLocation => new Autodesk.AutoCAD.Geometry.Point3d(0, 0, 0);

        public override Autodesk.AutoCAD.Geometry.Point3d CameraTarget => new Autodesk.AutoCAD.Geometry.Point3d(1, 1, 1);

        public override Autodesk.AutoCAD.Geometry.Vector3d CameraUpVector => new Autodesk.AutoCAD.Geometry.Vector3d(-1, -1, 1);

        public override Extents2d DeviceContextViewportCorners => new Extents2d(0, 0, 1, 1);

        /// <summary>
        /// Perspective is off, so both projection directions return the point unchanged; for
        /// example (2, 3, 4) comes back as (2, 3, 4).
        /// </summary>
        public override Autodesk.AutoCAD.Geometry.Point3d DoInversePerspective(Autodesk.AutoCAD.Geometry.Point3d value)
        {
            return value;
        }

        public override Autodesk.AutoCAD.Geometry.Point3d DoPerspective(Autodesk.AutoCAD.Geometry.Point3d value)
        {
            return value;
        }

        public override Autodesk.AutoCAD.Geometry.Matrix3d EyeToModelTransform => Autodesk.AutoCAD.Geometry.Matrix3d.Identity;

        public override Autodesk.AutoCAD.Geometry.Matrix3d EyeToWorldTransform => Autodesk.AutoCAD.Geometry.Matrix3d.Identity;

        /// <summary>
        /// Both the front and the back clipping flags are false, so depth clipping is switched off.
        /// </summary>
        public override FrontAndBackClipping FrontAndBackClipping => new FrontAndBackClipping(false, false, 1e10, 1e-10);

        /// <summary>
        /// Reports one pixel per unit in each direction at any world point, so detail chosen from
        /// screen size is the same everywhere.
        /// </summary>
        public override Autodesk.AutoCAD.Geometry.Point2d GetNumPixelsInUnitSquare(Autodesk.AutoCAD.Geometry.Point3d givenWorldPoint)
        {
            return new Autodesk.AutoCAD.Geometry.Point2d(1, 1);
        }

        public override bool IsPerspective => false;

        public override double LinetypeGenerationCriteria => 0;

        public override double LinetypeScaleMultiplier => 1;

        public override Autodesk.AutoCAD.Geometry.Matrix3d ModelToEyeTransform => Autodesk.AutoCAD.Geometry.Matrix3d.Identity;

        public override System.IntPtr ViewportId => System.IntPtr.Zero;

        public override Autodesk.AutoCAD.Geometry.Matrix3d WorldToEyeTransform => Autodesk.AutoCAD.Geometry.Matrix3d.Identity;

        /// <summary>
        /// Every layer counts as visible, whatever id is passed.
        /// </summary>
        public override bool LayerVisible(ObjectId idLayer)
        {
            return true;
        }
    }
}
