/*
 * Creates, refreshes and removes the text labels attached to windows, rooms and amenities, and
 * saves them through a text data-access object. Each label set starts with a "Ref" text at the
 * entity's face centre. CreateResultLabels then adds one result per selected calculation type,
 * either appended to the Ref text or as its own text stacked below it by computed row heights. The
 * Create*Label methods walk the entity's Texts dictionary, insert, update or delete each text
 * according to its CreateMode, drop failed keys from both Texts and TextsId, and save the entity's
 * text references. Label settings are read per entity kind from a serialized file, and calculation
 * result objects and layer colours are cached on the instance until the Reset methods clear them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using SerializationHelper;

namespace DrasaVan.BusinessLayer
{
    public class TextBll : EntityBll
    {
        #region Private Properties and methods
        /// <summary>
        /// Set once in the constructor. Every insert, update, view lookup and text-reference save
        /// in this class goes through it.
        /// </summary>
        private ITextDal textDal;

        /// <summary>
        /// Cache of result builders keyed only by calculation type, filled lazily by
        /// GetCalcTypeResult.
        /// </summary>
        private Dictionary<CalculationType, CalculationResults> calcTypeResults;

        /// <summary>
        /// Builds the result object for a type on first request and reuses it afterwards. The
        /// regulation only matters on that first request, so a later call for the same type with a
        /// different regulation gets the cached object until ResetCalcTypeResultObjects runs.
        /// </summary>
        private CalculationResults GetCalcTypeResult(CalculationType calcType, Regulations reg)
        {
            if (!this.calcTypeResults.ContainsKey(calcType))
            {
                CalculationResults results = CalculationResults.GetInstance(calcType, reg, "meter");
                this.calcTypeResults.Add(calcType, results);
            }
            return this.calcTypeResults[calcType];
        }
      


        /// <summary>
        /// Empties the cache so the next request for each type is rebuilt with the regulation then
        /// passed.
        /// </summary>
        public void ResetCalcTypeResultObjects()
        {
            this.calcTypeResults.Clear();
        }

        /// <summary>
        /// Color.Empty marks a colour not yet read. GetLabelColor loads each one from settings on
        /// first use and keeps it.
        /// </summary>
        Color roomLabelColor = Color.Empty;
        Color windowLabelColor = Color.Empty;
        Color amenityLabelColor = Color.Empty;

        /// <summary>
        /// Forces GetLabelColor to read the colours from settings again on its next call.
        /// </summary>
        public void ResetLabelLayerColors()
        {
            this.roomLabelColor = Color.Empty;
            this.windowLabelColor = Color.Empty;
            this.amenityLabelColor = Color.Empty;
        }

        #endregion Private Properties and methods

        #region constructor

        public TextBll() : base(true)
        {
            // The result cache must exist before any label method runs, because GetCalcTypeResult
            // uses it without a null check.
            this.calcTypeResults = new Dictionary<CalculationType, CalculationResults>();
            this.textDal = DataLayerFactory.CreateDalInstance("Text") as ITextDal;
        }
        #endregion constructor

        /// <summary>
        /// These lists set which calculation types can get a row, and in what order, when passed to
        /// CreateResultLabels as orderedLegendCalcTypes.
        /// </summary>
        public List<CalculationType> SupportedResultTextCalcTypes
        {
            get { return this.textDal.SupportedResultTextCalcTypes; }
        }
        public List<CalculationType> SupportedWindowLabelCalcTypes
        {
            get { return this.textDal.SupportedWindowLabelCalcTypes; }
        }
        public List<CalculationType> SupportedRoomLabelCalcTypes
        {
            get { return this.textDal.SupportedRoomLabelCalcTypes; }
        }


        /// <summary>
        /// Each room is handled by DeleteLabel, so a failed text delete in one room is logged and
        /// does not stop the others.
        /// </summary>
        public void DeleteLabels(List<Room> rooms, IConnectionDal conn = null)
        {
            foreach (Room rom in rooms)
            {
                this.DeleteLabel(rom, conn);
            }
        }

        /// <summary>
        /// Returns at once when there is no entity, its face has no Id, or it has no stored text
        /// ids. Otherwise it deletes every text by its stored id.
        /// </summary>
        public void DeleteLabel(ComputableEntity entity, IConnectionDal conn = null)
        {
            if ((entity == null) || (entity.Face.Id == null) || entity.TextsId.HasNoElement())
            {
                //No label to delete
                return;
            }

            // Each delete is wrapped on its own, so one failure is logged and the remaining texts
            // are still deleted.
            foreach (var item in entity.TextsId)
            {
                string textKey = item.Key;
                try
                {
                    this.DeleteEntity(item.Value, conn);
                }
                catch (Exception ex)
                {
                    Logger.Log("Failed to delete "+ textKey + " label for entity " + entity.UniqueId + ". Error: "+ ex.Message);
                }
            }
            // Both dictionaries are cleared and saved even if some deletes failed. A text whose
            // delete failed then stays in the drawing with no reference held by the entity.
            entity.Texts.Clear();
            entity.TextsId.Clear();
            this.textDal.UpdateEntityTexts(entity, conn);
        }

        /// <summary>
        /// Builds or reuses the window's "Ref" text without saving it. The caller decides, through
        /// CreateMode, whether it is inserted or updated.
        /// </summary>
        private Text CreateWindowRefText(Window win, LabelDetails ld, IConnectionDal conn)
        {
            string layerName = win.LayerId + "_Window_Label";
            this.CreateLayer(layerName, this.GetLabelColor(win), false, false, false, conn);
            // The normal is copied before use, and only its angle and components are read
            // afterwards.
            Vector labelNormal = (Vector)win.Face.Normal.Clone();


            // Loads the window's stored texts first, so an existing Ref text is found and modified
            // rather than duplicated.
            this.GetEntityTexts(win, conn);
            
           
            
            // The key is passed by reference because the DAL may change it for the chosen view.
            // The rest of the method uses the returned key.
            string key = "Ref";
            object viewObject = this.textDal.GetViewForLabel(win, ld.viewType, ref key);

            Text label;
            if (win.Texts.ContainsKey(key))
            {
                label = win.Texts[key];
                label.CreateMode = OperationMode.Modify;
            }
            else
            {
                label = new Text
                {
                    CreateMode = OperationMode.Add,
                };
                win.Texts[key] = label;
            }

            label.NativeViewObject = viewObject;
            label.Location = (Point3D)win.Face.Centre.Clone();
            // Moves the label off the face centre by TextOffset along the face normal.
            label.Location.Extent(win.Face.Normal, ld.TextOffset);
            // Content starts empty. AddWindowInfo and later CreateResultLabels build it up; the
            // latter appends results with +=.
            label.Content = string.Empty;
            label.Height = ld.TextHeight;
            label.Color = Color.Empty;
            label.LayerName = layerName;
            label.Annotative = ld.annotative ? AnnotativeStates.True : AnnotativeStates.False;
            label.Allignment = ContentAlignment.MiddleCenter;
            label.IsTransparent = ld.backMask;
            label.Font = ld.font;

            // A horizontal label lies flat (normal along Z) and is turned a quarter turn from the
            // face normal's plan angle, so it runs along the face. Otherwise it stands in the face
            // plane, facing along the normal with no rotation.
            if (ld.horizontal)
            {
                label.Normal = new Vector(0, 0, 1);
                label.Rotation = labelNormal.Angle2D + (Math.PI / 2);
            }
            else
            {
                label.Normal = new Vector(labelNormal.X, labelNormal.Y, labelNormal.Z);
                label.Rotation = 0.0;
            }

            // Lets the DAL add the window's own details to the label before it is returned.
            this.textDal.AddWindowInfo(label, win, ld);

            return label;
        }       

        /// <summary>
        /// Makes the Ref text, adds result texts, then saves each text by its CreateMode. Any
        /// exception is logged with the window id and not rethrown, so callers looping over windows
        /// carry on.
        /// </summary>
        public void CreateWindowLabel(Window win, LabelDetails ld, double refRowsHeight, IConnectionDal conn = null)
        {
            try
            {
                // Keys are collected here and removed after the loop, because the dictionary
                // cannot change while it is being enumerated.
                List<string> toDelete = new List<string>();
                Text refText = this.CreateWindowRefText(win, ld, conn);

                this.CreateResultLabels(win, Regulations.NONE, refText, ld, EntityType.Window, refRowsHeight, this.SupportedWindowLabelCalcTypes, conn);

                foreach (var item in win.Texts)
                {
                    string textKey = item.Key;
                    Text labelText = item.Value;
                    if (labelText == null)
                    {
                        toDelete.Add(textKey);
                        continue;
                    }

                    // Types listed in CalcTypesToLoad keep their texts untouched, as do dummy
                    // placeholders standing for results folded into the Ref text.
                    if ((ld.CalcTypesToLoad.Count((ct) => textKey == ct.ToString()) > 0) || labelText.IsDummyText())
                    {
                        continue;
                    }
                    bool removeLabel = false;
                    // A non-Ref key that is not in SelectedCalcTypes is deleted; for example, an
                    // "ADF" text is deleted when ADF is not selected. Any text marked Empty is
                    // also deleted, whatever its key.
                    if ((!textKey.StartsWith("Ref") && (ld.SelectedCalcTypes.Count((ct) => textKey == ct.ToString()) == 0)) || labelText.CreateMode == OperationMode.Empty)
                    {
                        //Not a text to show, delete
                        if (labelText.Id != null)
                        {
                            this.DeleteEntity(labelText.Id, conn);
                        }
                        removeLabel = true;

                        //Selecting texts in layer not checked, so text will not get deleted in batch layer deletion
                        win.LayersToPurge.Add(labelText.LayerName);
                    }
                    else if (labelText.CreateMode == OperationMode.Add)
                    {
                        // A failed insert drops the key, so the entity never keeps a reference to
                        // a text that was not created.
                        if (!this.textDal.Insert(labelText, conn))
                        {
                            removeLabel = true;
                        }
                    }
                    else if (labelText.CreateMode == OperationMode.Modify)
                    {
                        // The update result is not checked, so a modified text always stays
                        // referenced.
                        this.textDal.Update(labelText, conn);
                    }

                    if (removeLabel)
                    {
                        toDelete.Add(textKey);
                    }

                }

                foreach (string textKey in toDelete)
                {
                    //Remove label text of labels which failed to be created/modified
                    //When updated label failed, ID will still be referring to the old one
                    win.Texts.Remove(textKey);
                    win.TextsId.Remove(textKey);
                }

                // Saves the entity's text references after the dictionaries have been pruned.
                this.textDal.UpdateEntityTexts(win, conn);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error when adding label for window " + win.UniqueId);
            }
        }

        /// <summary>
        /// Reads the window label settings from the temp UserInput/Labels file and uses defaults
        /// when deserializing returns null. With showResults false the selected types are cleared,
        /// so only the Ref text is kept and the row height is 0.
        /// </summary>
        public void AddWindowLabel(Window win, bool showResults, IConnectionDal conn = null)
        {
            LabelDetails ld = ProtoBufHelper.DeSerializeX<LabelDetails>(Path.Combine(Helper.GetTempFolder(), "UserInput", "Labels", "WindowLbl.UIN")) ?? new LabelDetails();
            if (!showResults)
            {
                ld.SelectedCalcTypes.Clear();
            }
            // The "existing" option only stays on when the project has neighbour analysis turned
            // on.
            ld.existing = ld.existing && ProjectDetails.Instance.NeighbourAnalysis;
            double rowsHeight = showResults ? this.GetRefRowsHeight(ld) : 0;
            this.CreateWindowLabel(win, ld, rowsHeight, conn);
        }

        /// <summary>
        /// Reads the settings once and uses the same settings and row height for every window in
        /// the list.
        /// </summary>
        public void AddWindowLabel(List<Window> wins, bool showResults, IConnectionDal conn = null)
        {
            LabelDetails ld = ProtoBufHelper.DeSerializeX<LabelDetails>(Path.Combine(Helper.GetTempFolder(), "UserInput", "Labels", "WindowLbl.UIN")) ?? new LabelDetails();
            if (!showResults)
            {
                ld.SelectedCalcTypes.Clear();
            }
            ld.existing = ld.existing && ProjectDetails.Instance.NeighbourAnalysis;
            double rowsHeight = this.GetRefRowsHeight(ld);
            foreach (Window win in wins)
            {
                this.CreateWindowLabel(win, ld, rowsHeight, conn);
            }
        }

        /// <summary>
        /// Refreshes the calcType label on windows that already have one and skips the rest. Other
        /// stored result labels are either rebuilt with it or kept untouched so their rows stay in
        /// place.
        /// </summary>
        public void UpdateWindowLabel(List<Window> wins, CalculationType calcType, IConnectionDal conn = null)
        {
            LabelDetails ld = ProtoBufHelper.DeSerializeX<LabelDetails>(Path.Combine(Helper.GetTempFolder(), "UserInput", "Labels", "WindowLbl.UIN")) ?? new LabelDetails();
            ld.existing = ld.existing && ProjectDetails.Instance.NeighbourAnalysis;
            // One clone is reused across windows, so both lists are cleared at the start of each
            // iteration.
            LabelDetails reloadLd = ld.Clone();
            WindowBll bll = new WindowBll();
            double rowsHeight = this.GetRefRowsHeight(ld);
            foreach (Window win in wins)
            {
                reloadLd.SelectedCalcTypes.Clear();
                reloadLd.CalcTypesToLoad.Clear();

                if (!this.EntityContainsCalcTypeLabel(win, calcType))
                {
                    continue;
                }
                reloadLd.SelectedCalcTypes.Add(calcType);

                // In annotative mode every stored type is rebuilt, because results are combined.
                // Otherwise the other stored types go to CalcTypesToLoad, which reserves their
                // rows but leaves their texts alone. For example, with ADF and one other label
                // stored, updating ADF non-annotatively selects only ADF and loads the other.
                foreach (CalculationType ct in this.SupportedWindowLabelCalcTypes)
                {
                    if (this.EntityContainsCalcTypeLabel(win, ct))
                    {
                        if (reloadLd.annotative)
                        {
                            reloadLd.SelectedCalcTypes.Add(ct);
                        }
                        else if (ct != calcType)
                        {
                            reloadLd.CalcTypesToLoad.Add(ct);
                        }
                    }
                }

                Window reloadedwin = win;
                // The window is reloaded from the store only when more than one type is rebuilt.
                // Otherwise the given instance is labelled as it is.
                if (reloadLd.SelectedCalcTypes.Count > 1)
                {
                    reloadedwin = bll.Reload(win);
                }

                this.CreateWindowLabel(reloadedwin, reloadLd, rowsHeight, conn);
            }
        }

        /// <summary>
        /// Removes one result label, or all of them when calcType is None, and rebuilds the rest.
        /// Windows with no matching stored label are skipped. CalcTypesToLoad keeps whatever the
        /// saved settings hold.
        /// </summary>
        public void ClearWindowLabel(List<Window> wins, CalculationType calcType, IConnectionDal conn = null)
        {
            LabelDetails ld = ProtoBufHelper.DeSerializeX<LabelDetails>(Path.Combine(Helper.GetTempFolder(), "UserInput", "Labels", "WindowLbl.UIN")) ?? new LabelDetails();
            ld.existing = ld.existing && ProjectDetails.Instance.NeighbourAnalysis;
            double lastRowHeight = this.GetRefRowsHeight(ld);
            LabelDetails reloadLd = ld.Clone();
            foreach (Window win in wins)
            {
                reloadLd.SelectedCalcTypes.Clear();

                // With None, SelectedCalcTypes stays empty, so CreateWindowLabel deletes every
                // result text and keeps only Ref. This path only runs for windows that have at
                // least one result label.
                if (calcType == CalculationType.None)
                {
                    bool isLabel = false;
                    foreach (CalculationType ct in this.SupportedWindowLabelCalcTypes)
                    {
                        if (this.EntityContainsCalcTypeLabel(win, ct))
                        {
                            isLabel = true;
                            break;
                        }
                    }
                    if (!isLabel)
                    {
                        continue;
                    }
                }
                else
                {
                    if (!this.EntityContainsCalcTypeLabel(win, calcType))
                    {
                        continue;
                    }

                    // Reselects every other stored type and leaves out calcType, so
                    // CreateWindowLabel deletes its text and rebuilds the others.
                    foreach (CalculationType ct in this.SupportedWindowLabelCalcTypes)
                    {
                        if (ct == calcType)
                        {
                            continue;
                        }
                        if (this.EntityContainsCalcTypeLabel(win, ct))
                        {
                            reloadLd.SelectedCalcTypes.Add(ct);
                        }
                    }
                }
                this.CreateWindowLabel(win, reloadLd, lastRowHeight, conn);
            }
        }

        /// <summary>
        /// Builds or reuses the room's Ref text the same way the window version does, except that
        /// the room label always lies flat with no rotation.
        /// </summary>
        private Text CreateRoomRefText(Room room, LabelDetails ld, IConnectionDal conn)
        {
            string layerName = room.LayerId + "_Room_Label";
            this.CreateLayer(layerName, this.GetLabelColor(room), false, false, false, conn);
            double rotation = 0;

            this.GetEntityTexts(room, conn);
            
            
            
            string key = "Ref";
            object viewObject = this.textDal.GetViewForLabel(room, ld.viewType, ref key);

            Text label;
            if (room.Texts.ContainsKey(key))
            {
                label = room.Texts[key];
                label.CreateMode = OperationMode.Modify;
            }
            else
            {
                label = new Text
                {
                    CreateMode = OperationMode.Add,
                };
                room.Texts[key] = label;
            }

            label.NativeViewObject = viewObject;
            label.Location = (Point3D)room.Face.Centre.Clone();
            // Moves the label off the face centre by TextOffset along the face normal.
            label.Location.Extent(room.Face.Normal, ld.TextOffset);
            label.Content = string.Empty;
            label.Height = ld.TextHeight;
            label.Color = Color.Empty;
            label.LayerName = layerName;
            label.Annotative = ld.annotative ? AnnotativeStates.True : AnnotativeStates.False;
            label.Allignment = ContentAlignment.MiddleCenter;
            label.IsTransparent = ld.backMask;
            label.Font = ld.font;
            label.Rotation = rotation;
            label.Normal = new Vector(0, 0, 1);

            this.textDal.AddRoomInfo(label, room, ld);

            return label;
        }

        /// <summary>
        /// Works like CreateWindowLabel, but passes the regulation on to the result lookups. The
        /// Ref text itself can be marked Empty by CreateResultLabels and then deleted here.
        /// </summary>
        public void CreateRoomLabel(Room room, Regulations regulation, LabelDetails ld, double refRowsHeight, IConnectionDal conn = null)
        {
            try
            {
                List<string> toDelete = new List<string>();

                Text refText = this.CreateRoomRefText(room, ld, conn);

                this.CreateResultLabels(room, regulation, refText, ld, EntityType.Room, refRowsHeight, this.SupportedRoomLabelCalcTypes, conn);



                foreach (var item in room.Texts)
                {
                    string textKey = item.Key;
                    Text labelText = item.Value;

                    if (labelText == null)
                    {
                        toDelete.Add(textKey);
                        continue;
                    }

                    if ((ld.CalcTypesToLoad.Count((ct) => textKey == ct.ToString()) > 0) || labelText.IsDummyText())
                    {
                        continue;
                    }
                    bool removeLabel = false;
                    if ((!textKey.StartsWith("Ref") && (ld.SelectedCalcTypes.Count((ct) => textKey == ct.ToString()) == 0)) || labelText.CreateMode == OperationMode.Empty)
                    {
                        //Not a text to show, delete
                        if (labelText.Id != null)
                        {
                            this.DeleteEntity(labelText.Id, conn);
                        }
                        removeLabel = true;

                        //Selecting texts in layer not checked, so text will not get deleted in batch layer deletion
                        room.LayersToPurge.Add(labelText.LayerName);
                    }
                    else if (labelText.CreateMode == OperationMode.Add)
                    {
                        if (!this.textDal.Insert(labelText, conn))
                        {
                            removeLabel = true;
                        }
                    }
                    else if (labelText.CreateMode == OperationMode.Modify)
                    {
                        this.textDal.Update(labelText, conn);
                    }

                    if (removeLabel)
                    {
                        toDelete.Add(textKey);
                    }

                }

                foreach (string textKey in toDelete)
                {
                    //Remove label text of labels which failed to be created/modified
                    //When updated label failed, ID will still be referring to the old one
                    room.Texts.Remove(textKey);
                    room.TextsId.Remove(textKey);
                }

                this.textDal.UpdateEntityTexts(room, conn);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Error when adding label for Room " + room.UniqueId);
            }
        }

        /// <summary>
        /// Keeps only the Ref text on each room and removes every other label, using the room label
        /// settings. Nothing here catches exceptions, so one failing room stops the rest of the
        /// list.
        /// </summary>
        public void AddRoomRefOnly(List<Room> rooms, IConnectionDal conn = null)
        {
            LabelDetails ld = ProtoBufHelper.DeSerializeX<LabelDetails>(Path.Combine(Helper.GetTempFolder(), "UserInput", "Labels", "RoomLbl.UIN")) ?? new LabelDetails();
            ld.SelectedCalcTypes.Clear();

            foreach (Room room in rooms)
            {
                List<string> toDelete = new List<string>();

                Text refText = this.CreateRoomRefText(room, ld, conn);

                foreach (var item in room.Texts)
                {
                    // Every key that does not start with "Ref" is removed, whatever its
                    // calculation type.
                    if (!item.Key.StartsWith("Ref"))
                    {
                        toDelete.Add(item.Key);
                    }
                }

                // The Ref text is inserted or updated directly, and the result of the insert is
                // not checked.
                if (refText.CreateMode == OperationMode.Add)
                {
                    this.textDal.Insert(refText, conn);
                            
                }
                else
                {
                    this.textDal.Update(refText, conn);
                }

                foreach (string labelKey in toDelete)
                {
                    // Only keys with a stored id are handled. Dummy or null ids skip the drawing
                    // delete but are still removed from both dictionaries.
                    if (room.TextsId.ContainsKey(labelKey))
                    {
                        ID textId = room.TextsId[labelKey];
                        if ((textId != null)&&(!(ID.IsDummyId(textId))))
                        {                      
                          
                            this.DeleteEntity(textId, conn);
                        }

                        room.Texts.Remove(labelKey);
                        room.TextsId.Remove(labelKey);
                    }
                }

                this.textDal.UpdateEntityTexts(room, conn);
            }
        }

        /// <summary>
        /// Refreshes the calcType label on rooms that already have one. Windows below the area are
        /// counted for ADF, and after every room has been processed an exception is thrown if any
        /// window failed.
        /// </summary>
        public void UpdateRoomLabel(List<Room> rooms, CalculationType calcType, Regulations regulation, IConnectionDal conn = null)
        {
            LabelDetails ld = ProtoBufHelper.DeSerializeX<LabelDetails>(Path.Combine(Helper.GetTempFolder(), "UserInput", "Labels", "RoomLbl.UIN")) ?? new LabelDetails();
            ld.existing = ld.existing && ProjectDetails.Instance.NeighbourAnalysis;
            double rowsHeight = this.GetRefRowsHeight(ld);
            int noOfDodgyLabels = 0;
            // When the DAL combines room labels, every stored type is rebuilt together. Otherwise
            // the other types are only loaded to keep their rows.
            bool calcsInSep = this.textDal.CombineAnnotativeLabels(EntityType.Room);
            RoomBll rBll = new RoomBll(true);
            WindowBll wBll = new WindowBll();
            LabelDetails reloadLd = ld.Clone();
            foreach (Room room in rooms)
            {
                reloadLd.SelectedCalcTypes.Clear();
                reloadLd.CalcTypesToLoad.Clear();

                if (!this.EntityContainsCalcTypeLabel(room, calcType))
                {
                    continue;
                }
                reloadLd.SelectedCalcTypes.Add(calcType);
                foreach (CalculationType ct in this.SupportedRoomLabelCalcTypes)
                {
                    ct.ToString();
                    if (this.EntityContainsCalcTypeLabel(room, ct))
                    {
                        if (calcsInSep)
                        {
                            reloadLd.SelectedCalcTypes.Add(ct);
                        }
                        else if (ct != calcType)
                        {
                            reloadLd.CalcTypesToLoad.Add(ct);
                        }
                    }
                }

                // The count is added whenever ADF is selected. The labels are still created, and
                // the exception comes only after the loop.
                if (reloadLd.IsSelected(CalculationType.ADF))
                {
                    noOfDodgyLabels += rBll.GetWindowsBelowArea(new List<Room> { room }, wBll);
                }

                Room reloadedRoom = room;
                // When several types are rebuilt, the room is reloaded without a cache and its
                // windows are fetched before the label is made.
                if (reloadLd.SelectedCalcTypes.Count > 1)
                {
                    reloadedRoom = rBll.Reload(room, false);
                    rBll.GetWindows(reloadedRoom);
                }
                this.CreateRoomLabel(reloadedRoom, regulation, reloadLd, rowsHeight, conn);
            }

            if (noOfDodgyLabels > 0)
            {
                throw new Exception($"Could not get below area for {noOfDodgyLabels} windows. See log file for details.");
            }
        }

        /// <summary>
        /// Clears the calcType label, or all result labels when it is None. Only in combined mode
        /// are the other stored types reselected and rebuilt. Otherwise SelectedCalcTypes stays
        /// empty, and the room falls into the branch that keeps only Ref and removes every result
        /// label.
        /// </summary>
        public void ClearRoomLabel(List<Room> rooms, CalculationType calcType, Regulations regulation, IConnectionDal conn = null)
        {
            LabelDetails ld = ProtoBufHelper.DeSerializeX<LabelDetails>(Path.Combine(Helper.GetTempFolder(), "UserInput", "Labels", "RoomLbl.UIN")) ?? new LabelDetails();
            ld.existing = ld.existing && ProjectDetails.Instance.NeighbourAnalysis;
            double rowsHeight = this.GetRefRowsHeight(ld);
            int noOfDodgyLabels = 0;
            RoomBll rBll = new RoomBll(true);
            WindowBll wBll = new WindowBll();
            LabelDetails reloadLd = ld.Clone();
            foreach (Room room in rooms)
            {
                reloadLd.SelectedCalcTypes.Clear();

                if (calcType != CalculationType.None)
                {
                    if (!this.EntityContainsCalcTypeLabel(room, calcType))
                    {
                        continue;
                    }

                    if (this.textDal.CombineAnnotativeLabels(EntityType.Room))
                    {
                        foreach (CalculationType ct in this.SupportedRoomLabelCalcTypes)
                        {
                            if (ct == calcType)
                            {
                                continue;
                            }
                            if (this.EntityContainsCalcTypeLabel(room, ct))
                            {
                                reloadLd.SelectedCalcTypes.Add(ct);
                            }
                        }

                        if (reloadLd.IsSelected(CalculationType.ADF))
                        {
                            noOfDodgyLabels += rBll.GetWindowsBelowArea(new List<Room> { room }, wBll);
                        }
                    }
                }

                // Any reselected type sends the room through the normal label path. With none
                // selected, the room keeps only its Ref text.
                if (reloadLd.SelectedCalcTypes.Count > 0)
                {
                    this.CreateRoomLabel(room, regulation, reloadLd, rowsHeight, conn);
                }
                else
                {
                    // Unlike AddRoomRefOnly, only the exact "Ref" key is kept here, so keys that
                    // merely start with "Ref" are removed too.
                    List<string> toDelete = new List<string>();
                    Text refText = this.CreateRoomRefText(room, ld, conn);
                    foreach (var item in room.Texts)
                    {
                        if (item.Key == "Ref")
                        {
                            if (refText.CreateMode == OperationMode.Add)
                            {
                                this.textDal.Insert(refText, conn);
                            }
                            else
                            {
                                this.textDal.Update(refText, conn);
                            }
                        }
                        else
                        {
                            toDelete.Add(item.Key);
                        }
                    }

                  
                    foreach (string labelKey in toDelete)
                    {
                        ID textId = room.TextsId[labelKey];
                        // Dummy or null ids are not deleted from the drawing, but their keys are
                        // still removed from both dictionaries.
                        if ((textId != null) && (!(ID.IsDummyId(textId))))
                        {
                           
                            this.DeleteEntity(textId, conn);
                        }

                        room.Texts.Remove(labelKey);
                        room.TextsId.Remove(labelKey);
                    }

                    this.textDal.UpdateEntityTexts(room, conn);
                }
            }

            // Thrown after every room has been processed, matching UpdateRoomLabel.
            if (noOfDodgyLabels > 0)
            {
                throw new Exception($"Could not get below area for {noOfDodgyLabels} windows. See log file for details.");
            }
        }

        /// <summary>
        /// When the type is selected, its entry becomes a dummy placeholder, which the Create*Label
        /// loops skip. Otherwise any existing text is marked Empty so those loops delete it.
        /// </summary>
        private void UpdateDummyTextForCalcType(ComputableEntity entity, string textKey, bool calcTypeSelected)
        {
            if (calcTypeSelected)
            {
                entity.Texts[textKey] = Text.DummyText();
            }
            else
            {
                if (entity.Texts.ContainsKey(textKey))
                {
                    entity.Texts[textKey].CreateMode = OperationMode.Empty;
                }
            }
        }

        /// <summary>
        /// Checks the stored ids, not the in-memory texts, so only labels that have been saved
        /// count. A null TextsId counts as no label.
        /// </summary>
        private bool EntityContainsCalcTypeLabel(ComputableEntity entity, CalculationType calcType)
        {
            return (entity.TextsId != null) && entity.TextsId.ContainsKey(calcType.ToString());
        }

        /// <summary>
        /// Builds or reuses the amenity's Ref text. Unlike the room and window versions, it sits
        /// exactly at the face centre with no offset along the normal.
        /// </summary>
        private Text CreateAmenityRefText(Amenity amenity, LabelDetails ld, IConnectionDal conn)
        {
            string layerName = amenity.LayerId + "_Amenity_Label";
            this.CreateLayer(layerName, this.GetLabelColor(amenity), false, false, false, conn);
            double rotation = 0;
           
            this.GetEntityTexts(amenity, conn);
            string key = "Ref";
            object viewObject = this.textDal.GetViewForLabel(amenity, ld.viewType, ref key);

            Text label;
            if (amenity.Texts.ContainsKey(key))
            {
                label = amenity.Texts[key];
                label.CreateMode = OperationMode.Modify;
            }
            else
            {
                label = new Text
                {
                    CreateMode = OperationMode.Add,
                };
                amenity.Texts[key] = label;
            }

            label.Location = (Point3D)amenity.Face.Centre.Clone();
            label.NativeViewObject = viewObject;
            label.Content = string.Empty;
            label.Height = ld.TextHeight;
            label.Color = Color.Empty;
            label.LayerName = layerName;
            label.Annotative = ld.annotative ? AnnotativeStates.True : AnnotativeStates.False;
            label.Allignment = ContentAlignment.MiddleCenter;
            label.IsTransparent = ld.backMask ? true : false;
            label.Font = ld.font;
            label.Rotation = rotation;
            label.Normal = new Vector(0, 0, 1);            
            this.textDal.AddAmenityInfo(label, amenity, ld);

            return label;
        }

        /// <summary>
        /// Same save loop as the other entity kinds, but with no CalcTypesToLoad skip and no
        /// exception handling, so errors reach the caller.
        /// </summary>
        public void CreateAmenityLabel(Amenity amenity, LabelDetails ld, double refRowsHeight, IConnectionDal conn = null)
        {
            List<string> toDelete = new List<string>();

            Text refText = this.CreateAmenityRefText(amenity, ld, conn);

            // Amenity labels support only the AMENITY calc type.
            this.CreateResultLabels(amenity, Regulations.NONE, refText, ld, EntityType.Amenity, refRowsHeight, new List<CalculationType> { CalculationType.AMENITY }, conn);

            foreach (var item in amenity.Texts)
            {
                string textKey = item.Key;
                Text labelText = item.Value;
                if (labelText == null)
                {
                    toDelete.Add(textKey);
                    continue;
                }

                // Dummy placeholders are left alone, because they stand for results that were
                // folded into the Ref text.
                if (labelText.IsDummyText())
                {
                    continue;
                }

                bool removeLabel = false;
                if ((!textKey.StartsWith("Ref") && (ld.SelectedCalcTypes.Count((ct) => textKey == ct.ToString()) == 0)) || labelText.CreateMode == OperationMode.Empty)
                {
                    //Not a texts to show, delete
                    if (labelText.Id != null)
                    {
                        this.DeleteEntity(labelText.Id, conn);
                    }
                    removeLabel = true;

                    //Selecting texts in layer not checked, so text will not get deleted in batch layer deletion
                    amenity.LayersToPurge.Add(labelText.LayerName);
                }
                else if (labelText.CreateMode == OperationMode.Add)
                {
                    if (!this.textDal.Insert(labelText, conn))
                    {
                        removeLabel = true;
                    }
                }
                else if (labelText.CreateMode == OperationMode.Modify)
                {
                    this.textDal.Update(labelText, conn);
                }

                if (removeLabel)
                {
                    toDelete.Add(textKey);
                }
            }

            foreach (string textKey in toDelete)
            {
                //Remove label text of labels which failed to be created/modified
                //When updated label failed, ID will still be referring to the old one
                amenity.Texts.Remove(textKey);
                amenity.TextsId.Remove(textKey);
            }
            this.textDal.UpdateEntityTexts(amenity, conn);
        }

        /// <summary>
        /// Reads the amenity label settings, falling back to defaults. With showResults false the
        /// row height is 0.
        /// </summary>
        public void AddAmenityLabel(Amenity amenity, bool showResults, IConnectionDal conn = null)
        {
            LabelDetails ld = ProtoBufHelper.DeSerializeX<LabelDetails>(Path.Combine(Helper.GetTempFolder(), "UserInput", "Labels", "AmenityLbl.UIN")) ?? new LabelDetails();
            if (!showResults)
            {
                // Only AMENITY is removed. Other selected types have no amenity row anyway.
                ld.SelectedCalcTypes.Remove(CalculationType.AMENITY);
            }
            ld.existing = ld.existing && ProjectDetails.Instance.NeighbourAnalysis;
            double rowsHeight = showResults ? this.GetRefRowsHeight(ld) : 0;
            this.CreateAmenityLabel(amenity, ld, rowsHeight, conn);
        }

        /// <summary>
        /// Reads the settings once for the whole list. The row height is computed even when
        /// showResults is false.
        /// </summary>
        public void AddAmenityLabel(List<Amenity> amenities, bool showResults, IConnectionDal conn = null)
        {
            LabelDetails ld = ProtoBufHelper.DeSerializeX<LabelDetails>(Path.Combine(Helper.GetTempFolder(), "UserInput", "Labels", "AmenityLbl.UIN")) ?? new LabelDetails();
            if (!showResults)
            {
                ld.SelectedCalcTypes.Remove(CalculationType.AMENITY);
            }
            ld.existing = ld.existing && ProjectDetails.Instance.NeighbourAnalysis;
            double rowsHeight = this.GetRefRowsHeight(ld);
            foreach (Amenity amenity in amenities)
            {
                this.CreateAmenityLabel(amenity, ld, rowsHeight, conn);
            }
        }

        /// <summary>
        /// Adds one result per required type, walking the types in orderedLegendCalcTypes order and
        /// keeping a running offset below the Ref rows. In combined annotative mode results are
        /// appended to the Ref content and dummy placeholders are stored. Otherwise each result
        /// gets its own text placed at its row offset.
        /// </summary>
        private void CreateResultLabels(ComputableEntity entity, Regulations regulation, Text refText, LabelDetails ld, EntityType entityType, double refRowHeight, List<CalculationType> orderedLegendCalcTypes, IConnectionDal conn)
        {
            bool isEmpty = false;
            double lastRowHeight = refRowHeight;

            // True means build the text. False means the type is only loaded, so it reserves row
            // space but gets no text. Types missing from orderedLegendCalcTypes are ignored.
            Dictionary<CalculationType, bool> requiredCalcTypes = new Dictionary<CalculationType, bool>();

            foreach (CalculationType calcType in orderedLegendCalcTypes)
            {
                if (ld.SelectedCalcTypes.Contains(calcType))
                {
                    requiredCalcTypes[calcType] = true;
                }
                else if (ld.CalcTypesToLoad?.Contains(calcType) == true)
                {
                    requiredCalcTypes[calcType] = false;
                }
            }

            foreach (var item in requiredCalcTypes)
            {            
                double currentRowHeight = 0;
                string calcResult = "";
               
                CalculationType calcType = item.Key;
                bool createCalcType = item.Value;
                CalculationResults results = this.GetCalcTypeResult(calcType, regulation);
                int[] labelRows = results.LabelRows;
                // Non-annotative labels stack downwards. For example, with TextHeight 2.5, a
                // reference offset of 5 and a type adding one row gives spacing 1.25. The row then
                // sits at 5 + 2.5 + 1.25 = 8.75, and the next row starts from 10.
                if (!ld.annotative)
                {
                    double lineSpacingHeight = this.GetCalcTypeRowHeight(ld, lastRowHeight, labelRows);

                    currentRowHeight = lastRowHeight + ld.TextHeight + lineSpacingHeight;
                    lastRowHeight = currentRowHeight + lineSpacingHeight;
                }

                if (createCalcType)
                {
                    calcResult = results.GetResultLabel(entity, ld);

                    // In combined annotative mode the result goes into the Ref text. Any real text
                    // stored for that type is deleted and replaced by a dummy placeholder.
                    if (this.textDal.CombineAnnotativeLabels(entityType) && ld.annotative)
                    {
                        refText.Content += calcResult;
                        string textKey = calcType.ToString();
                        if (entity.Texts.ContainsKey(textKey))
                        {
                            if (entity.Texts[textKey]?.IsDummyText() == false)
                            {
                                Text toDelete = entity.Texts[textKey];
                                if (toDelete.Id != null)
                                {
                                    this.DeleteEntity(toDelete.Id, conn);
                                }
                            }
                        }
                        this.UpdateDummyTextForCalcType(entity, textKey, createCalcType);
                    }
                    else
                    {
                        // Despite its name, isEmpty becomes true once any result gets its own
                        // text.
                        isEmpty |= createCalcType;
                        this.UpdateLabelTextForCalcType(entity, calcType.ToString(), calcResult, refText, currentRowHeight, ld.annotative, createCalcType, conn);
                    }
                }
            }

            // For an annotative room without an extra Ref label, the separate result text already
            // contains the Ref content (see UpdateLabelTextForCalcType). The Ref text is therefore
            // marked Empty, and CreateRoomLabel deletes it.
            if (ld.annotative && !ld.extraRoomRefLabel && (entity is Room) && isEmpty)
            {
                refText.CreateMode = OperationMode.Empty;
            }
        }

        /// <summary>
        /// Fills the per-type text from the Ref text's styling and places it on its own layer. For
        /// example, layer "L1" with type ADF on a room gives "L1_ADF_Room_Label", while amenities
        /// get no entity suffix.
        /// </summary>
        private void UpdateLabelTextForCalcType(ComputableEntity entity, string calcType, string calcResult, Text refText, double rowLocation, bool annotative, bool create, IConnectionDal conn)
        {
            string layerName;
            string extCalcType = calcType;
            Text label = null;

            if (entity is Amenity)
            {
                extCalcType = calcType;
            }
            else if (entity is Room)
            {
                extCalcType += "_Room";
            }
            else if (entity is Window)
            {
                extCalcType += "_Window";
            }

            layerName = $"{entity.LayerId}_{extCalcType}_Label";

            bool refFoundInDict = entity.Texts.ContainsKey(calcType);

            if (refFoundInDict)
            {
                label = entity.Texts[calcType];
            }
            // An existing text is reused only if it has an id and is not a dummy. Otherwise a
            // fresh Text replaces it and is later inserted rather than updated.
            if ((label == null) || (label.Id == null) || label.IsDummyText())
            {
                refFoundInDict = false;
                entity.Texts[calcType] = label = new Text();
            }

            if (!create)
            {
                label.CreateMode = OperationMode.Empty;
                return;
            }

            label.CreateMode = refFoundInDict ? OperationMode.Modify : OperationMode.Add;

            this.CreateLayer(layerName, this.GetLabelColor(entity), false, false, false, conn);

            // Annotative results are prefixed with the Ref content, so one text carries both.
            if (annotative)
            {
                calcResult = refText.Content + calcResult;
            }

            label.Height = refText.Height;
            label.Color = Color.Empty;
            label.Content = calcResult;
            // The location is copied so that the row offsets below do not move the Ref text.
            label.Location = (Point3D)refText.Location.Clone();
            label.Normal = refText.Normal;
            label.Rotation = refText.Rotation;
            label.LayerName = layerName;
            label.Annotative = refText.Annotative;
            label.Allignment = refText.Allignment;
            label.IsTransparent = refText.IsTransparent;
            label.Font = refText.Font;



            // Window rows drop straight down in Z by rowLocation. Room rows move in plan at the
            // Ref rotation minus a quarter turn; with rotation 0 and rowLocation 8.75 that is Y −
            // 8.75. Amenity texts are not offset.
            if (!annotative)
            {
                if (entity is Window)
                {
                    label.Location.Z -= rowLocation;
                }
                else if (entity is Room)
                {
                    double angle = refText.Rotation - (Math.PI / 2);
                    label.Location.X += Math.Cos(angle) * rowLocation;
                    label.Location.Y += Math.Sin(angle) * rowLocation;
                }
            }


        }

        /// <summary>
        /// Returns the cached colour for the entity kind, reading it from settings as an ARGB value
        /// the first time. Any other entity kind gets Color.Empty.
        /// </summary>
        private Color GetLabelColor(ComputableEntity entity)
        {
            Color color = Color.Empty;
            if (entity is Amenity)
            {
                if (this.amenityLabelColor == Color.Empty)
                {
                    this.amenityLabelColor = Color.FromArgb(Settings.Settings.Instance.ConfigSection.Color.LabelAmnt);
                }
                color = this.amenityLabelColor;
            }
            else if (entity is Room)
            {
                if (this.roomLabelColor == Color.Empty)
                {
                    this.roomLabelColor = Color.FromArgb(Settings.Settings.Instance.ConfigSection.Color.LabelRoom);
                }
                color = this.roomLabelColor;
            }
            else if (entity is Window)
            {
                if (this.windowLabelColor == Color.Empty)
                {
                    this.windowLabelColor = Color.FromArgb(Settings.Settings.Instance.ConfigSection.Color.LabelWin);
                }
                color = this.windowLabelColor;
            }

            return color;
        }

        /// <summary>
        /// Height of n text rows: textHeight × (3n − 1) / 4. For example, 2 rows at 2.5 gives
        /// 3.125. Zero rows gives a negative value of a quarter of the text height.
        /// </summary>
        public double GetRowHeight(int noOfRows, double textHeight)
        {
            return (textHeight) * (((3.0 * noOfRows) - 1) / 4.0);
        }

        /// <summary>
        /// Counts one row for each reference field switched on, six possible in all, and converts
        /// that count to a height.
        /// </summary>
        public double GetRefRowsHeight(LabelDetails ld)
        {
            int noOfRows = Convert.ToInt32(ld.buildingRef) + Convert.ToInt32(ld.floorRef) + Convert.ToInt32(ld.idRef) +
                Convert.ToInt32(ld.flatNo) + Convert.ToInt32(ld.roomUse) + Convert.ToInt32(ld.roomRef);
            return this.GetRowHeight(noOfRows, ld.TextHeight);
        }

        /// <summary>
        /// labelRows needs at least three entries. Index 0 counts when existing is shown, index 1
        /// when proposed is shown, and index 2 only when both are. For example, [1, 1, 1] with both
        /// shown gives 3 rows.
        /// </summary>
        public double GetCalcTypeRowHeight(LabelDetails ld, double lastRowHeight, int[] labelRows)
        {
            int noOfRowsRegEx = labelRows[0];
            int noOfRowsRegProp = labelRows[1];
            int noOfRowsReg = labelRows[2];

            int userExistingInt = Convert.ToInt32(ld.existing);
            int userProposedInt = Convert.ToInt32(ld.proposed);
            int userBothInt = Convert.ToInt32(ld.existing && ld.proposed);

            int noOfRows = (noOfRowsRegEx * userExistingInt) + (noOfRowsRegProp * userProposedInt) + (noOfRowsReg * userBothInt);

            return this.GetRowHeight(noOfRows, ld.TextHeight);
        }

        public Text GetBy(ID id, IConnectionDal conn)
        {
            // Returns null when ReloadId rejects the id, without querying the DAL.
            if (!this.ReloadId(id))
            {
                return null;
            }

            return this.textDal.SelectBy(id, conn);
        }

        /// <summary>
        /// The Create*RefText methods call this first and then look in entity.Texts for an existing
        /// Ref, so it must run before that check.
        /// </summary>
        public void GetEntityTexts(ComputableEntity entity, IConnectionDal conn = null)
        {
            if (entity == null)
            {
                return;
            }

            this.textDal.SelectEntityTexts(entity, conn);
        }

        public void CreateTexts(List<Text> texts, IConnectionDal conn = null)
        {
            // An empty list returns before any DAL call.
            if (texts.HasNoElement())
            {
                return;
            }

            this.textDal.Insert(texts, conn);
        }

        /// <summary>
        /// A null text is ignored. Otherwise its Id is passed to DeleteEntity as it is.
        /// </summary>
        public void DeleteText(Text labelText, IConnectionDal conn = null)
        {
            if (labelText == null)
            {
                return;
            }

            this.DeleteEntity(labelText.Id, conn);
        }

        /// <summary>
        /// Clears only the in-memory references and saves them. No text is deleted from the
        /// drawing.
        /// </summary>
        public void ClearEntityTexts(ComputableEntity entity, IConnectionDal conn = null)
        {
            if (entity.Texts.HasElement())
            {
                entity.Texts.Clear();
            }

            if (entity.TextsId.HasElement())
            {
                entity.TextsId.Clear();
            }
            this.textDal.UpdateEntityTexts(entity, conn);
        }

        public void UpdateEntityTexts(ComputableEntity entity, IConnectionDal conn = null)
        {
            this.textDal.UpdateEntityTexts(entity, conn);
        }

        /// <summary>
        /// The key starts empty and the DAL may set it, but this method ignores it. A null view
        /// leaves the texts unchanged.
        /// </summary>
        public void SetViewForLabel(List<Text> texts, ComputableEntity entity, View viewType)
        {
            string key = "";
            var nativeViewObject = this.textDal.GetViewForLabel(entity, viewType, ref key);
            if (nativeViewObject != null)
            {
                texts.ForEach((t)=>t.NativeViewObject= nativeViewObject);
            }
        }
    }
}
