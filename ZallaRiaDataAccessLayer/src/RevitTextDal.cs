/*
 * Writes calculation labels into the Revit document as text notes or element tags, reads them back
 * and rewrites them. Insert and Update route each Text by its Tag. A ComputableEntity from a
 * linked model, or any Amenity, gets text notes whose content begins with the entity name. A host
 * room or window gets one tag per view, with the label held in the element's SELLARIO_ResultLabel
 * parameter. A Text with no entity becomes a plain note. GetViewForLabel returns a list of views
 * and a "Ref-" key; the insert paths read NativeViewObject as either a single View or such a list.
 * Multi-view inserts keep the first created id on txt.Id and the others, keyed by view, on
 * txt.Id.NativeObject.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using BridaNex;
using static BridaNex.Helper;
using ZallaRia.DataAccessLayer.Wrapper;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Room = DrasaVan.DataAccessLayer.Framework.Room;
using View = Autodesk.Revit.DB.View;

namespace ZallaRia.DataAccessLayer
{
    internal partial class RevitTextDal : RevitEntityDal, ITextDal
    {
        /// <summary>
        /// Calculation types offered for result texts. SupportedResultTextCalcTypes returns this
        /// same list instance, not a copy.
        /// </summary>
        private List<CalculationType> supportedResultTextCalcTypes = new List<CalculationType>
        {
            CalculationType.RoomSummation, CalculationType.RoomSline, CalculationType.AssignUserRoom, CalculationType.UserRoomArea,
            CalculationType.AssignParameter, CalculationType.AssignArbVariable,CalculationType.PColourGrid,CalculationType.GetToDoTextArea,
            CalculationType.CalculatePerimeterWindowLength
        };

        /// <summary>
        /// Window labels support only these three types. RevealDepth and RevealArea also appear in
        /// the room label list below.
        /// </summary>
        private List<CalculationType> supportedWindowLabelCalcTypes = new List<CalculationType>
        {
            CalculationType.ApertureArea, CalculationType.RevealDepth, CalculationType.RevealArea
        };

        /// <summary>
        /// Room label types. The list repeats RoomSummation, RoomSline and several others from the
        /// result-text list, and shares RevealDepth and RevealArea with the window list.
        /// </summary>
        private List<CalculationType> supportedRoomLabelCalcTypes = new List<CalculationType>
        {
            CalculationType.RevealDepth, CalculationType.RoomArea, CalculationType.RoomSummation, CalculationType.RoomSline,CalculationType.CalculatePerimeterLength,CalculationType.AssignUserRoom,CalculationType.UserRoomArea,CalculationType.AssignArbVariable,CalculationType.RevealArea,CalculationType.CalculatePerimeterWindowLength,CalculationType.PColourGrid,CalculationType.GetToDoTextArea
        };

        public RevitTextDal() : base()
        {
            // base() runs before this body, so whatever the base constructor assigns to document
            // and roomSchemaGuid is in place when the room wrapper is built.
            wrapper = new DataAccessLayer.Wrapper.WrapRoom(document, roomSchemaGuid);
        }

        /// <summary>
        /// The vertical tab character U+000B separates the lines that InsertResultText and
        /// UpdateResultText join: entity name, room type, then content.
        /// </summary>
        public string NewLine => "\u000B";

        /// <summary>
        /// Colour codes have no effect here: the text comes back unchanged and colorCodeIndex is
        /// ignored.
        /// </summary>
        public string ColourText(string text, int colorCodeIndex)
        {
            return text;
        }

        public List<CalculationType> SupportedResultTextCalcTypes => supportedResultTextCalcTypes;

        public List<CalculationType> SupportedWindowLabelCalcTypes => supportedWindowLabelCalcTypes;

        public List<CalculationType> SupportedRoomLabelCalcTypes => supportedRoomLabelCalcTypes;

        /// <summary>
        /// Returns true for every entity type; entityType is not read.
        /// </summary>
        public bool CombineAnnotativeLabels(EntityType entityType)
        {
            return true;
        }

        /// <summary>
        /// The first text's Tag decides the route for the whole batch. With an entity, each text is
        /// sent to the note or tag path using the first entity's linked and Amenity flags, even if
        /// later texts carry other tags. The results of those per-text calls are discarded, so the
        /// method returns true unless something throws.
        /// </summary>
        public bool Insert(List<Text> texts, IConnectionDal conn)
        {
            try
            {
                // FirstOrDefault together with the ?. below makes an empty list or a null first
                // item fall through to InsertTexts.
                var firstText = texts.FirstOrDefault();
                ComputableEntity entity = null;
                if (firstText?.Tag is ComputableEntity firstEntity && firstEntity != null)
                {
                    entity = firstEntity;
                }

                if (entity != null)
                {
                    foreach (Text txt in texts)
                    {
                        // Linked-model entities and amenities get text notes; host rooms and
                        // windows get tags that show their SELLARIO_ResultLabel parameter.
                        if (entity.IsFromLinkedModel || entity is Amenity)
                        {
                            InsertResultText(txt);
                        }
                        else
                        {
                            InsertResultTag(txt);
                        }
                    }
                }
                else
                {
                    // For an empty list, InsertTexts dereferences a null first item and throws.
                    // That exception is rethrown and lands in the catch below, which returns
                    // false.
                    InsertTexts(texts);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one rethrown by InsertTexts, is passed to
                // HandleException and then reported as false.
                HandleException(ex, false);
                return false;
            }
        }

        /// <summary>
        /// Uses the same routing as the batch overload, but for one text at a time, and it returns
        /// the chosen path's result. conn is not used. Exceptions become false without going
        /// through HandleException.
        /// </summary>
        public bool Insert(Text txt, IConnectionDal conn = null)
        {
            try
            {
                if (txt.Tag is ComputableEntity entity && entity != null)
                {
                    if (entity.IsFromLinkedModel || entity is Amenity)
                    {
                        return InsertResultText(txt);
                    }
                    else
                    {
                        return InsertResultTag(txt);
                    }
                }
                else
                {
                    return InsertText(txt);
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// The view and the text note type are both taken from the first text and used for the
        /// whole batch. Each text supplies only its own location, content and alignment.
        /// </summary>
        private bool InsertTexts(List<Text> texts)
        {
            try
            {
                var first = texts.FirstOrDefault();
                // View lookup order: NativeViewObject as a single View, then the first View inside
                // an IList, then the default 3D view. If all three fail, nothing is created and
                // the method returns false.
                View view = first.NativeViewObject as View;
                IList objectList;
                if (view == null)
                {
                    objectList = first.NativeViewObject as IList;
                    if (objectList != null && objectList.Count > 0)
                    {
                        view = objectList.OfType<View>().FirstOrDefault();
                    }
                }

                if (view == null)
                {
                    view = RevitHelper.GetDefault3dView(document, true);
                }

                if (view == null)
                {
                    return false;
                }

                int viewScale = view.Scale;
                string familyName = $"{first.LayerName}";
                // The note type is looked up from the first text's layer name, height and font,
                // together with the scale of the chosen view.
                ElementId familyTypeId = this.GetTextNoteFamily(familyName, first.Height, first.Font, viewScale);
                TextNoteOptions textOptions = new TextNoteOptions
                {
                    TypeId = familyTypeId,
                    Rotation = first.Rotation
                };
                // Texts with blank content are skipped. They keep whatever Id they already had,
                // and the method still returns true.
                foreach (var text in texts)
                {
                    if (!string.IsNullOrWhiteSpace(text.Content))
                    {
                        TextNote note = TextNote.Create(document, view.Id, text.Location.ToLocal(), text.Content, textOptions);
                        note.HorizontalAlignment = RevitHelper.ParseHorizontalContentAlignment(text.Allignment);
                        // The new note's id is written back to the Text, so SelectBy and
                        // UpdateText can find this note later.
                        text.Id = note.Id.WrapId();
                    }
                }

                return true;
            }
            catch (Exception)
            {
                // Rethrows, so the Insert overload that called this method is the one that turns
                // the failure into false.
                throw;
            }
        }

        /// <summary>
        /// Single-text form of InsertTexts, with the same view fallback order. A blank content
        /// returns false before any note or note type is created.
        /// </summary>
        private bool InsertText(Text txt)
        {
            View view = txt.NativeViewObject as View;
            IList objectList;
            if (view == null)
            {
                objectList = txt.NativeViewObject as IList;
                if (objectList != null && objectList.Count > 0)
                {
                    view = objectList.OfType<View>().FirstOrDefault();
                }
            }

            if (view == null)
            {
                view = RevitHelper.GetDefault3dView(document, true);
            }

            if (view == null || string.IsNullOrWhiteSpace(txt.Content))
            {
                return false;
            }

            int viewScale = view.Scale;
            string familyName = $"{txt.LayerName}";
            ElementId familyTypeId = this.GetTextNoteFamily(familyName, txt.Height, txt.Font, viewScale);
            TextNoteOptions textOptions = new TextNoteOptions
            {
                TypeId = familyTypeId,
                Rotation = txt.Rotation
            };
            TextNote note = TextNote.Create(document, view.Id, txt.Location.ToLocal(), txt.Content, textOptions);
            note.HorizontalAlignment = RevitHelper.ParseHorizontalContentAlignment(txt.Allignment);
            // Stores the created note's id on the Text for later UpdateText and SelectBy calls.
            txt.Id = note.Id.WrapId();
            return true;
        }

        /// <summary>
        /// Creates one tag per target view for a host room or window. The label itself is stored in
        /// the element's SELLARIO_ResultLabel parameter, which the tag shows.
        /// </summary>
        private bool InsertResultTag(Text txt)
        {
            // NativeViewObject may be an IList, such as the object list from GetViewForLabel, or a
            // single View. Both forms end up in the views list.
            List<View> views = new List<View>();
            IList objectList = txt.NativeViewObject as IList;
            if (objectList != null)
            {
                foreach (var obj in objectList)
                {
                    // Items that are not Views are left out, as in the text path.
                    if (obj is View view)
                    {
                        views.Add(view);
                    }
                }
            }
            else
            {
                View view = txt.NativeViewObject as View;
                if (view != null)
                {
                    views.Add(view);
                }
            }

            ComputableEntity entity = txt.Tag as ComputableEntity;
            // No usable view, or a Tag that is not a ComputableEntity, returns false before the
            // document is touched.
            if (views.HasNoElement() || entity == null)
            {
                return false;
            }

            // The wrapped entity id is turned back into a Revit ElementId. A null id, or an
            // element that no longer exists, returns false.
            ElementId sourceId = RevitHelper.ReloadId(entity.Id);
            if (sourceId == null)
            {
                return false;
            }

            Element sourceElement = document.GetElement(sourceId);
            if (sourceElement == null)
            {
                return false;
            }

            ElementId tagId = null;
            // Every tag is placed at the same point, converted once with ToLocal.
            XYZ location = txt.Location.ToLocal();
            List<ID> refTextsId = new List<ID>();
            Dictionary<string, ID> refTextsIdWithKey = new Dictionary<string, ID>();
            foreach (var view in views)
            {
                // A Revit Room gets a room tag. Any other element is treated as a window and
                // tagged using the text's normal.
                if (sourceElement is Autodesk.Revit.DB.Architecture.Room)
                {
                    tagId = DataAccessLayer.RevitTagHelper.CreateRoomTag(document, view, sourceElement.Id, location);
                }
                else
                {
                    tagId = RevitTagHelper.CreateWindowTag(document, sourceElement, location, txt.Normal.ToLocal(), view);
                }

                // The replacement is applied on every pass and writes the same value each time,
                // since "PSH" contains no "APSH". Example: "APSH 2.5" becomes "PSH 2.5" on the
                // first view, and later views leave it unchanged.
                txt.Content = txt.Content.Replace("APSH", "PSH");
                RevitParamHelper.SetParameterForElement(sourceElement, "SELLARIO_ResultLabel", txt.Content);
                var tagWrapId = tagId.WrapId();
                refTextsId.Add(tagWrapId);
                // The key is "Ref-" plus the view's id as a long. Example: view id 12345 gives
                // "Ref-12345". If a view appears twice, the indexer keeps only the last tag made
                // for it.
                var viewLightVersion = RevitVersionHandler.GetElementIdAsLongValue(view.Id);
                var key = $"Ref-{viewLightVersion}";
                refTextsIdWithKey[key] = tagWrapId;
            }

            // txt.Id becomes the first tag. With two or more keys, the entry enumerated first is
            // dropped and the rest go on NativeObject. Example: views 100 and 200 give txt.Id set
            // to the tag in 100, and NativeObject holding {"Ref-200": tag in 200}. With a single
            // view, NativeObject is not set.
            txt.Id = refTextsId.FirstOrDefault();
            if (refTextsIdWithKey.Count > 1)
            {
                refTextsIdWithKey.Remove(refTextsIdWithKey.First().Key);
                txt.Id.NativeObject = refTextsIdWithKey;
            }

            return true;
        }

        /// <summary>
        /// Creates one text note per view for linked-model entities and amenities. Each note's
        /// content is prefixed with the entity name and, for rooms, the room type.
        /// </summary>
        private bool InsertResultText(Text txt)
        {
            List<View> views = new List<View>();
            IList objectList = txt.NativeViewObject as IList;
            if (objectList != null)
            {
                foreach (var obj in objectList)
                {
                    if (obj is View view)
                    {
                        views.Add(view);
                    }
                }
            }
            else
            {
                View view = txt.NativeViewObject as View;
                if (view != null)
                {
                    views.Add(view);
                }
            }

            // As in the tag path, non-View items are filtered out and an empty view list stops
            // here.
            if (views.HasNoElement())
            {
                return false;
            }

            // A Tag that is not a ComputableEntity cannot name its source element and returns
            // false.
            ComputableEntity entity = txt.Tag as ComputableEntity;
            if (entity == null)
            {
                return false;
            }

            ElementId sourceId = RevitHelper.ReloadId(entity.Id);
            if (sourceId == null)
            {
                return false;
            }

            Element sourceElement = null;
            string extraInfo = "";
            // typeName stays "_Result" only when no branch below matches. In that case
            // sourceElement stays null and the method returns false.
            string typeName = "_Result";
            // Amenity is checked first, so a linked amenity is resolved through the amenity
            // dictionary, not through the room or window one. A host room or window that is not an
            // amenity matches no branch here and returns false below.
            if (entity.IsFromLinkedModel || entity is Amenity)
            {
                Amenity amenity = entity as Amenity;
                if (amenity != null)
                {
                    typeName = "Amenity_Result";
                    // The element is found by its id inside its linked model, using the dictionary
                    // kept for this entity type.
                    sourceElement = GetComputableEntityElement(sourceId, amenity.LinkedModelId, linkedModelAmenitiesById);
                }
                else
                {
                    Room room = entity as Room;
                    if (room != null)
                    {
                        typeName = "Room_Result";
                        // Only rooms add a second line, holding their RoomType followed by
                        // NewLine.
                        extraInfo = $"{room.RoomType}{this.NewLine}";
                        sourceElement = GetComputableEntityElement(sourceId, room.LinkedModelId, linkedModelRoomsById);
                    }
                    else
                    {
                        Window window = entity as Window;
                        if (window != null)
                        {
                            typeName = "Window_Result";
                            sourceElement = GetComputableEntityElement(sourceId, window.LinkedModelId, linkedModelWindowsById);
                        }
                    }
                }
            }

            if (sourceElement == null)
            {
                return false;
            }

            // Amenity content keeps "APSH" as written; rooms and windows have it replaced by
            // "PSH".
            if (!(entity is Amenity))
            {
                txt.Content = txt.Content.Replace("APSH", "PSH");
            }

            // Example: a room named "Kitchen" of type "Living" with content "12.5" becomes
            // "Kitchen", NewLine, "Living", NewLine, "12.5". txt.Content itself is overwritten
            // with this joined text.
            txt.Content = $"{entity.Name}{this.NewLine}{extraInfo}{txt.Content}";
            // The scale of the first view alone picks the note type that is used in every view.
            int viewScale = views[0].Scale;
            // Example: an amenity gives the family name SELLARIO_Amenity_ResultLabel.
            string familyName = $"SELLARIO_{typeName}Label";
            // Example: an amenity gives the family name SELLARIO_Amenity_ResultLabel; a room gives
            // SELLARIO_Room_ResultLabel.
            ElementId familyTypeId = this.GetTextNoteFamily(familyName, txt.Height, txt.Font, viewScale);
            TextNoteOptions textOptions = new TextNoteOptions
            {
                TypeId = familyTypeId,
                Rotation = txt.Rotation
            };
            List<ID> refTextsId = new List<ID>();
            Dictionary<string, ID> refTextsIdWithKey = new Dictionary<string, ID>();
            // Each view gets its own note with identical content, location and options.
            foreach (var view in views)
            {
                TextNote note = TextNote.Create(document, view.Id, txt.Location.ToLocal(), txt.Content, textOptions);
                note.HorizontalAlignment = RevitHelper.ParseHorizontalContentAlignment(txt.Allignment);
                var noteWrapId = note.Id.WrapId();
                refTextsId.Add(noteWrapId);
                var viewLightVersion = RevitVersionHandler.GetElementIdAsLongValue(view.Id);
                var key = $"Ref-{viewLightVersion}";
                refTextsIdWithKey[key] = noteWrapId;
            }

            // Records ids the same way as InsertResultTag: txt.Id is the first note, and the notes
            // for the other views are keyed "Ref-<view id>" on NativeObject.
            txt.Id = refTextsId.FirstOrDefault();
            if (refTextsIdWithKey.Count > 1)
            {
                refTextsIdWithKey.Remove(refTextsIdWithKey.First().Key);
                txt.Id.NativeObject = refTextsIdWithKey;
            }

            return true;
        }

        /// <summary>
        /// Builds the list of views a label should be placed in and sets key to "Ref-&lt;active
        /// view id&gt;" whenever the active view is chosen. viewType House asks for the active view
        /// where the entity lies on its level. viewType Other asks for the entity's own plan views.
        /// </summary>
        public object GetViewForLabel(ComputableEntity entity, BridaNex.Helper.View viewType, ref string key)
        {
            List<View> views = new List<View>();
            // The active view is read once. Every House check below compares against it.
            View activeView = document.ActiveView;
            List<object> objectList = new List<object>();
            Autodesk.Revit.DB.Architecture.Room room = null;
            XYZ overridePoint = null;
            // For amenities, the element centre is kept in overridePoint and reused for the
            // elevation test further down.
            if (entity is Amenity amenity)
            {
                ElementId amenityId = RevitHelper.ReloadId(amenity.Id);
                if (amenityId != null)
                {
                    Element amenityElement = this.GetComputableEntityElement(amenityId, amenity.LinkedModelId, linkedModelAmenitiesById);
                    overridePoint = RevitHelper.GetElementCentreLight(amenityElement);
                    MBSView sellarioView = GetViewForEntity(amenity);
                    // A linked amenity uses its stored view when one exists. Otherwise it uses the
                    // floor plan of the host level that contains its centre.
                    if (entity.IsFromLinkedModel)
                    {
                        if (sellarioView != null)
                        {
                            views.Add(sellarioView.NativeObject as View);
                        }
                        else
                        {
                            // When a linked-model transform is found, it is applied to the centre
                            // before the level lookup in the host document. Without one, the
                            // centre is used as it is.
                            Transform SpotLinkTransform2 = GetLinkedModelTransform(amenityElement, entity.LinkedModelId, EntityType.Amenity);
                            var testPoint = SpotLinkTransform2 == null ? overridePoint : SpotLinkTransform2.OfPoint(overridePoint);
                            string testLevel = RevitHelper.GetLevelForPoint(document, testPoint);
                            View testView = RevitHelper.GetFloorPlanViewFromLevelName(document, testLevel);
                            views.Add(testView);
                        }
                    }
                    else
                    {
                        // A host amenity uses its stored view, or else every floor plan of its
                        // FloorName level.
                        views = GetViewFromHostModel(document, sellarioView, entity.FloorName);
                    }
                }
            }
            else if (entity is Window window)
            {
                // Windows follow the same steps as amenities, using the window dictionary and
                // transform.
                ElementId windowId = RevitHelper.ReloadId(window.Id);
                if (windowId != null)
                {
                    Element windowElement = this.GetComputableEntityElement(windowId, window.LinkedModelId, linkedModelWindowsById);
                    overridePoint = RevitHelper.GetElementCentreLight(windowElement);
                    MBSView sellarioView = GetViewForEntity(window);
                    if (window.IsFromLinkedModel)
                    {
                        if (sellarioView != null)
                        {
                            views.Add(sellarioView.NativeObject as View);
                        }
                        else
                        {
                            Transform SpotLinkTransform2 = GetLinkedModelTransform(windowElement, entity.LinkedModelId, EntityType.Window);
                            var testPoint = SpotLinkTransform2 == null ? overridePoint : SpotLinkTransform2.OfPoint(overridePoint);
                            string testLevel = RevitHelper.GetLevelForPoint(document, testPoint);
                            View testView = RevitHelper.GetFloorPlanViewFromLevelName(document, testLevel);
                            views.Add(testView);
                        }
                    }
                    else
                    {
                        views = GetViewFromHostModel(document, sellarioView, entity.FloorName);
                    }
                }
            }
            else if (entity is Room)
            {
                // Rooms need a resolved Room element with a LevelId. The room variable is kept for
                // the elevation test further down.
                ElementId roomId = RevitHelper.ReloadId(entity.Id);
                if (roomId != null)
                {
                    room = this.GetComputableEntityElement(roomId, entity.LinkedModelId, linkedModelRoomsById) as Autodesk.Revit.DB.Architecture.Room;
                    if (room != null && room.LevelId != null)
                    {
                        string levelName = RevitRoomHelper.GetRoomLevelName(room);
                        MBSView sellarioView = GetViewForEntity(entity);
                        if (entity.IsFromLinkedModel)
                        {
                            if (sellarioView != null)
                            {
                                views.Add(sellarioView.NativeObject as View);
                            }
                            else
                            {
                                // A linked room with no LocationPoint adds no view, which leaves
                                // the list empty.
                                LocationPoint locPoint = room.Location as LocationPoint;
                                if (locPoint != null)
                                {
                                    Transform transform = GetLinkedModelTransform(room, entity.LinkedModelId, EntityType.Room);
                                    XYZ testPoint = transform == null ? locPoint.Point : transform.OfPoint(locPoint.Point);
                                    string testLevel = RevitHelper.GetLevelForPoint(document, testPoint);
                                    View testView = RevitHelper.GetFloorPlanViewFromLevelName(document, testLevel);
                                    views.Add(testView);
                                }
                            }
                        }
                        else
                        {
                            // A host room looks up plans of its own level name, in the room's
                            // document.
                            views = GetViewFromHostModel(room.Document, sellarioView, levelName);
                        }
                    }
                }
            }

            // With Other requested and no view found, the active view alone is returned, viewType
            // becomes House and key is set from the active view's id.
            if (viewType == BridaNex.Helper.View.Other && views.HasNoElement())
            {
                viewType = BridaNex.Helper.View.House;
                var viewLightVersion = RevitVersionHandler.GetElementIdAsLongValue(activeView.Id);
                key = $"Ref-{viewLightVersion}";
                objectList.Add(activeView);
                return objectList;
            }

            // Read once before the loop. Once viewType turns Other it stays Other for every later
            // view, because only the House branch can set it back to House.
            bool isViewHouseRich = viewType == BridaNex.Helper.View.House;
            foreach (View view in views)
            {
                // Under House, a target view whose name differs from the active view's turns the
                // request into Other.
                if (isViewHouseRich && activeView.Name != view?.Name)
                {
                    viewType = BridaNex.Helper.View.Other;
                }
                if (viewType == BridaNex.Helper.View.House)
                {
                    // The House test is reached when the active view is an unlocked 3D view, is
                    // this same view, is a sheet, or sits on a different level. Any other active
                    // view keeps House and gets the label.
                    if (
                        (activeView.ViewType == ViewType.ThreeD && !((View3D)activeView).HasBeenLocked()) ||
                        (view != null && activeView.Id == view.Id) ||
                        activeView.ViewType == ViewType.DrawingSheet ||
                        (view != null && activeView.GenLevel?.Id != view.GenLevel.Id))
                    {
                        // A 3D view or sheet has no GenLevel, so the ?. gives null. That null
                        // differs from the view's level id, so such views take the elevation test
                        // below.
                        if (activeView.GenLevel?.Id != view.GenLevel.Id)
                        {
                            if ((entity is Room) && room != null && room.Level != null)
                            {
                                XYZ roomPoint = (room.Location as LocationPoint)?.Point;
                                // -1 means no view range was found. An active view that is not a
                                // ViewPlan has none, and falls to Other.
                                double planeOffset = -1;
                                double? levelElevation = activeView.GenLevel?.ProjectElevation;
                                PlanViewRange planViewRange = (activeView as ViewPlan)?.GetViewRange();
                                if (planViewRange != null)
                                {
                                    planeOffset = planViewRange.GetOffset(PlanViewPlane.CutPlane);
                                }

                                if (roomPoint != null && levelElevation != null && planeOffset != -1)
                                {
                                    // The room's point Z plus its BaseOffset must lie between the
                                    // level elevation and the elevation plus the cut plane offset.
                                    // Example: elevation 0, cut offset 4, Z 0, base offset 1 gives
                                    // 1, inside [0, 4], so House is kept.
                                    if (levelElevation <= roomPoint.Z + room.BaseOffset &&
                                        (levelElevation + planeOffset) >= roomPoint.Z + room.BaseOffset)
                                    {
                                        viewType = BridaNex.Helper.View.House;
                                    }
                                    else
                                    {
                                        viewType = BridaNex.Helper.View.Other;
                                    }
                                }
                                else
                                {
                                    viewType = BridaNex.Helper.View.Other;
                                }
                            }
                            else if ((entity is Window || entity is Amenity) && overridePoint != null)
                            {
                                double planeOffset = -1;
                                double? levelElevation = activeView.GenLevel?.ProjectElevation;
                                PlanViewRange planViewRange = (activeView as ViewPlan)?.GetViewRange();
                                if (planViewRange != null)
                                {
                                    planeOffset = planViewRange.GetOffset(PlanViewPlane.CutPlane);
                                }

                                if (levelElevation != null && planeOffset != -1)
                                {
                                    if (levelElevation <= overridePoint.Z &&
                                        (levelElevation + planeOffset) >= overridePoint.Z)
                                    {
                                        viewType = BridaNex.Helper.View.House;
                                    }
                                    else
                                    {
                                        viewType = BridaNex.Helper.View.Other;
                                    }
                                }
                                else
                                {
                                    viewType = BridaNex.Helper.View.Other;
                                }
                            }
                        }
                        else
                        {
                            // Reached when the active view sits on the same level: an unlocked 3D
                            // view, the target view itself, or a sheet on that level all give
                            // Other.
                            viewType = BridaNex.Helper.View.Other;
                        }
                    }
                }

                // Other adds the target view. House adds the active view and sets key, so the
                // active view can appear more than once and key reflects the last such pass.
                if (viewType == BridaNex.Helper.View.Other)
                {
                    objectList.Add(view);
                }
                else
                {
                    var viewLightVersion = RevitVersionHandler.GetElementIdAsLongValue(activeView.Id);
                    key = $"Ref-{viewLightVersion}";
                    objectList.Add(activeView);
                }
            }

            return objectList;
        }

        /// <summary>
        /// The views of a host entity: the plan view stored for it, or else every floor plan of
        /// its level.
        /// </summary>
        private List<View> GetViewFromHostModel(Document doc, MBSView sellarioView, string floorName)
        {
            if (sellarioView?.NativeObject is View view)
                return new List<View> { view };
            // A null result from the level lookup becomes an empty list, so callers can test it
            // with HasNoElement.
            return RevitHelper.GetAllFloorPlanViewFromLevelName(doc, floorName) ?? new List<View>();
        }

        public List<Text> SelectAll()
        {
            // Listing every text is not supported here.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads a stored label back by id. A missing element gives null, and so does any
        /// exception.
        /// </summary>
        public Text SelectBy(ID id, IConnectionDal conn)
        {
            try
            {
                ElementId textId = RevitHelper.ReloadId(id);
                if (textId == null)
                {
                    return null;
                }

                Text noteText = new Text();
                // Only text notes are read in full. Rotation is set to 0 rather than read from the
                // note, and the up direction stands in for the normal.
                if (document.GetElement(textId) is TextNote textNote)
                {
                    noteText = new Text
                    {
                        Content = textNote.Text,
                        Location = textNote.Coord.ToWorldPoint(),
                        Height = textNote.Height,
                        Normal = textNote.UpDirection.ToWorldVector(),
                        Annotative = AnnotativeStates.True,
                        Rotation = 0
                    };
                    noteText.Allignment = RevitHelper.GetContentAlignment(textNote.HorizontalAlignment, textNote.VerticalAlignment);
                    string transparentStateValue = RevitParamHelper.GetBuiltInParameterValue<string>(textNote, BuiltInParameter.TEXT_BACKGROUND, "");
                    // Transparency holds only when the TEXT_BACKGROUND value, upper-cased, equals
                    // "TBGR_TRANSPARENT". The "" default reads as not transparent.
                    noteText.IsTransparent = transparentStateValue != null && transparentStateValue.ToUpper() == "TBGR_TRANSPARENT";
                }
                else if (document.GetElement(textId) == null)
                {
                    return null;
                }

                noteText.Id = textId.WrapId();
                return noteText;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public List<Text> SelectBy(string buildingId, string floorId, string id)
        {
            // Lookup by building, floor and id is not supported here.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Rebuilds entity.Texts from entity.TextsId. Stored ids that no longer resolve are removed
        /// from TextsId, and dummy ids are skipped but kept.
        /// </summary>
        public void SelectEntityTexts(ComputableEntity entity, IConnectionDal conn)
        {
            if (entity.Texts == null)
            {
                entity.Texts = new Dictionary<string, Text>();
            }
            else
            {
                entity.Texts.Clear();
            }

            if (entity.TextsId.HasElement())
            {
                // The index loop with ElementAt allows entries to be removed during the walk.
                for (int i = 0; i < entity.TextsId.Count; ++i)
                {
                    var sellarioTextId = entity.TextsId.ElementAt(i);
                    if (!ID.IsDummyId(sellarioTextId.Value))
                    {
                        var sellarioText = SelectBy(sellarioTextId.Value, conn);
                        if (sellarioText != null)
                        {
                            // The stored label stands in the document already: a label run that does
                            // not rebuild it (another view's "Ref-" key) modifies it, not adds a copy.
                            sellarioText.CreateMode = OperationMode.Modify;
                            entity.Texts.Add(sellarioTextId.Key, sellarioText);
                        }
                        else
                        {
                            entity.TextsId.Remove(sellarioTextId.Key);
                            // Stepping back keeps the entry that moves into position i from being
                            // skipped. Example: with A, B and C where B is gone, B is removed at i
                            // = 1, i drops to 0, and ++i reads C at 1.
                            --i;
                        }
                    }
                }
            }
        }

        public void SetColor(List<Text> texts, System.Drawing.Color c)
        {
            // Colouring texts is not supported here.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Routes the same way as Insert: linked entities and amenities to notes, host rooms and
        /// windows to tags, texts without an entity to plain notes. Exceptions become false.
        /// </summary>
        public bool Update(Text txt, IConnectionDal conn)
        {
            try
            {
                if (txt.Tag is ComputableEntity entity && entity != null)
                {
                    if (entity.IsFromLinkedModel || entity is Amenity)
                    {
                        return UpdateResultText(txt);
                    }
                    else
                    {
                        return UpdateResultTag(txt);
                    }
                }
                else
                {
                    return UpdateText(txt);
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Rewrites the text of an existing plain note. Blank content, or an id that is not a text
        /// note, returns false.
        /// </summary>
        private bool UpdateText(Text txt)
        {
            if (string.IsNullOrWhiteSpace(txt.Content))
            {
                return false;
            }

            ElementId sourceId = RevitHelper.ReloadId(txt.Id);
            if (!(document.GetElement(sourceId) is TextNote textNote))
            {
                return false;
            }

            // The note's formatted text is fetched, its whole text replaced with txt.Content as
            // plain text, and written back.
            FormattedText formattedText = textNote.GetFormattedText();
            formattedText.SetPlainText(txt.Content);
            textNote.SetFormattedText(formattedText);

            return true;
        }

        private bool UpdateResultTag(Text txt)
        {
            // Only Room and Window entities have result tags. Any other Tag returns false.
            ComputableEntity entity = txt.Tag as ComputableEntity;
            Room room = entity as Room;
            Window window = entity as Window;
            if (room == null && window == null)
            {
                return false;
            }

            ElementId sourceId = RevitHelper.ReloadId(entity.Id);
            if (sourceId == null)
            {
                return false;
            }

            Element sourceElement = document.GetElement(sourceId);
            if (sourceElement == null)
            {
                return false;
            }

            // A stored tag is reused only when it still exists and still tags this source element.
            // Otherwise new tags are inserted.
            ElementId tagId = RevitHelper.ReloadId(txt.Id);
            Element tag = document.GetElement(tagId);
            bool tagExists = tag != null;
            if (tagExists)
            {
                var sourceElementLightVersion = RevitVersionHandler.GetElementIdAsLongValue(sourceId);
                if (entity is Room)
                {
                    var tagLight = tag as RoomTag;
                    // A room tag matches when its tagged local room id, as a long, equals the
                    // source id.
                    if (tagLight == null || sourceElementLightVersion != RevitVersionHandler.GetElementIdAsLongValue(tagLight.TaggedLocalRoomId))
                    {
                        tagExists = false;
                    }
                }
                else if (entity is Window)
                {
                    var tagLight = tag as IndependentTag;
                    // A window tag must be an IndependentTag whose tagged local element is the
                    // source element.
                    if (tagLight == null || !RevitVersionHandler.IsTaggedLocalElementIdSameAs(tagLight, sourceId))
                    {
                        tagExists = false;
                    }
                }
            }

            if (tagExists)
            {
                txt.Content = txt.Content.Replace("APSH", "PSH");
                // Only the parameter changes; the tag itself and its position stay as they are.
                // The replacement matches the one in InsertResultTag.
                RevitParamHelper.SetParameterForElement(sourceElement, "SELLARIO_ResultLabel", txt.Content);
            }
            else
            {
                // Falls back to creating tags in the text's NativeViewObject views. This replaces
                // txt.Id with the new first tag.
                return InsertResultTag(txt);
            }

            return true;
        }

        /// <summary>
        /// Rewrites the note at txt.Id. If that note is gone, a fresh set of notes is inserted
        /// through InsertResultText.
        /// </summary>
        private bool UpdateResultText(Text txt)
        {
            ComputableEntity entity = txt.Tag as ComputableEntity;
            if (entity == null)
            {
                return false;
            }

            ElementId sourceId = RevitHelper.ReloadId(entity.Id);
            if (sourceId == null)
            {
                return false;
            }

            ElementId noteId = RevitHelper.ReloadId(txt.Id);
            if (!(document.GetElement(noteId) is TextNote textNote))
            {
                // In this fallback, InsertResultText adds the name prefix itself, so the prefix is
                // not added twice here.
                return InsertResultText(txt);
            }

            if (!(entity is Amenity))
            {
                txt.Content = txt.Content.Replace("APSH", "PSH");
            }

            // Rooms keep their room type as a second line, as InsertResultText writes it.
            string extraInfo = !(entity is Amenity) && entity is Room room ? $"{room.RoomType}{this.NewLine}" : "";
            // Applies the same prefix as InsertResultText. Only the note at txt.Id is rewritten;
            // the notes for other views listed on txt.Id.NativeObject are not read here.
            txt.Content = $"{entity.Name}{this.NewLine}{extraInfo}{txt.Content}";
            textNote.Text = txt.Content;

            return true;
        }

        public void UpdateEntityTexts(ComputableEntity entity, IConnectionDal conn)
        {
            // Hands the work to UpdateSolidOrText with "text" as the kind.
            this.UpdateSolidOrText(entity, "text");
        }

        /// <summary>
        /// Only the Tag is set; the LabelDetails argument is not read. That Tag is what Insert and
        /// Update later use to choose a path.
        /// </summary>
        public void AddWindowInfo(Text refText, Window window, LabelDetails ld)
        {
            refText.Tag = window;
        }

        /// <summary>
        /// Tags the text with the room so Insert and Update route it as a room label. LabelDetails
        /// is not read.
        /// </summary>
        public void AddRoomInfo(Text refText, Room room, LabelDetails ld)
        {
            refText.Tag = room;
        }

        /// <summary>
        /// Tags the text with the amenity, which sends it to the text note path. LabelDetails is
        /// not read.
        /// </summary>
        public void AddAmenityInfo(Text refText, Amenity amenity, LabelDetails ld)
        {
            refText.Tag = amenity;
        }
    }
}
