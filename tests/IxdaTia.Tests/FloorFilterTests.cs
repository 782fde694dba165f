using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using IxdaTia;
using SerializationHelper;
using Xunit;
using static BridaNex.Helper;

namespace IxdaTia.Tests
{
    // One class, so the tests sharing the settings file and the active drawing don't run at once.
    public class FloorFilterTests
    {
        // The plug-in's settings folder, which an installed plug-in has (a new HOME lacks it, and a failed
        // settings save shows a message box that waits for a click).
        public FloorFilterTests() => Directory.CreateDirectory(GetConfigFolder());

        // Default filter settings and a drawing whose project lists building B1 with floors L01 and L02 (its settings folder made).
        static EntityBll NewFilterProject()
        {
            FloorFilterSettings.Reset();
            var entBll = new EntityBll(true);
            entBll.UpdateParameterList(ParameterMapName.BuildingName, new List<string> { "B1" });
            entBll.UpdateParameterList(ParameterMapName.FloorName, new List<string> { "L01", "L02" });
            Directory.CreateDirectory(entBll.DocumentSettingsFolder);
            return entBll;
        }

        [Fact]
        public void Settings_SavedAndLoadedBack_UnreadableFileGivesDefaults()
        {
            FloorFilterSettings.Reset();
            FloorFilterSettings.Instance.MatchFullName = true;
            FloorFilterSettings.Instance.ContourLayers.ModelSpaceLayers.Add("_EXTRA");
            FloorFilterSettings.Update();

            FloorFilterSettings.Instance = null;
            Assert.True(FloorFilterSettings.Instance.MatchFullName);
            Assert.Equal("_EXTRA", FloorFilterSettings.GetLayerNamesForCategory("Contours", true).Last());
            Assert.Equal(8, FloorFilterSettings.GetLayerNamesForCategory("Contours", false).Count);
            Assert.Empty(FloorFilterSettings.GetLayerNamesForCategory("Other", true));

            File.WriteAllText(Path.Combine(GetConfigFolder(), "FloorFilter.xml"), "not xml");
            FloorFilterSettings.Instance = null;
            Assert.False(FloorFilterSettings.Instance.MatchFullName);
            Assert.Equal(8, FloorFilterSettings.GetLayerNamesForCategory("Contours", true).Count);
        }

        // FloorFilter opens on the saved choice of the layout (B1, floor L01, existing LitAREA): the
        // layers of that building, floor, group and result stay thawed, the others are frozen, the
        // one the user left current too (layer 0 is made current, as the form's 3D view buttons do). The no-sky
        // line's contours are drawn on ..._EXISTINGNoSkyLine (RoomBll.ContourLayerSuffix for DD). Match Full Names
        // off (the default), an xref's layer holding the name (SITE|B1_L01_...) stays thawed too.
        [Theory]
        [InlineData(CalculationType.LitAREA, "LITAREA")]
        [InlineData(CalculationType.NSLitAREA, "NOSKYLINE")]
        public void FloorFilter_AppliesTheSavedFilterOfTheLayout(CalculationType results, string suffix)
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
            var layers = new[] { "B1_L01_EXISTING" + suffix, "B1_L01_WALL", "B1_L01_PROPOSED" + suffix, "B1_L02_EXISTING" + suffix, "3D_EXISTING_BUILDING", "SITE|B1_L01_EXISTING" + suffix };
            File.WriteAllLines(file, layers.Select(l => "Layer " + l + " 1"));
            Application.DocumentManager.CloseAll();
            var doc = Application.DocumentManager.Open(file);
            using (var tr = doc.Database.TransactionManager.StartTransaction())
                doc.Database.Clayer = ((LayerTable)tr.GetObject(doc.Database.LayerTableId, OpenMode.ForRead))["3D_EXISTING_BUILDING"];
            var entBll = NewFilterProject();
            var xml = Path.Combine(entBll.DocumentSettingsFolder, "filter.xml");
            XMLSerializeHelper.Serialize<List<FloorFilterData>>(new List<FloorFilterData> { new FloorFilterData {
                LayoutName = "Model", BuildingsName = new List<string> { "B1" }, FloorsName = new List<string> { "L01" },
                Group = "Existing", Results = results } }, xml);

            new AutocadCommand().FloorFilter();
            var form = System.Windows.Forms.Application.OpenForms["FloorFilter"];

            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var table = (LayerTable)tr.GetObject(doc.Database.LayerTableId, OpenMode.ForRead);
                var frozen = layers.Prepend("0").Select(l => ((LayerTableRecord)tr.GetObject(table[l], OpenMode.ForRead)).IsFrozen);
                Assert.Equal(new[] { false, false, false, true, true, true, false }, frozen);
            }

            // Another tiled viewport in model space keeps the model's entry: floor L02 picked next is saved under "Model".
            Application.SetSystemVariable("CVPORT", (short)3);
            var floors = (System.Windows.Forms.ListBox)form.Controls.Find("FloorList", true).Single();
            floors.SetSelected(floors.Items.IndexOf("L02"), true);
            form.Close();
            Application.SetSystemVariable("CVPORT", (short)2);
            var saved = XMLSerializeHelper.Deserialize<List<FloorFilterData>>(xml).Single(f => f.LayoutName == "Model");
            Assert.Equal(new[] { "L02" }, saved.FloorsName);
            Assert.Equal(results, saved.Results);
        }

        // FloorFilter's Reset Settings shows the options of the settings it restores, so an Update
        // Settings after it keeps the reset (match full name off again, as the filter then applies it).
        [Fact]
        public void FloorFilter_ResetSettings_ShowsTheRestoredOptions()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
            File.WriteAllLines(file, new[] { "Layer B1_L01_WALL 1" });
            Application.DocumentManager.CloseAll();
            Application.DocumentManager.Open(file);
            FloorFilterSettings.Reset();
            FloorFilterSettings.Instance.MatchFullName = true;
            FloorFilterSettings.Update();

            new AutocadCommand().FloorFilter();
            var form = System.Windows.Forms.Application.OpenForms["FloorFilter"];
            Click(form, "button_ResetSettings");
            Click(form, "button_UpdateSettings");
            form.Close();
            Assert.False(FloorFilterSettings.Instance.MatchFullName);
        }

        // SELLARIOSetColor: the picker shows the index of the colour picked; a later pick that is
        // cancelled leaves it (not the dialog's own colour, 7).
        [Fact]
        public void SetColor_CancelledPick_KeepsThePickedIndex()
        {
            new AutocadCommand().SELLARIOSetColor();
            var form = System.Windows.Forms.Application.OpenForms["Form2"];
            Console.SetIn(new StringReader("3\n\n"));
            Click(form, "button_PickColor");
            Click(form, "button_PickColor");
            var text = form.Controls.Find("ExistingColorValue", true).Single().Text;
            form.Close();
            Assert.Equal("3", text);
        }

        // A button of the form clicked, wherever its tab is.
        private static void Click(System.Windows.Forms.Form form, string name) =>
            typeof(System.Windows.Forms.Button).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(form.Controls.Find(name, true).Single(), new object[] { EventArgs.Empty });

        // A second FloorFilter in another drawing takes that drawing's project settings: B is a self test (no
        // neighbour analysis), so its proposed LitAREA shows the loss/gain layer that A's neighbour analysis hides.
        [Fact]
        public void FloorFilter_InAnotherDrawing_ReadsThatDrawingsProjectSettings()
        {
            Application.DocumentManager.CloseAll();
            Document Open(bool neighbourAnalysis, params string[] layers)
            {
                var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
                File.WriteAllLines(file, layers.Select(l => "Layer " + l + " 1"));
                var d = Application.DocumentManager.Open(file);
                ProjectDetails.Load();
                ProjectDetails.Instance.NeighbourAnalysis = neighbourAnalysis;
                ProjectDetails.Update();
                return d;
            }
            var b = Open(false, "B1_L01_PROPOSEDLITAREA", "B1_L01_LOSSGAINLITAREA");
            var entBll = new EntityBll(true);
            entBll.UpdateParameterList(ParameterMapName.BuildingName, new List<string> { "B1" });
            entBll.UpdateParameterList(ParameterMapName.FloorName, new List<string> { "L01" });
            Directory.CreateDirectory(entBll.DocumentSettingsFolder);
            XMLSerializeHelper.Serialize<List<FloorFilterData>>(new List<FloorFilterData> { new FloorFilterData {
                LayoutName = "Model", BuildingsName = new List<string> { "B1" }, FloorsName = new List<string> { "L01" },
                Group = "Proposed", Results = CalculationType.LitAREA } }, Path.Combine(entBll.DocumentSettingsFolder, "filter.xml"));
            Open(true, "A_LAYER");
            FloorFilterSettings.Reset();
            DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage = false;

            new AutocadCommand().FloorFilter();
            System.Windows.Forms.Application.OpenForms["FloorFilter"].Close();
            Application.DocumentManager.MdiActiveDocument = b;
            new AutocadCommand().FloorFilter();
            System.Windows.Forms.Application.OpenForms["FloorFilter"].Close();

            using (var tr = b.Database.TransactionManager.StartTransaction())
            {
                var table = (LayerTable)tr.GetObject(b.Database.LayerTableId, OpenMode.ForRead);
                Assert.False(((LayerTableRecord)tr.GetObject(table["B1_L01_LOSSGAINLITAREA"], OpenMode.ForRead)).IsFrozen);
            }
        }

        // FloorFilter left open on drawing A: switching layouts and viewports in drawing B leaves B's layers
        // alone; A's saved choices (B1, floor L01) are not applied to B, whose floor L02 layer stays thawed.
        [Fact]
        public void FloorFilter_OpenOnOneDrawing_LeavesAnotherDrawingsLayersOnLayoutAndViewportSwitches()
        {
            Application.DocumentManager.CloseAll();
            var fileA = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
            File.WriteAllLines(fileA, new[] { "Layer B1_L01_EXISTINGLITAREA 1" });
            var a = Application.DocumentManager.Open(fileA);
            var entBll = NewFilterProject();
            Application.SetSystemVariable("TILEMODE", (short)0);
            var layoutKey = "Layout1-" + a.Editor.ActiveViewportId.Handle;
            Application.SetSystemVariable("TILEMODE", (short)1);
            XMLSerializeHelper.Serialize<List<FloorFilterData>>(new[] { "Model", layoutKey }.Select(k => new FloorFilterData {
                LayoutName = k, BuildingsName = new List<string> { "B1" }, FloorsName = new List<string> { "L01" },
                Group = "Existing", Results = CalculationType.LitAREA }).ToList(), Path.Combine(entBll.DocumentSettingsFolder, "filter.xml"));
            new AutocadCommand().FloorFilter();

            var fileB = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
            File.WriteAllLines(fileB, new[] { "Layer B1_L02_EXISTINGLITAREA 1" });
            var b = Application.DocumentManager.Open(fileB);
            try
            {
                Application.SetSystemVariable("TILEMODE", (short)0);
                Application.SetSystemVariable("CVPORT", (short)3);
                Application.SetSystemVariable("CVPORT", (short)2);
                Application.SetSystemVariable("TILEMODE", (short)1);
            }
            finally
            {
                Application.DocumentManager.MdiActiveDocument = a;
                System.Windows.Forms.Application.OpenForms["FloorFilter"].Close();
            }

            using (var tr = b.Database.TransactionManager.StartTransaction())
            {
                var layer = ((LayerTable)tr.GetObject(b.Database.LayerTableId, OpenMode.ForRead))["B1_L02_EXISTINGLITAREA"];
                var paper = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(b.Database.BlockTableId, OpenMode.ForRead))[BlockTableRecord.PaperSpace], OpenMode.ForRead);
                var viewport = paper.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<Viewport>().Single(v => v.Number == 2);
                Assert.False(((LayerTableRecord)tr.GetObject(layer, OpenMode.ForRead)).IsFrozen);
                Assert.False(viewport.IsLayerFrozenInViewport(layer));
            }
        }

        // FloorFilter open on a layout's paper space: "cvport" typed at the command line (the host reports the
        // variable as CVPORT) makes the model viewport active, and its saved choice (floor L01) freezes L02 in it.
        [Fact]
        public void FloorFilter_CvportTypedInLowerCase_AppliesTheViewportsSavedFilter()
        {
            Application.DocumentManager.CloseAll();
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
            File.WriteAllLines(file, new[] { "Layer B1_L01_EXISTINGLITAREA 1", "Layer B1_L02_EXISTINGLITAREA 1" });
            var doc = Application.DocumentManager.Open(file);
            var entBll = NewFilterProject();
            Application.SetSystemVariable("TILEMODE", (short)0);
            var viewportId = doc.Editor.ActiveViewportId;
            XMLSerializeHelper.Serialize<List<FloorFilterData>>(new List<FloorFilterData> { new FloorFilterData {
                LayoutName = "Layout1-" + viewportId.Handle, BuildingsName = new List<string> { "B1" }, FloorsName = new List<string> { "L01" },
                Group = "Existing", Results = CalculationType.LitAREA } }, Path.Combine(entBll.DocumentSettingsFolder, "filter.xml"));
            try
            {
                Application.SetSystemVariable("CVPORT", (short)1);
                new AutocadCommand().FloorFilter();
                Application.SetSystemVariable("cvport", (short)2);
            }
            finally
            {
                System.Windows.Forms.Application.OpenForms["FloorFilter"]?.Close();
                Application.SetSystemVariable("CVPORT", (short)2);
                Application.SetSystemVariable("TILEMODE", (short)1);
            }

            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var table = (LayerTable)tr.GetObject(doc.Database.LayerTableId, OpenMode.ForRead);
                var viewport = (Viewport)tr.GetObject(viewportId, OpenMode.ForRead);
                Assert.Equal((false, true), (viewport.IsLayerFrozenInViewport(table["B1_L01_EXISTINGLITAREA"]), viewport.IsLayerFrozenInViewport(table["B1_L02_EXISTINGLITAREA"])));
            }
        }

        // H2L in a layout viewport labels the picked point with the secht block; in millimetres a height of
        // 1.001 m reads 1001, as the metres answer reads 1.00. The block goes in at twice its size, its label text too, where
        // the point shows in the viewport (1:1, its view centre 0,0 at the sheet's centre 148.5,105).
        [Fact]
        public void H2L_LabelsThePickedPointsHeightInMillimetres()
        {
            var doc = RunH2L("MIllimeters");
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var paper = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead))[BlockTableRecord.PaperSpace], OpenMode.ForRead);
                var label = paper.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>().Single();
                var att = (AttributeReference)tr.GetObject(Assert.Single(label.AttributeCollection.Cast<ObjectId>()), OpenMode.ForRead);
                Assert.Equal(("1001", 0.5, Math.Round(label.Position.X + 1, 9)), (att.TextString, Math.Round(att.Height, 9), Math.Round(att.Position.X, 9)));
                Assert.Equal((150.5, 108.0), (Math.Round(label.Position.X, 9), Math.Round(label.Position.Y, 9)));
            }
        }

        // H2L cancelled at its unit prompt (Esc, then a pick) labels nothing; it went on to the pick and labelled the
        // point in metres.
        [Fact]
        public void H2L_CancelledUnitPromptLabelsNothing()
        {
            var doc = RunH2L("*Cancel*");
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var paper = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead))[BlockTableRecord.PaperSpace], OpenMode.ForRead);
                Assert.Empty(paper.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>());
            }
        }

        // Opens a drawing of one surveyed point with the secht label block and runs H2L in a layout viewport,
        // answering its unit prompt with unitAnswer and picking the point.
        static Document RunH2L(string unitAnswer)
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
            File.WriteAllLines(file, new[] { "Point Survey 2,3,1.001" });
            var secht = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
            File.WriteAllLines(secht, new[] { "Attdef 0 0.5,0,0 0.25 HEIGHT 0.00" });
            Application.DocumentManager.CloseAll();
            var doc = Application.DocumentManager.Open(file);
            var block = new Database(false, true);
            block.ReadDwgFile(secht, FileOpenMode.OpenForReadAndAllShare, true, "");
            doc.Database.Insert("secht", block, true);
            string point;
            using (var tr = doc.Database.TransactionManager.StartTransaction())
                point = ((BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(doc.Database), OpenMode.ForRead)).Cast<ObjectId>().Single().Handle.Value.ToString("X");
            var oldIn = Console.In;
            Application.SetSystemVariable("TILEMODE", (short)0);
            try
            {
                Console.SetIn(new StringReader($"{unitAnswer}\n{point}\n"));
                new AutocadCommand().HeightToLayout_Method();
            }
            finally { Console.SetIn(oldIn); Application.SetSystemVariable("TILEMODE", (short)1); }

            return doc;
        }

        // Solids tab: with CalcAway picked, unticking Window freezes the window solids layer again.
        [Fact]
        public void FloorFilter_SolidEntityTickRefiltersTheSolidLayers()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
            File.WriteAllLines(file, new[] { "Layer CalcAway 1" });
            Application.DocumentManager.CloseAll();
            var doc = Application.DocumentManager.Open(file);
            FloorFilterSettings.Reset();

            new AutocadCommand().FloorFilter();
            var form = System.Windows.Forms.Application.OpenForms["FloorFilter"];
            var solids = form.Controls.Find("tabPage_Solids", true).Single();
            solids.Controls.Cast<System.Windows.Forms.Control>().SelectMany(c => c.Controls.OfType<System.Windows.Forms.RadioButton>())
                .Single(r => r.Text == "CalcAway").Checked = true;
            bool CalcAwayFrozen()
            {
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                    return ((LayerTableRecord)tr.GetObject(((LayerTable)tr.GetObject(doc.Database.LayerTableId, OpenMode.ForRead))["CalcAway"], OpenMode.ForRead)).IsFrozen;
            }
            Assert.False(CalcAwayFrozen());

            ((System.Windows.Forms.CheckBox)form.Controls.Find("checkBox_WindowSolid", true).Single()).Checked = false;
            form.Close();
            Assert.True(CalcAwayFrozen());
        }
    }
}
