/*
 * Registers AutoCAD commands. Two of them open modeless WinForms windows, and H2L labels selected
 * points with their elevation on the current layout. FloorFilter opens its window only when no
 * open form of that name exists, while the color command opens a new window each time; both go
 * through ShowForm. H2L first requires, through IsInLayoutViewport, that the user is working
 * inside a floating viewport of a layout. It then takes a unit keyword and a point selection, maps
 * each point through that viewport into paper space and inserts a scaled "secht" block there,
 * loading the block definition through CreateBlock when the drawing lacks it.
 */
using System;
using System.Drawing;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.Windows.Forms;
namespace IxdaTia
{
    /// <summary>
    /// Holds no fields, so each command works only from the active document and from what the user
    /// enters.
    /// </summary>
    public class AutocadCommand
    {
        /// <summary>
        /// Scans every open WinForms window and stops at the first whose Name equals formName. A
        /// restored window is only un-minimized or un-maximized, not activated. Returns false when
        /// no window matches.
        /// </summary>
        static bool IsFormOpen(string formName, bool restore = true)
        {

            foreach (System.Windows.Forms.Form frm in System.Windows.Forms.Application.OpenForms)
            {
                if (frm.Name == formName)
                {
                    if (restore)
                        frm.WindowState = System.Windows.Forms.FormWindowState.Normal;
                    return true;
                }
            }
            return false;
        }

        [CommandMethod("FloorFilter")]
        public void FloorFilter()
        {

            // The match uses the form's Name property, so this prevents a second window only if
            // the FloorFilter form carries that Name.
            if (!IsFormOpen("FloorFilter"))
            {
                FloorFilter frm = new();

                ShowForm(frm);

            }
        }

        [CommandMethod("SELLARIOSetColor")]
        public void SELLARIOSetColor()
        {

            // There is no open-window check here, so each run of the command shows another
            // PickColor window.
            PickColor frm = new ();

            ShowForm(frm);

        }

        private void ShowForm(System.Windows.Forms.Form frm)
        {
            // The size is captured before showing, because AutoCAD's modeless display may apply a
            // different size.
            System.Drawing.Size original_size = frm.ClientSize;
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(frm);

            // If the shown window comes back with zero client height, the captured size is put
            // back and the window is moved to screen point (100,100) so it can be seen.
            if (frm.ClientSize.Height == 0)
            {
                frm.ClientSize = new System.Drawing.Size(original_size.Width, original_size.Height);
                frm.Location = new System.Drawing.Point(100, 100);
            }

        }

        /// <summary>
        /// Returns a side database read from blockName.dwg, or null when the user cancels or
        /// reading fails. The caller owns the result and must dispose it. The file is looked for in
        /// the plugin bundle's Contents folder first, and the user is asked for it only when it is
        /// absent there.
        /// </summary>
        private Database CreateBlock(string blockName)
        {
            Database sourceDb = null;
            try
            {
                // Get $(DrasaVanProgramDir) path
                string programDir = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Autodesk", "ApplicationPlugins", "Brirolia.bundle", "Contents" });
                String blockPath = Path.Combine(programDir, blockName + ".dwg");

                if (!File.Exists(blockPath))
                {
                    System.Windows.Forms.OpenFileDialog ofd = new()
                    {
                        CheckFileExists = true,
                        CheckPathExists = true,
                        DefaultExt = "Block File|*.dwg;",
                        Filter = "Block File|" + blockName + ".dwg;",
                        Multiselect = false,
                        Title = "Open Autocad Drawing file for " + blockName + " Block"
                    };

                    // Cancelling returns null without any message, so the caller has to tell the
                    // user why nothing happened.
                    if (ofd.ShowDialog() == DialogResult.Cancel)
                    {
                        return null;
                    }
                    else
                    {
                        string fileName = ofd.FileName;
                        try
                        {
                            // This tries to place the picked file in the bundle folder so later
                            // runs find it without asking. Any copy failure, such as no write
                            // access, is ignored.
                            File.Copy(fileName, blockPath, true);
                        }
                        catch
                        {
                        }
                        // The picked file is read directly, so a failed copy does not stop this
                        // run.
                        blockPath = fileName;
                    }
                }

                // The database is created without a default drawing and without a document,
                // because it only serves as the source for an insert.
                sourceDb = new(false, true);

                sourceDb.ReadDwgFile(blockPath, FileOpenMode.OpenForReadAndAllShare, true, "");
                return sourceDb;
            }
            catch (System.Exception ex)
            {
                // Any failure, including a read error, is shown to the user and then reported as
                // null, which the caller treats the same as a cancelled dialog.
                sourceDb?.Dispose();
                System.Windows.Forms.MessageBox.Show("Could not read block drawing for " + blockName + ": " + ex.Message);
                return null;
            }

        }
        /// <summary>
        /// Needs the user to be active inside a layout viewport. It reads that viewport's view
        /// settings to project each selected point's X and Y onto paper space, and labels it with
        /// the point's Z.
        /// </summary>
        [CommandMethod("H2L")]
        public void HeightToLayout_Method()
        {
            if (!IsInLayoutViewport())
            {
                System.Windows.Forms.MessageBox.Show("No current Viewport.");
                return;
            }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor editor = doc.Editor;
            PromptKeywordOptions pkOps = new("")
            {
                Message = "\nEnter an option <MEters> ",
                AllowNone = true
            };

            pkOps.Keywords.Add("MEters");
            pkOps.Keywords.Add("MIllimeters");
            PromptResult pkRes = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetKeywords(pkOps);
            // Pressing Enter gives None, which is accepted and falls through to metres, because
            // only the "MIllimeters" result switches units.
            if (pkRes.Status != PromptStatus.OK && pkRes.Status != PromptStatus.None)
                return;

            TypedValue[] filterlist = new TypedValue[1];
            // The selection is limited to POINT entities.
            filterlist[0] = new TypedValue((int)DxfCode.Start, "POINT");
            SelectionFilter filter = new(filterlist);
            PromptSelectionResult selRes;
            PromptSelectionOptions selOps = new()
            {
                MessageForAdding = "Select Points"
            };
            selRes = editor.GetSelection(selOps, filter);
            if (selRes.Status == PromptStatus.OK)
            {
                using (doc.LockDocument())
                {
                    using (Transaction transaction = db.TransactionManager.StartTransaction())
                    {
                        Viewport viewport = transaction.GetObject(editor.ActiveViewportId, OpenMode.ForRead) as Viewport;
                        Point3d center = viewport.CenterPoint;
                        Vector3d viewDirection = viewport.ViewDirection;
                        Point2d viewCenter = viewport.ViewCenter;
                        Point3d viewTarget = viewport.ViewTarget;
                        double twistAngle = viewport.TwistAngle;
                        double viewHeight = viewport.ViewHeight;
                        double viewWidth = viewport.ViewHeight * viewport.Width / viewport.Height;
                        // These two steps build the display-to-world transform: the plane of the
                        // view direction, moved to the view target, then the twist undone. Its
                        // inverse later takes world points into display coordinates.
                        Matrix3d wcsToDCS = Matrix3d.PlaneToWorld(viewDirection);
                        wcsToDCS = wcsToDCS.PreMultiplyBy(Matrix3d.Displacement(viewTarget - Point3d.Origin));
                        Matrix3d dcsToWCS = wcsToDCS.PreMultiplyBy(Matrix3d.Rotation(-twistAngle, viewDirection, viewTarget));
                        // The variable is reused here. It now holds the shift from the view's
                        // center to the viewport's center on paper.
                        wcsToDCS = Matrix3d.Displacement(center - new Point3d(viewCenter.X, viewCenter.Y, 0));
                        // Shifts first, then scales about the viewport center by paper height over
                        // view height. For example, a viewport 100 units high showing 5000 drawing
                        // units scales by 0.02.
                        Matrix3d dcsToVPort = wcsToDCS.PreMultiplyBy(Matrix3d.Scaling(viewport.Height / viewport.ViewHeight, center));
                        Matrix3d wcsToPPort = dcsToWCS.Inverse();
                        // World to display, then display to paper, so a world point lands where it
                        // appears inside the viewport.
                        Matrix3d worldToPPort = wcsToPPort.PreMultiplyBy(dcsToVPort);
                        string secht_blk = "secht";
                        ObjectId blockTableId = db.BlockTableId;
                        BlockTable blockTable = blockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                        // The block definition is imported from its own drawing only when the
                        // drawing does not already have it. The source database is disposed at the
                        // end of this block.
                        if (!blockTable.Has(secht_blk))
                        {
                            using Database sourceDB = CreateBlock(secht_blk);
                            if (sourceDB != null)
                            {
                                db.Insert(secht_blk, sourceDB, true);
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show("secht block is not present on the drawing. It can be copied from sellario.dwt template");
                                // Returning here ends the transaction without a commit, so nothing
                                // is added.
                                return;
                            }
                        }
                        
                        blockTableId = blockTable[secht_blk];
                        BlockTableRecord blockTableRecord = blockTableId.GetObject(OpenMode.ForRead) as BlockTableRecord;
                        blockTableId = blockTable[BlockTableRecord.PaperSpace];
                        // *Paper_Space is the active layout's paper space, so the labels go onto
                        // the layout that holds the viewport.
                        BlockTableRecord blockTableRecordPaperSpace = blockTableId.GetObject(OpenMode.ForWrite) as BlockTableRecord;
                        foreach (ObjectId objId in selRes.Value.GetObjectIds())
                        {
                            try
                            {
                                DBPoint dbPoint = transaction.GetObject(objId, OpenMode.ForRead) as DBPoint;
                                if (dbPoint == null)
                                    continue;
                                Point3d position = dbPoint.Position;
                                // The transformed Z is dropped below, so every label sits at
                                // elevation 0 on paper.
                                Point3d tv = position.TransformBy(worldToPPort);

                                using (BlockReference blockReference = new(new Point3d(tv.X, tv.Y, 0), blockTableRecord.ObjectId))
                                {
                                    // The block is inserted at twice its defined size. Its
                                    // attribute positions come from BlockTransform, so they follow
                                    // this scale.
                                    blockReference.ScaleFactors = new Scale3d(2, 2, 2);
                                    blockTableRecordPaperSpace.AppendEntity(blockReference);
                                    transaction.AddNewlyCreatedDBObject(blockReference, true);
                                    // Each non-constant attribute definition gets a reference
                                    // holding the same text, the point's Z, so a block with
                                    // several attributes shows the value several times.
                                    foreach (ObjectId objId1 in blockTableRecord)
                                    {
                                        AttributeDefinition attDef = objId1.GetObject(OpenMode.ForRead) as AttributeDefinition;
                                        if (attDef != null && !attDef.Constant)
                                        {

                                            using (AttributeReference attRef = new())
                                            {
                                                attRef.SetAttributeFromBlock(attDef, blockReference.BlockTransform);
                                                if (pkRes.StringResult == "MIllimeters")
                                                {
                                                    // Rounded to whole millimetres, as the metres text is
                                                    // rounded to two decimals: 1.001 m becomes 1001.
                                                    attRef.TextString = String.Format("{0:D}", (long)Math.Round(dbPoint.Position.Z * 1000));
                                                }
                                                else
                                                {
                                                    // Metres are shown with two decimals, so a Z of 1.2
                                                    // becomes "1.20".
                                                    attRef.TextString = String.Format("{0:0.00}", dbPoint.Position.Z);
                                                }
                                                blockReference.AttributeCollection.AppendAttribute(attRef);
                                                transaction.AddNewlyCreatedDBObject(attRef, true);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (InvalidCastException)
                            { }
                        }
                        // The commit keeps all blocks inserted for this selection at once.
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// TileMode is false whenever a layout tab, rather than the Model tab, is current.
        /// </summary>
        public bool IsInLayout()
        {
            return !Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TileMode;
        }

        /// <summary>
        /// True only when a layout is current and the editor's current viewport is the layout's own
        /// paper-space viewport. That happens when the user works on the sheet and not inside a
        /// floating viewport. A null id on either side gives false.
        /// </summary>
        public bool IsInLayoutPaper()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            if (db.TileMode) return false;
            if (db.PaperSpaceVportId == ObjectId.Null) return false;
            if (ed.CurrentViewportObjectId == ObjectId.Null) return false;
            if (ed.CurrentViewportObjectId == db.PaperSpaceVportId)
                return true;
            else
                return false;
        }

        /// <summary>
        /// True for a layout whose current viewport is a floating one. H2L relies on this before
        /// reading the active viewport as a Viewport entity.
        /// </summary>
        public bool IsInLayoutViewport()
        {
            return IsInLayout() && !IsInLayoutPaper();
        }
    }
}
