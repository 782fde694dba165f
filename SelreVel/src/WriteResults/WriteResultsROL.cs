using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace SelreVel.WriteResults
{
    /// <summary>
    /// Revit writer of results compared with one pass factor (the base of WriteResultsAMENITY): the pass,
    /// fail, loss and gain colours of the legend, the loss image between the two groups and the grid point
    /// texts. The analysis legend comes from WriteResultsClimate.
    /// </summary>
    class WriteResultsROL : WriteResultsClimate
    {
        protected int lossColor, gainColor, passFactorColor, failFactorColor;
        protected double passFactor;
        /// <summary>
        /// Legend ARGB colour to the factor value it stands for, so image pixels can be read back as values.
        /// </summary>
        private Dictionary<int, double> color_factorMap = new Dictionary<int, double>();

        /// <summary>
        /// Pass/fail legend mode is drawn in the band colours, as the AutoCAD ROL writer draws it. Takes the
        /// pass colour from the legend entry equal to passFactor (set before this runs) and the fail colour
        /// from the entry at zero; loss and gain from the calculation type's legend when it has them.
        /// </summary>
        protected override void SetupLegend(ServiceDetails serviceDetails)
        {
            if (legendMode == Helper.LegendMode.PassFail)
                legendMode = Helper.LegendMode.Band;
            base.SetupLegend(serviceDetails);
            color_factorMap.Clear();
            lossColor = Color.Red.ToArgb();
            gainColor = Color.Green.ToArgb();
            passFactorColor = Color.Yellow.ToArgb();
            failFactorColor = Color.Blue.ToArgb();
            foreach (var colorInfo in calcTypeLegendInfo.Values)
            {
                if (Entity.IsEqual(colorInfo.ExPrValue, passFactor))
                    passFactorColor = colorInfo.ExPrColor;
                else if (Entity.IsEqual(colorInfo.ExPrValue, 0))
                    failFactorColor = colorInfo.ExPrColor;
                color_factorMap[colorInfo.ExPrColor] = colorInfo.ExPrValue;
            }
            var lossGain = LegendSettings.Instance.GetCalcTypeLegend(calculationType).LegendValues.LossGainColors;
            if (lossGain != null)
            {
                lossColor = lossGain.LossColor.ArgbColor;
                gainColor = lossGain.GainColor.ArgbColor;
            }
        }

        protected Text CreateGridPointResultsText(GridPoint gridPoint, string textLayerName)
        {
            var text = ResultsState.ResultToText(gridPoint.Results, ResultsState.State.ResultIndex);
            return CreateText(text, new Point3D(gridPoint.Point.X, gridPoint.Point.Y, gridPoint.Point.Z), up, gridPoint.Point.Z, textLayerName, ResultsState.State.FontSize, Color.White);
        }

        /// <summary>
        /// Compares the group 1 and group 2 result images pixel by pixel against passFactor and writes the
        /// pass/fail/loss/gain image; empty when either image is missing.
        /// </summary>
        protected string CreateLossImage(string entityId, Helper.CalculationType calcType)
        {
            string group1File = roomBll.GetResultTextureImageFilename(entityId, calcType, Helper.GROUPS.EXISTING, false, ResultsState.State.LayerNameSuffix);
            string group2File = roomBll.GetResultTextureImageFilename(entityId, calcType, Helper.GROUPS.PROPOSED, false, ResultsState.State.LayerNameSuffix);
            if (!File.Exists(group1File) || !File.Exists(group2File))
                return string.Empty;

            using (var g1Bmp = (Bitmap)Image.FromFile(group1File))
            using (var g2Bmp = (Bitmap)Image.FromFile(group2File))
            {
                int[] g1Color = Helper.BmpToInt(g1Bmp, PixelFormat.Format32bppRgb);
                int[] g2Color = Helper.BmpToInt(g2Bmp, PixelFormat.Format32bppRgb);
                int[] colorResult = new int[g1Color.Length];
                for (int i = 0; i < g1Color.Length; i++)
                {
                    bool pass1 = color_factorMap.TryGetValue(g1Color[i], out var p) && p >= passFactor;
                    bool pass2 = color_factorMap.TryGetValue(g2Color[i], out var q) && q >= passFactor;
                    colorResult[i] = pass1 ? (pass2 ? passFactorColor : lossColor) : (pass2 ? gainColor : failFactorColor);
                }
                string diffFile = roomBll.GetResultTextureImageFilename(entityId, calcType, Helper.GROUPS.EXISTING, true, ResultsState.State.LayerNameSuffix);
                using (var newbm = new ImageHelper(g1Bmp.Width, g1Bmp.Height).CreateImage(colorResult, false, PixelFormat.Undefined))
                    newbm.Save(diffFile);
                return diffFile;
            }
        }
    }
}
