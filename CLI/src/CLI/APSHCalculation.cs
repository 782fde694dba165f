/*
 * Reads the sunlight diagrams that the native VSC application renders into a temp folder with one
 * subfolder per group, scores each window's pixels against sun dots through APSHCalcHelper, and
 * passes merged images and scores back to that helper. Init must run before any other path,
 * because each one reads apshHelper; CalcWindows runs it on first use and CalcFacade runs it on
 * every call. PostProcessImages scores windows one by one or room by room, then deletes the temp
 * folder. Roof lights are scored twice, once for each face direction, and the two results are
 * merged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrasaVan.DataAccessLayer.Framework;

using BridaNex;

using System.Runtime;

using System.IO;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.Settings;
using System.Drawing;
using DrasaVan.BusinessLayer.DiagramType;
using static BridaNex.Helper;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace CLI
{
    internal class APSHCalculation : CalculationBase
    {
        private bool calcRoom = false;
        /// <summary>
        /// 270 degrees in radians, about 4.712.
        /// </summary>
        private float rad270 = (float) (270.0 * Math.PI / 180.0);
        /// <summary>
        /// Rooms walked by PostProcessImages when calcRoom is set, so that a room's windows are
        /// scored against the same room sun dots.
        /// </summary>
        private List<Room> temp_rooms = null;
        /// <summary>
        /// APSHCalcHelper view of calcHelper, set by Init. CalcWindows treats null as the sign that
        /// Init has not run yet.
        /// </summary>
        private APSHCalcHelper apshHelper = null;


        /// <summary>
        /// Scores one window and stores the result through SetWindowResults. The sky illuminance is
        /// looked up by calc type, sky distribution and the window's own normal, before any
        /// roof-light change to that normal.
        /// </summary>
        private void CalcAPSH(Window w)
        {
            string[] imageNames = w.GetBriroliaImageNames(CalcType);
            SkyIlluminance skyIllum = this.apshHelper.skyIllums[SkyIlluminanceFactory.GetByCalcType(CalcType, SkyDistribution, w.Face.Normal)];

            double[] result;
            // A roof light has two diagrams, imageNames[0] and [1]. GetAPSHResultFromImage reads
            // the normal's 2D angle, so the normal points up for the first diagram and down for
            // the second, then is put back.
            if (w.IsRoofLight)
            {
                var origin = w.Face.Normal;
                w.Face.Normal = new Vector(0, 1, 0);
                var resultEx = this.GetAPSHResultFromImage(w, skyIllum, imageNames[0]);
                w.Face.Normal = new Vector(0, -1, 0);
                var resultPr = this.GetAPSHResultFromImage(w, skyIllum, imageNames[1]);

                // Merges slot by slot: a -1 on one side takes the other side's value, otherwise
                // the two add. Example: existing {5, -1, 3, -1} and proposed {2, -1, -1, -1} give
                // {7, -1, 3, -1}.
                result = new double[] { -1, -1, -1, -1 };
                for (var i = 0; i < result.Length; ++i)
                    result[i] = resultPr[i] == -1 ? resultEx[i] : resultEx[i] == -1 ? resultPr[i] : resultPr[i] + resultEx[i];

                w.Face.Normal = origin;
            }
            else
                result = this.GetAPSHResultFromImage(w, skyIllum, imageNames[0]);
            this.apshHelper.SetWindowResults(w, result);
        }
        /// <summary>
        /// Reads the existing and proposed diagrams named diagramName, scores each against its sun
        /// dots, and passes the images, pixel copies and scores to MergeAndSaveImage. Returns
        /// {existing0, existing1, proposed0, proposed1}; a group that is not requested or has no
        /// file on disk keeps -1, -1.
        /// </summary>
        private double[] GetAPSHResultFromImage(Window w, SkyIlluminance skyIllum, string diagramName)
        {
            var helper = this.apshHelper;
            // -1 marks a missing result and passes unchanged into the returned array. diffEx and
            // diffPr likewise stay -1 unless room mode measures them.
            double[] existingPixels = { -1, -1 }, proposedPixels = { -1, -1 };
            double weightEx = 0, diffEx = -1;
            int[] nativeEx = null, nativePr = null;
            Bitmap imageEx = null;
            if (helper.hasEx)
            {
                // The path is the temp folder, the group name, then the name plus the image
                // format, e.g. W1 with png gives temp folder\EXISTING\W1.png.
                var existingDiagram = Path.Combine(this.m_BriroliaTempFolder, GROUPS.EXISTING.ToString(), diagramName + "." + helper.imgFormat);
                if (File.Exists(existingDiagram))
                {
                    // Image.FromFile keeps the file locked until the image is disposed. The bitmap
                    // is therefore disposed as soon as its pixels are copied, which lets the
                    // folder be deleted later in PostProcessImages.
                    var source = System.Drawing.Image.FromFile(existingDiagram);
                    var pixels = BridaNex.Helper.BmpToInt((Bitmap)source, PixelFormat.Format32bppArgb);
                    source.Dispose();

                    weightEx = 0;
                    // Window mode scores against the copy of the sun-location dots made in
                    // CalcWindows. Room mode uses the room's own dots and first sums their
                    // weights.
                    var sunDots = helper.roomSunlocationsEx;
                    if (this.calcRoom)
                    {
                        sunDots = w.Room.ExistingSunDots;
                        foreach (var dot in sunDots)
                            weightEx += dot.weightSummer + dot.weightWinter;
                    }

                    existingPixels = helper.GetSunlightResultWithBrirolia(sunDots, w.Face.Normal.Angle2D, skyIllum, pixels, this.Backcolor);

                    // Copy of the scored pixels, taken before the array goes to CreateImage, so
                    // MergeAndSaveImage gets these values whatever CreateImage does with its
                    // input.
                    nativeEx = (int[])pixels.Clone();
                    imageEx = helper.imageHelper.CreateImage(pixels, this.BackgroundData, this.Backcolor, false, PixelFormat.Format32bppArgb, helper.hasEx && helper.hasPr, true);

                    // Room mode measures how far scoring changed the dots' total weight: a sum of
                    // 12 before and 20 after gives diffEx 8. PostProcessImages zeroes the dots for
                    // each room, so a room's first window starts from 0.
                    if (this.calcRoom)
                    {
                        double weightAfter = 0;
                        foreach (var dot in sunDots)
                            weightAfter += dot.weightSummer + dot.weightWinter;
                        diffEx = weightAfter - weightEx;
                    }
                }
            }

            Bitmap imagePr = null;
            var preDiagram = Path.Combine(this.m_BriroliaTempFolder, GROUPS.PROPOSED.ToString(), diagramName + "." + helper.imgFormat);
            double weightPr = 0, diffPr = -1;
            // The proposed side mirrors the existing one, with hasPr checked together with the
            // file's presence.
            if (helper.hasPr && File.Exists(preDiagram))
            {
                var source = System.Drawing.Image.FromFile(preDiagram);
                var pixels = BridaNex.Helper.BmpToInt((Bitmap)source, PixelFormat.Format32bppArgb);
                source.Dispose();

                weightPr = 0;
                var sunDots = helper.roomSunlocationsPr;
                if (this.calcRoom)
                {
                    sunDots = w.Room.ProposedSunDots;
                    foreach (var dot in sunDots)
                        weightPr += dot.weightSummer + dot.weightWinter;
                }

                proposedPixels = helper.GetSunlightResultWithBrirolia(sunDots, w.Face.Normal.Angle2D, skyIllum, pixels, this.Backcolor);
                nativePr = (int[])pixels.Clone();
                // Unlike the existing image, the proposed image is always built with that flag
                // false.
                imagePr = helper.imageHelper.CreateImage(pixels, this.BackgroundData, this.Backcolor, false, PixelFormat.Format32bppArgb, false, true);

                if (this.calcRoom)
                {
                    double weightAfter = 0;
                    foreach (var dot in sunDots)
                        weightAfter += dot.weightSummer + dot.weightWinter;
                    diffPr = weightAfter - weightPr;
                }
            }

            // && binds before ||, so this branch is taken when any requested group lacks an image.
            // Both images are released and nothing is saved, but the scores already computed are
            // still returned.
            if ( helper.hasEx && imageEx == null || helper.hasPr && imagePr == null)
            {
                imageEx?.Dispose();
                imagePr?.Dispose();
                // Only the proposed path's length is tested against 240 characters to choose the
                // longer message.
                if (preDiagram.Length > 240)
                    Logger.Log(String.Format("Failed to save brirolia diagram for {0}. File path too long.", diagramName));
                else
                    Logger.Log(String.Format("Failed to save brirolia diagram for {0}", diagramName));
            }
            else
            {
                helper.MergeAndSaveImage(w, imageEx, imagePr, nativeEx, nativePr, existingPixels, proposedPixels, diffEx, diffPr, diagramName, this.Backcolor, skyIllum);
            }

            return new double[] { existingPixels[0], existingPixels[1], proposedPixels[0], proposedPixels[1] };
        }
        /// <summary>
        /// Scores the diagram of renderGroup alone and returns its two values, or -1, -1 when the
        /// file is missing. The sun dots come from the room's Tag, read as a list indexed 0 for
        /// EXISTING and 1 otherwise, when that list has an entry there; otherwise the shared
        /// sunlight dots are used.
        /// </summary>
        private double[] GetAPSHResultFromImage1(Window w, SkyIlluminance skyIllum, string diagramName, GROUPS renderGroup)
        {
            int index = 1; // PROPOSED;
            if (renderGroup == GROUPS.EXISTING)
                index = 0;

            var helper = this.apshHelper;

            // True only for the existing group when both groups are present; it is passed to
            // CreateImage.
            var isEqual = renderGroup == GROUPS.EXISTING && helper.hasEx && helper.hasPr;

            double[] result = new double[] { -1, -1 };

            var existingDiagram = Path.Combine(this.m_BriroliaTempFolder, renderGroup.ToString(), diagramName + "." + helper.imgFormat);
            if (File.Exists(existingDiagram))
            {
                var source = System.Drawing.Image.FromFile(existingDiagram);
                var pixels = BridaNex.Helper.BmpToInt((Bitmap) source, PixelFormat.Format32bppArgb);
                source.Dispose();

                var sunDots = helper.SunLocation.SunlightDots;
                if (w.Room != null && w.Room.Tag != null)
                {
                    var dotsCol = (List<List<SunDot>>)w.Room.Tag;
                    if (dotsCol.Count > index && dotsCol[index] != null)
                        sunDots = dotsCol[index];

                }

                result = helper.GetSunlightResultWithBrirolia(sunDots, w.Face.Normal.Angle2D, skyIllum, pixels, this.Backcolor);

                helper.imageHelper.CreateImage(pixels, this.BackgroundData, this.Backcolor, false, PixelFormat.Format32bppArgb, isEqual, true);
            }

            return new double[] { result[0], result[1] };
        }
        /// <summary>
        /// Runs the base setup (helper, background data, temp folder) and keeps the helper as
        /// APSHCalcHelper. The cast throws if the factory returns another helper type.
        /// </summary>
        protected override void Init(List<GROUPS> renderGroups)
        {
            base.Init(renderGroups);
            this.apshHelper = (APSHCalcHelper)calcHelper;
        }
        protected override void PostProcessImages(List<Window> wins)
        {
            if (calcRoom)
            {
                int index;
                APSHCalcHelper helper;
                for (index = 0; index < this.temp_rooms.Count; ++index)
                {
                    // commonspots is cleared before each room, or before each window in window
                    // mode, so nothing collected for one carries into the next.
                    this.apshHelper.commonspots.Clear();

                    var room = this.temp_rooms[index];
                    // Zeroing each group's dot weights before the room's windows are scored makes
                    // the room's weights come only from its own windows.
                    if (this.apshHelper.hasEx)
                        foreach (SunDot dot in room.ExistingSunDots)
                        {
                            dot.weightSummer = 0;
                            dot.weightWinter = 0;
                        }
                    if (this.apshHelper.hasPr)
                        foreach (SunDot dot in room.ProposedSunDots)
                        {
                            dot.weightSummer = 0;
                            dot.weightWinter = 0;
                        }

                    for (int j = 0; j < room.Windows.Count; j++)
                    {
                        var window = room.Windows[j];
                        // Sloped windows are skipped, but they still count in room.Windows.Count
                        // below.
                        if (!window.Face.IsSlope())
                            CalcAPSH(window);
                    }

                    helper = this.apshHelper;
                    if (helper.hasEx)
                    {
                        helper.SetRoomResults(room.ExistingSunDots, room, GROUPS.EXISTING);

                        // A zero summer result where every window's existing summer result is -1
                        // means no window produced a result, so the room gets -1 rather than 0.
                        // Example: three windows all at -1 give c = 3 = Count. A room with no
                        // windows also meets c == Count.
                        if (room.SunlightSummer[0] == 0)
                        {
                            var c = 0;
                            for (var j = 0; j < room.Windows.Count; j++)
                                if (room.Windows[j].SunlightSummerExisting == -1)
                                    ++c;
                            if (c == room.Windows.Count)
                            {
                                room.SunlightSummer[0] = -1;
                                room.SunlightWinter[0] = -1;
                            }
                        }
                    }

                    helper = this.apshHelper;
                    if (helper.hasPr)
                    {
                        helper.SetRoomResults(room.ProposedSunDots, room, GROUPS.PROPOSED);

                        // The same rule applies to the proposed slot, index 1.
                        if (room.SunlightSummer[1] == 0)
                        {
                            var c = 0;
                            for (var j = 0; j < room.Windows.Count; j++)
                                if (room.Windows[j].SunlightSummerProposed == -1)
                                    ++c;
                            if (c == room.Windows.Count)
                            {
                                room.SunlightSummer[1] = -1;
                                room.SunlightWinter[1] = -1;
                            }
                        }
                    }
                }
            }
            else
            {
                // Window mode scores each window on its own.
                for (int j = 0; j < wins.Count; j++)
                {
                    this.apshHelper.commonspots.Clear();
                    var window = wins[j];
                    CalcAPSH(window);
                }
            }

            // After this deletion the diagrams are gone, so a later pass would find no files and
            // log save failures.
            FileHelper.DeleteFolderRecursively(new DirectoryInfo(this.m_BriroliaTempFolder), true);
        }

        /// <summary>
        /// Left empty; results for this type come from PostProcessImages.
        /// </summary>
        protected override unsafe void UpdateResultsWithImage(std.WindowAllocatorBp* cppWins, List<Window> wins, GROUPS renderGroup)
        {
        }

        /// <summary>
        /// The base constructor has already set tdr_delay and typeToIgnore. The native model shared
        /// through NativeModelHolder is built only if none exists, then a 768-byte VSC application
        /// is started with the APSH type. Each allocation is freed if its construction throws, and
        /// any failure runs base.Dispose(true).
        /// </summary>
        public unsafe APSHCalculation(int width, int height) : base(width, height)
        {
            bool constructed = false;
            try
            {
                if (NativeModelHolder.m_nativeMD == null)
                {
                    ModelDetails* mdMemory = (ModelDetails*)Module1.@new(512ul);
                    ModelDetails* md = null;
                    bool mdConstructed = false;
                    try
                    {
                        if (mdMemory != null)
                            md = Module1.ConstructModelDetails(mdMemory);
                        mdConstructed = true;
                    }
                    finally
                    {
                        if ( !mdConstructed )
                            Module1.delete(mdMemory, 512ul);
                    }
                    // If the allocation returned null, md stays null and the next constructor
                    // tries again.
                    NativeModelHolder.m_nativeMD = md;
                }
                VSCApplication* appMemory = (VSCApplication*)Module1.@new(768ul);
                VSCApplication* app = null;
                bool appConstructed = false;
                try
                {
                    if (appMemory != null)
                        app = Module1.RunVSCCalculation(appMemory, width, height, (SELLARIOCuda.CalcType)CalculationType.APSH, tdr_delay, typeToIgnore);
                    appConstructed = true;
                }
                finally
                {
                    if (!appConstructed)
                        Module1.delete(appMemory, 768ul);
                }
                this.m_nativeInstance = app;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Initializes on first use. On every call it then gives existing and proposed their own
        /// CloneObject result of the shared sun-location dots.
        /// </summary>
        public override int CalcWindows(List<Window> wins, List<GROUPS> renderGroups)
        {
            if ( this.apshHelper == null )
            {
                Init(renderGroups);
            }

            this.apshHelper.roomSunlocationsEx = BridaNex.Helper.CloneObject(this.apshHelper.SunLocation.SunlightDots);
            this.apshHelper.roomSunlocationsPr = BridaNex.Helper.CloneObject(this.apshHelper.SunLocation.SunlightDots);

            // WithImage selects the rendered-diagram path; otherwise the calculation runs without
            // images.
            if (this.apshHelper.WithImage) return base.CalcWindows(wins, renderGroups);
            return this.CalcWindowsWithoutImage(wins, renderGroups);
        }

        /// <summary>
        /// Every vertex or quad first gets six -1 slots, so points the facade pass does not reach
        /// keep -1.
        /// </summary>
        public override void CalcFacade(List<Mesh> meshes, List<GROUPS> grps, bool vertexCalculation, double div)
        {
            Init(grps);
            Module1.FacadeCalculationFlag = false;

            for (int i = 0; i < meshes.Count; i++)
            {
                Mesh m = meshes[i];
                if (vertexCalculation)
                {
                    for (int j = 0; j < m.Vertices.Count; j++)
                        m.Vertices[j].Results = new double[] { -1, -1, -1, -1, -1, -1 };
                }
                else
                {
                    for (int j = 0; j < m.Quads.Count; j++)
                        m.Quads[j].Results = new double[] { -1, -1, -1, -1, -1, -1 };
                }
            }
            this.CalcFacade2(meshes, grps, vertexCalculation);

            var helper = this.calcHelper;
            // When both groups are present, slot 2 holds the ratio of slot 1 to slot 0, and slot 5
            // the ratio of slot 4 to slot 3.
            if (helper.hasEx && helper.hasPr)
            {
                for (int i = 0; i < meshes.Count; i++)
                {
                    Mesh m = meshes[i];
                    if (vertexCalculation)
                    {
                        for (int j = 0; j < m.Vertices.Count; j++)
                        {
                            var results = m.Vertices[j].Results;
                            results[2] = RatioOrOne(results[1], results[0]);
                            results[5] = RatioOrOne(results[4], results[3]);
                        }
                    }
                    else
                    {
                        for (int j = 0; j < m.Quads.Count; j++)
                        {
                            var results = m.Quads[j].Results;
                            results[2] = RatioOrOne(results[1], results[0]);
                            results[5] = RatioOrOne(results[4], results[3]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ratio of value to reference from Helper.Ratio with argument 2; an infinite or NaN ratio
        /// is stored as 1.
        /// </summary>
        private static double RatioOrOne(double value, double reference)
        {
            double ratio = BridaNex.Helper.Ratio(value, reference, 2);
            if (double.IsInfinity(ratio) || double.IsNaN(ratio))
                ratio = 1;
            return ratio;
        }
    }
}
