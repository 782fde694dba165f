using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BridaNex;
using ZENVELOR.UIBase;
using DrasaVan.DataAccessLayer.Framework;

namespace ZENVELOR.CommonForms
{
    /// <summary>
    /// The view test dialog (SELLARIOViewTest): shows the model's translation point for large
    /// coordinates, and draws the horizontal sight angles of a view from a picked point as lines
    /// (kept in the group "viewHrSightAng", replaced on each draw). The host plug-ins override the
    /// two steps to run them in their own API context.
    /// </summary>
    public class ViewFrm : Form
    {
        private const string SightAngleGroup = "viewHrSightAng";
        protected ZENVELORBase uiBase;
        private readonly Label label_TranslationPoint = new Label { AutoSize = true };
        private readonly NumericUpDown num_FieldOfView = new NumericUpDown { Minimum = 1, Maximum = 360, Value = 60 };
        private readonly NumericUpDown num_AngleStep = new NumericUpDown { Minimum = 1, Maximum = 90, Value = 10 };
        private readonly NumericUpDown num_RayLength = new NumericUpDown { Minimum = 1, Maximum = 10000, Value = 20 };

        public ViewFrm(ZENVELORBase _uiBase)
        {
            uiBase = _uiBase;
            Name = nameof(ViewFrm);
            Text = "View Test";
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
            var button_Translation = new Button { Text = "Get Translation Point", AutoSize = true };
            button_Translation.Click += (s, e) => GetSetTranslationPoint();
            var button_SightAngles = new Button { Text = "Draw Sight Angles", AutoSize = true };
            button_SightAngles.Click += (s, e) => DrawSightAngles();
            table.Controls.AddRange(new Control[]
            {
                button_Translation, label_TranslationPoint,
                new Label { Text = "Field of view (deg):", AutoSize = true }, num_FieldOfView,
                new Label { Text = "Angle step (deg):", AutoSize = true }, num_AngleStep,
                new Label { Text = "Ray length:", AutoSize = true }, num_RayLength,
                button_SightAngles,
            });
            Controls.Add(table);
        }

        /// <summary>
        /// Works out the model's translation point (zero when the model needs no shift) and shows it.
        /// </summary>
        protected virtual void GetSetTranslationPoint()
        {
            try
            {
                var point = uiBase.GetTranslationPoint();
                label_TranslationPoint.Text = point.ToString();
            }
            catch (Exception ex)
            {
                label_TranslationPoint.Text = ex.Message;
            }
        }

        /// <summary>
        /// Asks for the viewpoint and a point in the view direction, then draws one ray per angle
        /// step across the field of view, in plan.
        /// </summary>
        private void DrawSightAngles()
        {
            var viewpoint = uiBase.EntityBll.GetPointFromCommand("Pick the view point.");
            var target = viewpoint == null ? null : uiBase.EntityBll.GetPointFromCommand("Pick a point in the view direction.");
            if (viewpoint == null || target == null)
                return;
            var lv = viewpoint.ToLightVector();
            var direction = target.ToLightVector() - lv;
            double heading = Math.Atan2(direction.Y, direction.X);
            double half = (double)num_FieldOfView.Value / 2, step = (double)num_AngleStep.Value, length = (double)num_RayLength.Value;
            var frameRays = new List<LightVector[]>();
            for (double a = -half; a <= half + 1e-9; a += step)
            {
                double angle = heading + a * Math.PI / 180;
                frameRays.Add(new[] { lv, lv + new LightVector(Math.Cos(angle), Math.Sin(angle), 0) * length });
            }
            VisualizeHrAngles(new object[] { lv, frameRays });
        }

        /// <summary>
        /// args: the viewpoint (LightVector) and the rays (List of LightVector[2]); replaces the
        /// previous drawing.
        /// </summary>
        protected virtual void VisualizeHrAngles(object args)
        {
            var lv = (LightVector)((object[])args)[0];
            var frameRays = (List<LightVector[]>)((object[])args)[1];
            uiBase.EntityBll.DeleteEntity(uiBase.GroupBll.GetEntities(SightAngleGroup), null);
            uiBase.GroupBll.Update(SightAngleGroup, VisualizeHrAngles(lv, frameRays), true);
        }

        /// <summary>
        /// Draws the rays as lines and returns their ids.
        /// </summary>
        protected List<ID> VisualizeHrAngles(LightVector viewpoint, List<LightVector[]> frameRays)
        {
            var lines = frameRays.Select(r => new Line(new Point3D(r[0].X, r[0].Y, r[0].Z), new Point3D(r[1].X, r[1].Y, r[1].Z))).ToList();
            return uiBase.EntityBll.InsertLines(lines);
        }
    }
}
