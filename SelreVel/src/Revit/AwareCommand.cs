/*
 * Revit external commands that each open an interface base through RevitCommand.InitilizeUiBase
 * and act on registered windows, rooms, amenities, groups, model triangles and views. Most of them
 * do their work inside a data-layer transaction from DataLayerFactory. Most commands ask the user
 * to pick an option through GetUserOptions and branch on the first letter of the returned text, so
 * insert and delete paths share one command. Inserted geometry is tagged with a fixed SELLARIO
 * name so that the matching delete branch can later remove it by that name. Where a transaction is
 * committed, that happens only after the work succeeds, and every created transaction is disposed
 * in a finally block, committed or not.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BridaNex;
using static BridaNex.Helper;
using ZallaRia.DataAccessLayer;
using SelreVel.BusinessLayer.RegisterBlls;
using ZENVELOR;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using SerializationHelper;
using System.Windows.Forms;

using Document = Autodesk.Revit.DB.Document;
using Grid = DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure.Grid;
using TransactionMode = Autodesk.Revit.Attributes.TransactionMode;


namespace SelreVel.Revit
{
    /// <summary>
    /// Inserts the triangles of the loaded model's acceleration grid into the document as generic
    /// models, or deletes triangles inserted earlier. Manual mode means Revit opens no transaction
    /// of its own, so the data layer's transaction is used instead.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class TriCommand : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            // Declared outside the try so the finally block can dispose it even when creation or
            // start throws; it stays null if InitilizeUiBase throws first.
            IConnectionDal transaction = null;
            try
            {
                var uiBase = RevitCommand.InitilizeUiBase(commandData);

                transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                // A returned option beginning with a lowercase "d" selects deletion; any other
                // text falls into the insert branch.
                if (uiBase.EntityBll.GetUserOptions("Select one of the options.", new[] { "Insert Model Triangles", "Delete Triangles" }).StartsWith("d"))
                {
                    // Removes the elements named SELLARIO_Triangles in the Generic Models
                    // category, the same name the insert branch passes to InsertTriangles.
                    uiBase.EntityBll.DeleteEntitiesByName("SELLARIO_Triangles", true, "Generic Models");
                    transaction.CommitTransaction();
                }
                else
                {
                    var model = RevitCommand.LoadModel();
                    // When no model loads, or the grid below has no non-empty cells, nothing is
                    // inserted and the transaction is disposed without a commit, yet the command
                    // still returns Succeeded.
                    if (model != null)
                    {
                        // The as cast yields null when LoadScene returns something other than a
                        // Grid, which the next check treats like an empty scene.
                        var grid = new AccelerateBll().LoadScene(model, false) as Grid;
                        if (grid != null && grid.NonEmptyCells.Count > 0)
                        {
                            var triangles = new List<LightTriangle>();
                            // Assigned null first so the lambda body can call itself recursively;
                            // C# does not let a local be used inside its own initializer.
                            Action<AccelarateIntersect> collectTriangles = null;
                            // Walks the node tree depth first: nested AccelarateIntersect nodes
                            // are descended into and LightTriangle leaves are appended in visit
                            // order, while any other LEntity is ignored. For a grid holding a cell
                            // with triangles A and B, followed by a triangle C held directly, the
                            // list ends as A, B, C.
                            collectTriangles = node =>
                            {
                                foreach (LEntity shape in node.Shapes)
                                {
                                    if (shape is AccelarateIntersect child)
                                    {
                                        collectTriangles(child);
                                    }
                                    else if (shape is LightTriangle triangle)
                                    {
                                        triangles.Add(triangle);
                                    }
                                }
                            };
                            // The grid itself is passed as the root, so it is an
                            // AccelarateIntersect.
                            collectTriangles(grid);
                            // The triangles are placed with the translation point from the
                            // interface base, and the commit follows only after the insert returns
                            // without throwing.
                            uiBase.EntityBll.InsertTriangles(triangles.ToArray(), "SELLARIO_Triangles", null, uiBase.GetTranslationPoint());
                            transaction.CommitTransaction();
                        }
                    }
                }
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception)
            {
                // Any exception is swallowed here without a message, and message is left unset.
                return Autodesk.Revit.UI.Result.Failed;
            }
            finally
            {
                transaction?.Dispose();
            }
        }
    }

    /// <summary>
    /// Inserts the faces of user-selected registered windows as generic models, or deletes faces
    /// inserted earlier.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class WindowFaceCommand : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            IConnectionDal transaction = null;
            try
            {
                var uiBase = RevitCommand.InitilizeUiBase(commandData);

                transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                var options = uiBase.EntityBll.GetUserOptions("Select one of the options.(Window must be registered)", new[]{"Insert Window Faces","Delete Inserted Faces" });
                // Only a leading "d" deletes and only a leading "i" inserts; any other text does
                // neither, but the transaction is still committed.
                if (options.StartsWith("d"))
                {
                    uiBase.EntityBll.DeleteEntitiesByName("SELLARIO_Window_Face", true, "Generic Models");
                }
                else if (options.StartsWith("i"))
                {
                    // A null selection becomes an empty list, so cancelling just leads to a commit
                    // with no changes.
                    List<Window> windows = uiBase.WindowBll.GetFromCommand("Select windows", false) ?? new List<Window>();
                    foreach (Window win in windows)
                    {
                        // The layer name is the one the delete branch searches for, so faces
                        // placed here can be removed later by that name. InnerFaces is cleared on
                        // the window's face object itself before that object is inserted.
                        win.Face.LayerName = "SELLARIO_Window_Face";
                        win.Face.InnerFaces = null;
                        uiBase.WindowBll.InsertFace(win.Face);
                    }
                }

                transaction.CommitTransaction();
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception e)
            {
                MessageBox.Show("Error occurred when inserting window faces.\n" + e.Message);
                return Autodesk.Revit.UI.Result.Failed;
            }
            finally
            {
                transaction?.Dispose();
            }
        }
    }

    /// <summary>
    /// Copies either the VSC or the SE offset of each selected window into its sun offset and saves
    /// each window through a RevitWindowRegisterBll.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CopyAPSHOffsetCommand : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            IConnectionDal transaction = null;
            try
            {
                var uiBase = RevitCommand.InitilizeUiBase(commandData);

                // A fresh RevitWindowRegisterBll is used here rather than uiBase.WindowBll, and it
                // both selects and updates the windows.
                var windowBll = new RevitWindowRegisterBll();
                transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                var calcType = uiBase.EntityBll.GetUserOptions("Select the calc type to copy the offset from.", new[] { "VSC", "SE" });
                foreach (Window win in windowBll.GetFromCommand("Select Windows", false) ?? new List<Window>())
                {
                    // Only a returned value equal to "vsc" takes VSCOffset; every other value,
                    // including differently cased text, takes SEOffset.
                    win.SunOffset = calcType == "vsc" ? win.VSCOffset : win.SEOffset;
                    // Each update receives the open transaction, and all of them are committed
                    // together after the loop; an exception in any update skips the commit.
                    windowBll.Update(win, transaction);
                }
                
                transaction.CommitTransaction();
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception e)
            {
                MessageBox.Show("Error occurred when copying APSH offset.\n" + e.Message);
                return Autodesk.Revit.UI.Result.Failed;
            }
            finally
            {
                transaction?.Dispose();
            }
        }
    }

    /// <summary>
    /// Finds registered windows whose group key is held by no PROPOSED or SURROUNDING group and
    /// highlights them.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class HighlightWindwowsNotInGroupsCommand : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            // Never assigned in this command, which only reads data and changes the highlight, so
            // the finally block disposes nothing.
            IConnectionDal transaction = null;
            try
            {
                var uiBase = RevitCommand.InitilizeUiBase(commandData);
                var windows = uiBase.WindowBll.GetAll();
                // With no registered windows the command ends early as a success after telling the
                // user.
                if (windows.HasNoElement())
                {
                    MessageBox.Show("There are no registered windows in the model.");
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
                var propoosedGroups  = uiBase.GroupBll.GetEntities("PROPOSED");
                var suroundingGroups = uiBase.GroupBll.GetEntities("SURROUNDING");
                // The early exit needs both lookups to be null; an empty array from either one
                // just contributes no ids.
                if (propoosedGroups == null && suroundingGroups == null)
                {
                    MessageBox.Show("There are no groups in the model.");
                    return Autodesk.Revit.UI.Result.Succeeded;
                }
                // This set collects the SerializableIds of both proposed and surrounding groups,
                // so membership in either kind of group counts.
                var propSerialIds = new HashSet<long>();
                if (propoosedGroups != null)
                {
                    for (int i = 0; i < propoosedGroups.Length; i++)
                    {
                        propSerialIds.Add(propoosedGroups[i].SerializableId);
                    }
                }
                if (suroundingGroups != null)
                {
                    for (int i = 0; i < suroundingGroups.Length; i++)
                    {
                        propSerialIds.Add(suroundingGroups[i].SerializableId);
                    }
                }
                // A window counts as grouped when a group holds its SerializableId, a linked window
                // when a group holds its link instance (the id's NativeObject), as the calculation's
                // check (GroupBll.GetMissingWindowsCount) takes them.
                Func<Window, long> groupKey = win => win.Id.NativeObject is long link && link != -1 ? link : win.Id.SerializableId;
                var windowSerialisableIds = new HashSet<long>();
                // Windows that share a link instance collapse to one key here, so the set can be
                // smaller than the window list.
                windows.ForEach(win => windowSerialisableIds.Add(groupKey(win)));
                // inCommon is always a subset of windowSerialisableIds, so the count comparison
                // below is true exactly when at least one key has no group. Example: window keys
                // {1, 2, 3} and group ids {2, 5} give inCommon {2}; 3 > 1, so keys 1 and 3 are
                // reported.
                var inCommon = propSerialIds.Intersect(windowSerialisableIds).ToHashSet();
                if (windowSerialisableIds.Count > inCommon.Count)
                {
                    var windowsNotInGroups = windowSerialisableIds.Except(inCommon).ToHashSet();
                    // Every window whose key is missing is selected, so several windows of one
                    // ungrouped link instance are all highlighted and all counted in the message.
                    var idsToHighlight = windows.Where(win => windowsNotInGroups.Contains(groupKey(win))).Select(win => win.Id).ToArray();
                    MessageBox.Show($"{idsToHighlight.Length} Windows are not in Proposed or Surrounding Group.\nThey will be highlighted.");
                    // Existing highlights are cleared first, so only the windows found now stay
                    // highlighted.
                    uiBase.EntityBll.UnHighLight();
                    uiBase.EntityBll.HighLight(idsToHighlight);
                }
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception e)
            {
                MessageBox.Show("Error occurred when copying APSH offset.\n" + e.Message);
                return Autodesk.Revit.UI.Result.Failed;
            }
            finally
            {
                transaction?.Dispose();
            }
        }
    }

    /// <summary>
    /// Deletes the listed SELLARIO shared parameters from the document after the user confirms.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual), RegenerationAttribute(RegenerationOption.Manual)]
    public class RemoveSharedParameters : IExternalCommand
    {

        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            IConnectionDal transaction = null;
            try
            {
                // The document is taken directly because RemoveSharedParametersFromModel is given
                // the Revit Document itself rather than the interface base.
                Document document = commandData.Application.ActiveUIDocument.Document;    
                RevitCommand.InitilizeUiBase(commandData); // the data access works on this command's document
                transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();

                // These are the parameter names handed to RemoveSharedParametersFromModel; any
                // parameter not in the list is left alone.
                var params2Del = new List<string>
                {
                    "SELLARIO_BuildingName",
                    "SELLARIO_Description",
                    "SELLARIO_GlazingTransmittance",
                    "SELLARIO_AdfOffset",
                    "SELLARIO_VscOffset",
                    "SELLARIO_SunOffset",
                    "SELLARIO_SeOffset",
                    "SELLARIO_PropertyType",
                    "SELLARIO_RequiredAdf",
                    "SELLARIO_GridSpacing",
                    "SELLARIO_WallReflectance",
                    "SELLARIO_FloorReflectance",
                    "SELLARIO_CeilingReflectance",
                    "SELLARIO_CeilingHeight"
                };
                var message2 = "All SELLARIO shared parameters stored with registered windows and rooms will be deleted.\n";
                message2 += "They should be deleted only when there are no registered objects in the model.\n";

                // Declining skips the removal, but the transaction is still committed with nothing
                // changed through it.
                if (ZENVELOR.WPFControls.View.SELLARIOMessageBox.ShowYesNo("Remove Shared Parameters?", message2, "Remove", "Cancel"))
                {
                    RevitParamHelper.RemoveSharedParametersFromModel(document, params2Del);
                }
                transaction.CommitTransaction();

            }
            catch (Exception e)
            {
                // Errors are shown to the user, and the command still returns Succeeded below, as
                // it does on every path.
                MessageBox.Show(e.Message);
            }
            finally
            {
                transaction?.Dispose();
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }

    /// <summary>
    /// Serializes all registered rooms and windows with protobuf to a file in the document's job
    /// folder.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual), RegenerationAttribute(RegenerationOption.Manual)]
    public class ExportRoomsWindows : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            IConnectionDal transaction = null;
            try
            {
                var uiBase = RevitCommand.InitilizeUiBase(commandData);
                transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                List<Room> rooms = null;
                List<Window> windows = null;

                rooms = uiBase.RoomBll.GetAll();
                windows = uiBase.WindowBll.GetAll();
                // Fails only when both lists have no elements; the early return leaves the
                // transaction uncommitted before the finally block disposes it.
                if (rooms.HasNoElement() && windows.HasNoElement())
                {
                    return Autodesk.Revit.UI.Result.Failed;
                }

                foreach (var room in rooms)
                {
                    // Each room is set to the SE calculation type before GetWindows is called with
                    // the open transaction, so the exported rooms carry that type.
                    room.CalculationType =  CalculationType.SE;
                    uiBase.RoomBll.GetWindows(room, transaction);
                }

                var serviceDetails = new ServiceDetails()
                { 
                    Rooms = rooms, 
                    Windows = windows
                };

                // The file name is fixed, so every export writes to the same path in the job
                // folder.
                var file2Report = Path.Combine(uiBase.EntityBll.DocumentJobFolder, "registeredEntities.ent");
                ProtoBufHelper.Serialize(serviceDetails, file2Report);
                transaction.CommitTransaction();
                // The counts guard against null lists, reporting 0 for either one that has no
                // elements.
                MessageBox.Show($"{(serviceDetails.Rooms.HasElement() ? serviceDetails.Rooms.Count : 0)} Rooms and {(serviceDetails.Windows.HasElement() ? serviceDetails.Windows.Count : 0)} Windows have been exported to \n\n{file2Report}.");
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                transaction?.Dispose();
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
    /// <summary>
    /// Inserts glazed, below-glazing and above-glazing faces for windows reached through selected
    /// rooms or selected windows, or deletes those faces and their area text notes.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual), RegenerationAttribute(RegenerationOption.Manual)]
    public class WindowBelowAreaFace : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            IConnectionDal transaction = null;
            try
            {
                var uiBase = RevitCommand.InitilizeUiBase(commandData);

                transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                var options = uiBase.EntityBll.GetUserOptions("Select one of the options.", new[] { "Insert Adf Glazed Faces", "Delete Inserted Faces" });
                if (options.StartsWith("d"))
                {
                    // The three face names live in Generic Models and the three area names in Text
                    // Notes, so each list is deleted in its own category.
                    var names = new List<string>() { "SELLARIO_GlazingFace", "SELLARIO_BelowGlazingFace", "SELLARIO_AboveGlazingFace" };
                    var txts = new List<string>() { "SELLARIO_GlazingArea", "SELLARIO_BelowGlazingArea", "SELLARIO_AboveGlazingArea" };
                    uiBase.EntityBll.DeleteEntitiesByNames(names, true, "Generic Models");
                    uiBase.EntityBll.DeleteEntitiesByNames(txts, true, "Text Notes");
                }
                else
                {
                    // A leading "r" works from rooms; any other answer works from windows.
                    if (uiBase.EntityBll.GetUserOptions("Select.", new[] {"Rooms", "Windows"}).StartsWith("r"))
                    {
                        var rooms = uiBase.RoomBll.GetFromCommand("Select rooms", false, false);
                        if (rooms.HasNoElement())
                        {
                            // Returning here leaves the transaction uncommitted; the finally block
                            // only disposes it.
                            return Autodesk.Revit.UI.Result.Failed;
                        }

                        foreach (var room in rooms)
                        {

                            room.CalculationType = CalculationType.SE;
                            // After GetWindows runs for the room, room.Windows is walked and each
                            // window gets faces at the room's CalculationHeight.
                            uiBase.RoomBll.GetWindows(room, transaction);
                            foreach (var win in room.Windows)
                            {
                                uiBase.WindowBll.AddGlazingFaces(win, room.CalculationHeight);
                            }
                        }
                    }
                    else
                    {
                        var windows = uiBase.WindowBll.GetFromCommand("Select windows", false);
                        if (windows.HasNoElement())
                        {
                            return Autodesk.Revit.UI.Result.Failed;
                        }
                        // SetRoom receives the room logic and the open transaction before each
                        // window's Room is read; windows whose Room is still null are skipped and
                        // get no faces.
                        uiBase.WindowBll.SetRoom(uiBase.RoomBll, windows, transaction, true);
                        foreach (var win in windows)
                        {
                            if (win.Room != null)
                            {
                                // Setting SE on the window's room before AddGlazingFaces matches
                                // the rooms path, which also sets SE before working with each
                                // room.
                                win.Room.CalculationType = CalculationType.SE;

                                uiBase.WindowBll.AddGlazingFaces(win, win.Room.CalculationHeight);
                            }
                        }
                    }

                }

                transaction.CommitTransaction();

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                transaction?.Dispose();
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }

    }
    /// <summary>
    /// Switches the active view to the host level floor plan of a selected registered room, window
    /// or amenity.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual), RegenerationAttribute(RegenerationOption.Manual)]
    public class OpenHostLevelFloorPlanView : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            IConnectionDal transaction = null;
            try
            {
                var uiDoc = commandData.Application.ActiveUIDocument;

                var uiBase = RevitCommand.InitilizeUiBase(commandData);

                // The transaction is created but never started or committed, because the command
                // only changes the active view; finally disposes it.
                transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;

                var valueToHilight = uiBase.EntityBll.GetUserOptions("Select.", new[] { "Room", "Window", "Amenity" });


                var selText = "Please select a " + valueToHilight;

                // "r" picks rooms and "w" picks windows; any other answer falls through to
                // amenities.
                if (valueToHilight.StartsWith("r"))
                {
                    // Rooms are picked with two true flags, while windows and amenities below pass
                    // a single false.
                    var room = uiBase.RoomBll.GetSingleFromCommand(selText, true, true);
                    // A null pick ends the command as a success after telling the user when a view
                    // can be shown.
                    if (room is null)
                    {
                        MessageBox.Show($"Host level floor plan view can be shown for registered room in an instance with plan view created.");
                        return Autodesk.Revit.UI.Result.Succeeded;
                    }

                    var view = uiBase.EntityBll.GetViewForEntity(room);
                    if (view is null)
                    {
                        // For a room from a linked model the message says the plan view must
                        // exist; for a host room it names the room's UniqueId.
                        MessageBox.Show(room.IsFromLinkedModel
                            ? "Host level floor plan view can be shown only instances with plan view created"
                            : $"Host level floor plan view could not be found for {room.UniqueId}");
                    }
                    else
                    {
                        // The view is activated only when its native object is a Revit View; any
                        // other native object leaves the active view unchanged with no message.
                        if (view.NativeObject is Autodesk.Revit.DB.View revitView)
                        {
                            uiDoc.ActiveView = revitView;
                        }
                    }
                }
                else if (valueToHilight.StartsWith("w"))
                {
                    // Same flow as the room branch: pick, look up the view, then show a message or
                    // activate the view.
                    var window = uiBase.WindowBll.GetSingleFromCommand(selText, false);
                    if (window is null)
                    {
                        MessageBox.Show($"Host level floor plan view can be shown for registered Window in an instance with plan view created.");
                        return Autodesk.Revit.UI.Result.Succeeded;
                    }
                    var view = uiBase.EntityBll.GetViewForEntity(window);
                    if (view is null)
                    {
                        MessageBox.Show(window.IsFromLinkedModel
                            ? "Host level floor plan view can be shown only instances with plan view created"
                            : $"Host level floor plan view could not be found for {window.UniqueId}");
                    }
                    else
                    {
                        if (view.NativeObject is Autodesk.Revit.DB.View revitView)
                        {
                            uiDoc.ActiveView = revitView;
                        }
                    }
                }
                else
                {
                    // Same flow again, for amenities.
                    var amenity = uiBase.AmenityBll.GetSingleFromCommand(selText, false);
                    if (amenity is null)
                    {
                        MessageBox.Show($"Host level floor plan view can be shown for registerd amenity in an instance with plan view created.");
                        return Autodesk.Revit.UI.Result.Succeeded;
                    }
                    var view = uiBase.EntityBll.GetViewForEntity(amenity);
                    if (view is null)
                    {
                        MessageBox.Show(amenity.IsFromLinkedModel
                            ? "Host level floor plan view can be shown only instances with plan view created"
                            : $"Host level floor plan view could not be found for {amenity.UniqueId}");
                    }
                    else
                    {
                        if (view.NativeObject is Autodesk.Revit.DB.View revitView)
                        {
                            uiDoc.ActiveView = revitView;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                transaction?.Dispose();
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }

    /// <summary>
    /// Opens a WPF window for creating plan views, given the document's floor plan view family
    /// types.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual), RegenerationAttribute(RegenerationOption.Manual)]
    public class CreateLinkedModelPlanViews : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            // This name identifies the WPF window both for the open check and when showing it.
            var viewNameToFind = "CreateLinkedModelPlanView";
            var commandName = "CreateLinkedModelPlanViews";
            try
            {
                ZENVELORBase uiBase = RevitCommand.InitilizeUiBase(commandData);
                // Initialization problems end the command as a success without opening the window.
                if (FormHelper.HasInitializeError(uiBase, commandName))
                {
                    return Autodesk.Revit.UI.Result.Succeeded;
                }

                // When a window with this name is already open, the command returns without
                // opening another.
                if (UIHelper.IsWPFWindowOpen(viewNameToFind, true)) return Autodesk.Revit.UI.Result.Succeeded;

                var uiDoc = commandData.Application.ActiveUIDocument;

                // Collects every ViewFamilyType in the document and keeps only those of the
                // FloorPlan family for the view model.
                var all = new FilteredElementCollector(uiDoc.Document).WherePasses(new ElementClassFilter(typeof(ViewFamilyType))).Cast<ViewFamilyType>();
                var vfts = all.Where(e => (e.ViewFamily == ViewFamily.FloorPlan)).ToList();
                RevitCommand.ShowWpfWindow(new View.CreatePlanView(new ViewModel.CreateLinkedPlanViewVM(vfts, uiDoc, uiBase), viewNameToFind), viewNameToFind);
                return Autodesk.Revit.UI.Result.Succeeded;

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return Autodesk.Revit.UI.Result.Failed;
            }
        }
    }
}
