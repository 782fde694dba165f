using BrameRo.DataAccessLayer.AcadWrapper;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;

#if BricsCad
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.GraphicsInterface;

#else
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using AnnotativeStates = Autodesk.AutoCAD.DatabaseServices.AnnotativeStates;
#endif

using System;
using System.Collections.Generic;
using System.Linq;

namespace BrameRo.DataAccessLayer
{
    internal class AcadTextDal : AcadEntityDal, ITextDal
    {
        /// <inheritdoc/>
        public string NewLine => "\\P";

        /// <inheritdoc/>
        public string ColourText(string text, int colorCodeIndex)
        {
            return $"{{\\C{colorCodeIndex};{text}}}";
        }

        private Dictionary<string, object> exDic = new Dictionary<string, object>();

        private List<CalculationType> supportedResultTextCalcTypes = new List<CalculationType> {
                CalculationType.Area,
                CalculationType.AreaLeased,
                CalculationType.AreaSBC,
                CalculationType.AreaSBCR,
                CalculationType.AreaLettableCS,
                CalculationType.AreaBCO,
                CalculationType.AreaNLACC,
                CalculationType.AreaPAOS,
                CalculationType.AreaOS,
                CalculationType.AreaNLAC,
                CalculationType.Perimeter,
                CalculationType.CirculationFactor
            };

        private List<CalculationType> supportedWindowLabelCalcTypes = new List<CalculationType> {
                CalculationType.WindowArea,
                CalculationType.WindowCeilWidth,
                CalculationType.WindowSillHeight
            };

        private List<CalculationType> supportedRoomLabelCalcTypes = new List<CalculationType> {
                CalculationType.WindowCeilWidth,
                CalculationType.AreaBRADENO,
                CalculationType.AreaLeased,
                CalculationType.Area,
                CalculationType.AreaSBC,
                CalculationType.AreaNIA,
                CalculationType.AreaSBCR,
                CalculationType.AreaLettableCS,
                CalculationType.AreaPAOS,
                CalculationType.WindowSillHeight,
                CalculationType.AreaNLACC,
                CalculationType.Perimeter,
                CalculationType.AreaOS,
                CalculationType.CirculationFactor
            };

        public List<CalculationType> SupportedResultTextCalcTypes => supportedResultTextCalcTypes;

        public List<CalculationType> SupportedWindowLabelCalcTypes { get => supportedWindowLabelCalcTypes; }

        public List<CalculationType> SupportedRoomLabelCalcTypes { get => supportedRoomLabelCalcTypes; }

        public AcadTextDal() : base()
        {
            Wrapper = new AcadWrapper.WrapText(acCurDb);
        }

        /// <summary>
        /// Returns whether the annotative labels of the given entity type are combined.
        /// </summary>
        /// <param name="entityType"></param>
        /// <returns></returns>
        public bool CombineAnnotativeLabels(EntityType entityType)
        {
            return entityType == EntityType.Room || entityType == EntityType.Window;
        }

        public List<Text> SelectAll() => throw new NotSupportedException();

        public List<Text> SelectBy(string buildingId, string floorId, string id) => throw new NotSupportedException();

        /// <inheritdoc/>
        public Text SelectBy(ID id, IConnectionDal conn)
        {
            bool newConnect = false;
            Text rs = null;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    newConnect = StartNewConnection(ref conn);
                    object acDbObj = conn.GetObject(id, OpenState.Read);
                    if (acDbObj is MText)
                    {
                        rs = Wrapper.Wrap(null, acDbObj as MText) as Text;
                    }
                    else if (acDbObj is DBText)
                        rs = Wrapper.Wrap(acDbObj as DBText) as Text;
                }
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (newConnect)
                    EndNewConnection(conn);
            }
            return rs;
        }

        /// <inheritdoc/>
        public bool Insert(Text txt, IConnectionDal conn)
        {
            if (txt == null)
                return false;
            bool newConnect = false;
            AddRegAppId("BRIROLIA");
            try
            {
                using (acCurDoc.LockDocument())
                {
                    newConnect = StartNewConnection(ref conn);
                    // create text
                    using (MText acTxt = new MText())
                    {
                        acTxt.Location = new Point3d(txt.Location.X, txt.Location.Y, txt.Location.Z);
                        acTxt.Contents = txt.Content;
                        acTxt.Layer = txt.LayerName;
                        acTxt.Attachment = AcadHelper.GetContentAlignment(txt.Allignment);
                        acTxt.TextHeight = txt.Height;
                        acTxt.BackgroundFill = txt.IsTransparent;

                        acTxt.Annotative = (AnnotativeStates)txt.Annotative;
                        acTxt.SetPaperOrientation(acTxt.Annotative == AnnotativeStates.False);
                        acTxt.Normal = new Vector3d(txt.Normal.X, txt.Normal.Y, txt.Normal.Z);
                        acTxt.Rotation = txt.Rotation;
                        acTxt.Color = txt.Color == System.Drawing.Color.Empty ? Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByLayer, 256) : Autodesk.AutoCAD.Colors.Color.FromRgb(txt.Color.R, txt.Color.G, txt.Color.B);
                        acTxt.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, acTxt.Color.ColorIndex);
                        UpdateTextFont(txt, conn);
                        CreateXData(txt, acTxt);

                        BlockTableRecord btr = (conn.CurrentTransaction as Transaction).GetObject(SymbolUtilityServices.GetBlockModelSpaceId(acCurDb), OpenMode.ForWrite) as BlockTableRecord;
                        txt.Id = Wrapper.WrapId(btr.AppendEntity(acTxt));
                        conn.InsertObject(acTxt);
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (newConnect)
                    EndNewConnection(conn);
            }
            return true;
        }

        /// <inheritdoc/>
        public bool Update(Text txt, IConnectionDal conn)
        {
            if (txt == null || txt.Id == null)
                return false;
            exDic.Clear();

            bool newConnect = false;
            using (acCurDoc.LockDocument())
            {
                try
                {
                    newConnect = StartNewConnection(ref conn);
                    MText mText = conn.GetObject(txt.Id, OpenState.Write) as MText;
                    if ((object)mText == null)
                        return false;

                    mText.Location = new Point3d(txt.Location.X, txt.Location.Y, txt.Location.Z);
                    mText.Contents = txt.Content;
                    mText.Layer = txt.LayerName;
                    mText.Attachment = AcadHelper.GetContentAlignment(txt.Allignment);
                    mText.TextHeight = txt.Height;
                    mText.BackgroundFill = txt.IsTransparent;

                    mText.Annotative = (AnnotativeStates)txt.Annotative;
                    mText.SetPaperOrientation(mText.Annotative == AnnotativeStates.False);
                    mText.Normal = new Vector3d(txt.Normal.X, txt.Normal.Y, txt.Normal.Z);
                    mText.Rotation = txt.Rotation;

                    mText.Color = txt.Color == System.Drawing.Color.Empty ? Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByLayer, 256) : Autodesk.AutoCAD.Colors.Color.FromRgb(txt.Color.R, txt.Color.G, txt.Color.B);

                    mText.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, mText.Color.ColorIndex);

                    UpdateTextFont(txt, conn);

                    using (var rb = mText.GetXDataForApplication("BRIROLIA"))
                    {
                        if (rb != null)
                        {
                            var arr = rb.AsArray();
                            exDic.Add("XData", arr);
                            Wrapper.Write(txt, mText, ref exDic);
                            mText.XData = new ResultBuffer(exDic["XData"] as TypedValue[]);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    conn.Dispose();
                    throw ex;
                }
                finally
                {
                    if (newConnect)
                        EndNewConnection(conn);
                }
            }
            return true;
        }

        /// <inheritdoc/>
        public bool Insert(List<Text> texts, IConnectionDal conn)
        {
            bool newConnect = false;
            bool returnCode = true;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    newConnect = StartNewConnection(ref conn);
                    Transaction acTrans = (Transaction)conn.CurrentTransaction;
                    foreach (Text txt in texts)
                    {
                        try
                        {
                            // create text
                            using (MText acTxt = new MText())
                            {
                                acTxt.Location = new Point3d(txt.Location.X, txt.Location.Y, txt.Location.Z);
                                acTxt.Contents = txt.Content;
                                acTxt.Layer = txt.LayerName;
                                acTxt.Attachment = AcadHelper.GetContentAlignment(txt.Allignment);
                                acTxt.TextHeight = txt.Height;
                                acTxt.BackgroundFill = txt.IsTransparent;

                                acTxt.Annotative = (AnnotativeStates)txt.Annotative;
                                acTxt.Normal = new Vector3d(txt.Normal.X, txt.Normal.Y, txt.Normal.Z);
                                acTxt.Rotation = txt.Rotation;
                                acTxt.Color = txt.Color == System.Drawing.Color.Empty ? Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByLayer, 256) : Autodesk.AutoCAD.Colors.Color.FromRgb(txt.Color.R, txt.Color.G, txt.Color.B);
                                acTxt.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByColor, acTxt.Color.ColorIndex);

                                BlockTableRecord btr = (BlockTableRecord)acTrans.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(acCurDb), OpenMode.ForWrite);
                                txt.Id = Wrapper.WrapId(btr.AppendEntity(acTxt));

                                acTrans.AddNewlyCreatedDBObject(acTxt, true);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            OnErrorOccured(ex);
                            returnCode = false;
                        }
                    }
                    return returnCode;
                }
            }
            catch (System.Exception ex)
            {
                OnErrorOccured(ex);
                returnCode = false;
            }
            finally
            {
                if (newConnect)
                    EndNewConnection(conn);
            }
            return returnCode;
        }

        private void UpdateTextFont(Text txt, IConnectionDal conn = null)
        {
            bool newConnect = false;

            try
            {
                using (acCurDoc.LockDocument())
                {
                    newConnect = StartNewConnection(ref conn);
                    Transaction acTrans = conn.CurrentTransaction as Transaction;

                    var txtFontName = "SELLARIO LABELS";
                    TextStyleTable tst = acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    TextStyleTableRecord tstr = null;
                    FontDescriptor newFont = new FontDescriptor(txt.Font, false, false, 0, 0);
                    ObjectId txtStyleId = ObjectId.Null;

                    if (!tst.Has(txtFontName))
                    {
                        tst.UpgradeOpen();
                        tstr = new TextStyleTableRecord();
                        tstr.Name = txtFontName;
                        tstr.Font = newFont;

                        tst.Add(tstr);
                        acTrans.AddNewlyCreatedDBObject(tstr, true);
                    }
                    else
                    {
                        txtStyleId = tst[txtFontName];
                        tstr = acTrans.GetObject(txtStyleId, OpenMode.ForWrite) as TextStyleTableRecord;
                        tstr.Font = newFont;
                    }

                    acCurDb.Textstyle = tst[txtFontName];
                }

                return;
            }
            catch (System.Exception)
            {
                throw new Exception("Exception on UpdateTextFont method");
            }
            finally
            {
                if (newConnect)
                    EndNewConnection(conn);
            }
        }

        private void CreateXData(Text txt, MText acTxt)
        {
            // xdata will be used to tag caption text
            using (ResultBuffer rb = new ResultBuffer())
            {
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, "BRIROLIA"));
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "TEXT"));
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, BridaNex.Helper.GetFileVersion()));

                acTxt.XData = rb;
            }
        }

        /// <inheritdoc/>
        public void SelectEntityTexts(ComputableEntity entity, IConnectionDal conn = null)
        {
            bool newConnect = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    newConnect = StartNewConnection(ref conn);
                    if (entity.Texts == null)
                    {
                        entity.Texts = new Dictionary<string, Text>();
                    }
                    else
                        entity.Texts.Clear();

                    if (entity.TextsId.HasElement())
                    {
                        for (int i = 0; i < entity.TextsId.Count; i++)
                        {
                            var idtext = entity.TextsId.ElementAt(i);
                            if (!ID.IsDummyId(idtext.Value))
                            {
                                ReloadId(idtext.Value);
                                Text t = SelectBy(idtext.Value, conn);
                                if (t == null)
                                {
                                    entity.TextsId.Remove(idtext.Key);
                                    i--;
                                    continue;
                                }
                                else
                                    entity.Texts.Add(idtext.Key, t);
                            }
                        }
                    }
                }
                return;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (newConnect)
                    EndNewConnection(conn);
            }
        }

        ///<inheritdoc/>
        public void UpdateEntityTexts(ComputableEntity entity, IConnectionDal conn)
        {
            bool newConnect = false;
            Dictionary<string, object> data = new Dictionary<string, object>();
            try
            {
                using (acCurDoc.LockDocument())
                {
                    newConnect = StartNewConnection(ref conn);
                    Transaction acTrans = (Transaction)conn.CurrentTransaction;

                    ObjectId polId = AcadHelper.LoadId(acCurDb, entity.Face.Id);
                    if (polId.IsNull)
                    {
                        return;
                    }
                    using (Autodesk.AutoCAD.DatabaseServices.Polyline pol = acTrans.GetObject(polId, OpenMode.ForWrite, false, true) as Autodesk.AutoCAD.DatabaseServices.Polyline)
                    {
                        if (pol == null)
                        {
                            return;
                        }

                        data.Add(AcadEntityDataKeys.TextsHandle, Wrapper.WriteTexts(entity));
                        SetExtensionDictionary(pol, acTrans, RoomDictionaryKeys.TextKeys, data);
                    }
                }
                return;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (newConnect)
                    EndNewConnection(conn);
            }
        }

        /// <inheritdoc/>
        public object GetViewForLabel(ComputableEntity entity, View view, ref string key)
        {
            return null;
        }

        public void AddWindowInfo(Text refText, Window window, LabelDetails ld)
        {
            if (ld.buildingRef)
                refText.Content += window.BuildingName + NewLine;

            if (ld.floorRef)
                refText.Content += window.FloorName + NewLine;

            if (ld.idRef)
            {
                string newLine = (ld.roomRef) ? "/" + window.RoomName : "";
                refText.Content += window.Name + newLine + NewLine;
            }

            if (ld.flatNo && !string.IsNullOrWhiteSpace(window.Description))
                refText.Content += window.Description + NewLine;
        }

        public void AddRoomInfo(Text refText, Room room, LabelDetails ld)
        {
            if (ld.buildingRef)
                refText.Content += room.BuildingName + NewLine;

            if (ld.floorRef)
                refText.Content += room.FloorName + NewLine;

            if (ld.idRef)
                refText.Content += room.Name + NewLine;

            if (ld.roomUse)
                refText.Content += room.RoomType + NewLine;

            if (ld.flatNo && !string.IsNullOrWhiteSpace(room.Description))
                refText.Content += room.Description + NewLine;
        }

        public void AddAmenityInfo(Text refText, Amenity amenity, LabelDetails ld)
        {
            if (ld.buildingRef)
                refText.Content += amenity.BuildingName + NewLine;

            if (ld.floorRef)
                refText.Content += amenity.FloorName + NewLine;

            if (ld.idRef)
                refText.Content += amenity.Name + NewLine;
        }
    }
}
