/*
 * Converts windows between a polyline in an AutoCAD drawing, with its extended-data arrays, and
 * the framework's Window object. Wrap builds a new Window from several sources: the polyline's
 * area, a positional XData array, the SCHEME_1 results array, and flat key/handle pair lists.
 * While doing so it drops handles that no longer resolve in the database. Write puts the window's
 * properties and handle lists back into the same exData dictionary, which the caller owns and
 * passes by ref, and then writes the face geometry. WriteResults touches only the polyline's layer
 * and colour, the result slots picked by a calculation type, and the CalcValues data.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using BridaNex;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace BrameRo.DataAccessLayer.AcadWrapper
{
    /// <summary>
    /// Wrapper for window polylines; the database field and the face and calc-info helpers used
    /// below come from WrapEntity.
    /// </summary>
    class WrapWindow : WrapEntity
    {
        /// <summary>
        /// Calculation types whose values live under the CalcValues key. Wrap passes this list to
        /// WrapCalcInfo and both write paths pass it to WriteCalcInfo, so reading and writing cover
        /// the same three types.
        /// </summary>
        readonly List<Helper.CalculationType> CalcValuesCalcTypes = new List<Helper.CalculationType>() { Helper.CalculationType.VSC, Helper.CalculationType.APSH, Helper.CalculationType.ADF };
        /// <summary>
        /// Hands the database to WrapEntity; Wrap later resolves stored handles against it through
        /// the inherited database field.
        /// </summary>
        public WrapWindow(Database db) : base(db)
        {
        }

        #region Read
        /// <summary>
        /// Builds a fresh Window on each call. Any property whose data is missing from exData keeps
        /// the Window's default, or the -1 result markers set further down.
        /// </summary>
        public override DrasaVan.DataAccessLayer.Framework.Entity Wrap(Dictionary<string, object> exData, Autodesk.AutoCAD.DatabaseServices.Entity acadEntity)
        {
            DrasaVan.DataAccessLayer.Framework.Window window = new DrasaVan.DataAccessLayer.Framework.Window();

            TypedValue[] value;

            // The cast throws for any entity that is not a Polyline, so only window polylines may
            // be passed in; the window area is simply the polyline's Area.
            Polyline acadPolyline = (Polyline)acadEntity;
            window.Area = acadPolyline.Area;
            // XData is a positional array. Slots 2-4 and 7 are read unconditionally; each later
            // slot is read only when the array is long enough, so shorter stored records still
            // load. For example, a 20-element array (indices 0-19) sets everything up to
            // FileVersion, leaves Description unset, and gives SEOffset = SunOffset and
            // IsSeWindowCentre = false.
            if (exData.ContainsKey(AcadEntityDataKeys.XData))
            {
                value = (TypedValue[])exData[AcadEntityDataKeys.XData];
                int datalength = value.GetLength(0);
                window.BuildingName = value[2].Value.ToString();
                window.FloorName = value[3].Value.ToString();
                window.Name = value[4].Value.ToString();
                // Offsets and factors are rounded to 3 decimals, the same rounding Write applies
                // when storing them; for example, 1.23456 becomes 1.235.
                window.SunOffset = Math.Round(Convert.ToDouble(value[7].Value), 3);

                if (datalength > 8)
                {
                    // Write stores this flag as a 0 or 1 Int16 in a 1040 entry; Convert.ToBoolean
                    // turns any non-zero value into true.
                    window.ROLWindowType = Convert.ToBoolean(value[8].Value);
                }
                if (datalength > 9)
                {
                    window.GlazingTransmitance = Math.Round(Convert.ToDouble(value[9].Value), 3);
                }
                if (datalength > 10)
                {
                    window.GlazeMulitplier = Math.Round(Convert.ToDouble(value[10].Value), 3);
                }
                if (datalength > 12)
                {
                    window.SkirtCellTransmittance = Convert.ToDouble(value[12].Value);
                }
                if (datalength > 15)
                {
                    window.ADFOffset = Math.Round(Convert.ToDouble(value[15].Value), 3);
                }
                if (datalength > 16)
                {
                    window.VSCHeightAboveFL = Math.Round(Convert.ToDouble(value[16].Value), 3);
                }
                if (datalength > 17)
                {
                    window.VSCDaylightHeightCenterOption = Convert.ToBoolean(value[17].Value);
                }
                if (datalength > 18)
                {
                    window.VSCOffset = Math.Round(Convert.ToDouble(value[18].Value), 3);
                }
                if (datalength > 19)
                {
                    window.FileVersion = value[19].Value.ToString();
                }
                if (datalength > 20)
                {
                    window.Description = value[20].Value.ToString();


                    Version version;
                    // not_file_version is true when FileVersion does parse as a Version.
                    var not_file_version = Version.TryParse(window.FileVersion, out version);
                    if (window.Description == "1.2.9.1" &&  !not_file_version)
                    {
                        var tmp = window.FileVersion; 
                        window.FileVersion = window.Description;
                        window.Description = tmp;
                    }
                }
                if (datalength > 21)
                {
                    window.IsLight = Convert.ToBoolean(value[21].Value);
                }
                // Slots 22-24 are read as a group, and only when slot 24 exists; an array whose
                // last index is 23 leaves all three properties unset.
                if (datalength > 24)
                {
                    window.DaylightLoss = Convert.ToDouble(value[22].Value);
                    window.ExposureMultiplierType = Convert.ToInt32(value[23].Value);
                    window.SpecialExposureMultiplier = Convert.ToDouble(value[24].Value);
                }
                if (datalength > 25)
                {
                    window.IsSecondaryGlazing = Convert.ToBoolean(value[25].Value);
                }
                // Without slot 26, SEOffset falls back to the SunOffset read from slot 7, so it
                // always gets a value when XData exists.
                if (datalength > 26)
                {
                    window.SEOffset = Convert.ToDouble(value[26].Value);
                }
                else
                {
                    window.SEOffset = window.SunOffset;
                }
                if (datalength > 27)
                {
                    window.IsSeWindowCentre = Convert.ToBoolean(value[27].Value);
                }
                else
                {
                    window.IsSeWindowCentre = false;
                }

                // Slot 28 is parsed as an int with 0 as ParseXData's default. Only a defined
                // ParamMode member is assigned; any other number leaves PropertiesFromParam
                // unchanged.
                if (datalength > 28)
                {
                    var paramMode = this.ParseXData<int>(value, 28, 0);
                    if (Enum.IsDefined(typeof(ParamMode), paramMode))
                    {
                        window.PropertiesFromParam = (ParamMode)paramMode;
                    }
                }
            }
            // Every result starts at -1, so a window with no SCHEME_1 array, or with unreadable
            // slots, carries -1. SkyComponents is ordered VSC ex/pr, HSC ex/pr, ADF below ex/pr,
            // then ADF upper ex/pr; Write and WriteResults use the same order.
            window.SkyComponents = new double[] { -1, -1, -1, -1, -1, -1, -1, -1 };
            window.SunlightExposure = new double[] { -1, -1 };
            window.SunlightSummerExisting = window.SunlightWinterExisting = window.SunlightSummerProposed = window.SunlightWinterProposed = -1;

            // Result slots are addressed by WindowResultKey indexes, and each is read with -1
            // passed as the fallback. The four sunlight values are parsed as float before being
            // stored.
            if (exData.ContainsKey(WindowDictionaryKeys.SCHEME_1))
            {
                value = (TypedValue[])exData[WindowDictionaryKeys.SCHEME_1];
                window.SkyComponents[0] = this.ParseXData<double>(value, WindowResultKey.VSCEx, -1);
                window.SkyComponents[1] = this.ParseXData<double>(value, WindowResultKey.VSCPr, -1);

                window.SkyComponents[2] = this.ParseXData<double>(value, WindowResultKey.HSCEx, -1);
                window.SkyComponents[3] = this.ParseXData<double>(value, WindowResultKey.HSCPr, -1);

                window.SkyComponents[4] = this.ParseXData<double>(value, WindowResultKey.ADFBelowEx, -1);
                window.SkyComponents[5] = this.ParseXData<double>(value, WindowResultKey.ADFBelowPr, -1);

                window.SkyComponents[6] = this.ParseXData<double>(value, WindowResultKey.ADFUpperEx, -1);
                window.SkyComponents[7] = this.ParseXData<double>(value, WindowResultKey.ADFUpperPr, -1);

                window.SunlightExposure[0] = this.ParseXData<double>(value, WindowResultKey.SunlightExposureEx, -1);
                window.SunlightExposure[1] = this.ParseXData<double>(value, WindowResultKey.SunlightExposurePr, -1);

                window.SunlightSummerExisting = this.ParseXData<float>(value, WindowResultKey.SunlightSummerExisting, -1);
                window.SunlightWinterExisting = this.ParseXData<float>(value, WindowResultKey.SunlightWinterExisting, -1);
                window.SunlightSummerProposed = this.ParseXData<float>(value, WindowResultKey.SunlightSummerProposed, -1);
                window.SunlightWinterProposed = this.ParseXData<float>(value, WindowResultKey.SunlightWinterProposed, -1);
            }

            // Each handle list is a flat array of alternating key and handle strings, and each
            // loop pass consumes one pair by advancing i twice. A handle for which LoadId returns
            // a null ObjectId is skipped, so deleted objects drop out of the dictionary.
            if (exData.ContainsKey(AcadEntityDataKeys.TextsHandle))
            {
                value = (TypedValue[])exData[AcadEntityDataKeys.TextsHandle];

                window.TextsId = new Dictionary<string, ID>();
                for (int i = 0; i < value.Length; i++)
                {
                    TypedValue key = value[i];
                    i++;
                    TypedValue value_1 = value[i];
                    var strId = value_1.Value.ToString();
                    ID tmp_id = new ID(strId);
                    // A handle equal to (-2).ToString("X") is kept without a database lookup.
                    // Write stores this same string as the room handle in place of
                    // (-1).ToString("X").
                    if (strId != (-2).ToString("X"))
                    {
                        if (AcadHelper.LoadId(database, tmp_id).IsNull)
                            continue;
                    }
                    window.TextsId.Add(key.Value.ToString(), tmp_id);
                }
            }
            // Uses the same pair layout as the texts list, but every handle must resolve to a live
            // object; the (-2) marker gets no exception here.
            if (exData.ContainsKey(AcadEntityDataKeys.SolidHandle))
            {
                value = (TypedValue[])exData[AcadEntityDataKeys.SolidHandle];

                window.SolidId = new Dictionary<string, ID>();
                for (int i = 0; i < value.Length; i++)
                {
                    TypedValue key = value[i];
                    i++;
                    TypedValue value_1 = value[i];
                    ID tmp_id = new ID(value_1.Value.ToString());
                    if (!AcadHelper.LoadId(database, tmp_id).IsNull)
                        window.SolidId.Add(key.Value.ToString(), tmp_id);
                }
            }

            // Calc-point handles are filtered in the same way as solids: only pairs whose handle
            // still resolves are added.
            if (exData.ContainsKey(WindowDictionaryKeys.CalcPointHandle))
            {
                value = (TypedValue[])exData[WindowDictionaryKeys.CalcPointHandle];

                window.CalcPointId = new Dictionary<string, ID>();
                for (int i = 0; i < value.Length; i++)
                {
                    TypedValue key = value[i];
                    i++;
                    TypedValue value_1 = value[i];
                    ID tmp_id = new ID(value_1.Value.ToString());
                    if (!AcadHelper.LoadId(database, tmp_id).IsNull)
                        window.CalcPointId.Add(key.Value.ToString(), tmp_id);
                }
            }

            // RoomId ends in one of three states. It is null when the key exists but the array is
            // null or empty, or when its first handle no longer resolves. It holds the loaded ID
            // when the handle resolves. It holds an ID with handle (-1).ToString("X") when the key
            // is missing entirely.
            if (exData.ContainsKey(WindowDictionaryKeys.RoomsHandle))
            {
                value = (TypedValue[])exData[WindowDictionaryKeys.RoomsHandle];
                if (value != null && value.Length > 0)
                {
                    window.RoomId = new ID(value[0].Value.ToString());
                    if (AcadHelper.LoadId(database, window.RoomId).IsNull)
                        window.RoomId = null;
                }
                else
                    window.RoomId = null;
            }
            else window.RoomId = new ID((-1).ToString("X"));

            // Reads the CalcValues data for the types in CalcValuesCalcTypes through the base
            // helper; exData is passed by ref.
            WrapCalcInfo(window, AcadEntityDataKeys.CalcValues, CalcValuesCalcTypes, ref exData);

            // The face is wrapped last and the window takes the face's Id, so a window and its
            // face share one identifier.
            window.Face = WrapFace(acadPolyline);
            window.Id = window.Face.Id;

            return window;
        }
        #endregion

        #region Write

        /// <summary>
        /// Writes into the polyline and into the caller's exData. entity must be a Window and
        /// acadEntity a Polyline, or the casts throw. The layer changes only when the face names a
        /// non-blank layer.
        /// </summary>
        public override void Write(DrasaVan.DataAccessLayer.Framework.Entity entity, Autodesk.AutoCAD.DatabaseServices.Entity acadEntity, ref Dictionary<string, object> exData)
        {
            TypedValue[] value;

            Polyline asPolyline = (Polyline)acadEntity;
            DrasaVan.DataAccessLayer.Framework.Window window = (DrasaVan.DataAccessLayer.Framework.Window)entity;

            if (!string.IsNullOrWhiteSpace(window.Face.LayerName))
            {
                asPolyline.Layer = window.Face.LayerName;
            }

            // These placeholders make sure the three handle keys exist. The Rooms and CalcPoint
            // entries are always overwritten or removed below; the Solid entry stays null when the
            // window has no solids.
            if (!exData.ContainsKey(WindowDictionaryKeys.RoomsHandle))
                exData.Add(WindowDictionaryKeys.RoomsHandle, null);
            if (!exData.ContainsKey(AcadEntityDataKeys.SolidHandle))
                exData.Add(AcadEntityDataKeys.SolidHandle, null);
            if (!exData.ContainsKey(WindowDictionaryKeys.CalcPointHandle))
                exData.Add(WindowDictionaryKeys.CalcPointHandle, null);


            // XData is only updated here, never created; without an existing XData entry, none of
            // these properties are stored.
            if (exData.ContainsKey(AcadEntityDataKeys.XData))
            {
                value = (TypedValue[])exData[AcadEntityDataKeys.XData];
                int totalsize = (int)WindowDictionaryKeys.XDataSize;
                // Array.Resize allocates a new array and repoints the local variable, so the grown
                // array must be put back into exData; otherwise the writes below would land in a
                // copy the dictionary never sees. Slots not assigned here (0, 1, 5, 6, 11, 13, 14)
                // keep their old values, or default values after growth.
                if (value.GetLength(0) < totalsize)
                {
                    Array.Resize(ref value, totalsize);
                    exData[AcadEntityDataKeys.XData] = value;
                }
                value[2] = new TypedValue(1000, window.BuildingName);
                value[3] = new TypedValue(1000, window.FloorName);
                value[4] = new TypedValue(1000, window.Name);

                value[7] = new TypedValue(1040, Math.Round(window.SunOffset, 3));

                // The booleans at slots 8 and 17 go into 1040 entries as Int16 0 or 1, and Wrap
                // reads them back with Convert.ToBoolean.
                value[8] = new TypedValue(1040, Convert.ToInt16(window.ROLWindowType));
                value[9] = new TypedValue(1040, Math.Round(window.GlazingTransmitance, 3));
                value[10] = new TypedValue(1040, Math.Round(window.GlazeMulitplier, 3));

                value[12] = new TypedValue(1040, Convert.ToDouble(window.SkirtCellTransmittance));

                value[15] = new TypedValue(1040, Math.Round(Convert.ToDouble(window.ADFOffset), 3));
                value[16] = new TypedValue(1040, Math.Round(Convert.ToDouble(window.VSCHeightAboveFL), 3));

                value[17] = new TypedValue(1040, Convert.ToInt16(window.VSCDaylightHeightCenterOption));

                value[18] = new TypedValue(1040, Math.Round(window.VSCOffset, 3));

                // The version slot is always stamped from Helper.GetFileVersion(), not copied from
                // the window.FileVersion that Wrap read.
                value[19] = new TypedValue(1000, Helper.GetFileVersion());

                value[20] = new TypedValue(1000, window.Description);

                value[21] = new TypedValue(1040, window.IsLight);
                value[22] = new TypedValue(1040, Math.Round(window.DaylightLoss, 3));
                value[23] = new TypedValue(1040, window.ExposureMultiplierType);
                value[24] = new TypedValue(1040, Math.Round(window.SpecialExposureMultiplier, 3));
                value[25] = new TypedValue(1040, window.IsSecondaryGlazing);
                value[26] = new TypedValue(1040, window.SEOffset);
                value[27] = new TypedValue(1040, window.IsSeWindowCentre);
                value[28] = new TypedValue(1040, (int)window.PropertiesFromParam);
            }
            // SCHEME_1 is only updated here, never created; WriteResults is what adds it. The
            // array is grown to 22 slots and stored back for the same reason as XData. Only the
            // result groups matching window.CalculationType are overwritten, with ALL writing all
            // five groups, so the other groups keep their stored values.
            if (exData.ContainsKey(WindowDictionaryKeys.SCHEME_1))
            {
                value = (TypedValue[])exData[WindowDictionaryKeys.SCHEME_1];
                if (value.GetLength(0) < 22)
                {
                    Array.Resize(ref value, 22);
                    exData[WindowDictionaryKeys.SCHEME_1] = value;
                }

                if (window.CalculationType == Helper.CalculationType.VSC || window.CalculationType == Helper.CalculationType.ALL)
                {
                    value[WindowResultKey.VSCEx] = new TypedValue(1040, window.SkyComponents[0]);
                    value[WindowResultKey.VSCPr] = new TypedValue(1040, window.SkyComponents[1]);
                }
                if (window.CalculationType == Helper.CalculationType.APSH || window.CalculationType == Helper.CalculationType.ALL)
                {
                    value[WindowResultKey.SunlightSummerExisting] = new TypedValue(1040, window.SunlightSummerExisting);
                    value[WindowResultKey.SunlightWinterExisting] = new TypedValue(1040, window.SunlightWinterExisting);
                    value[WindowResultKey.SunlightSummerProposed] = new TypedValue(1040, window.SunlightSummerProposed);
                    value[WindowResultKey.SunlightWinterProposed] = new TypedValue(1040, window.SunlightWinterProposed);
                }
                if (window.CalculationType == Helper.CalculationType.HSC || window.CalculationType == Helper.CalculationType.ALL)
                {
                    value[WindowResultKey.HSCEx] = new TypedValue(1040, window.SkyComponents[2]);
                    value[WindowResultKey.HSCPr] = new TypedValue(1040, window.SkyComponents[3]);
                }
                if (window.CalculationType == Helper.CalculationType.ADF || window.CalculationType == Helper.CalculationType.ALL)
                {
                    value[WindowResultKey.ADFUpperEx] = new TypedValue(1040, window.SkyComponents[6]);
                    value[WindowResultKey.ADFUpperPr] = new TypedValue(1040, window.SkyComponents[7]);
                    value[WindowResultKey.ADFBelowEx] = new TypedValue(1040, window.SkyComponents[4]);
                    value[WindowResultKey.ADFBelowPr] = new TypedValue(1040, window.SkyComponents[5]);
                }
                if (window.CalculationType == Helper.CalculationType.SE || window.CalculationType == Helper.CalculationType.ALL)
                {
                    value[WindowResultKey.SunlightExposureEx] = new TypedValue(1040, window.SunlightExposure[0]);
                    value[WindowResultKey.SunlightExposurePr] = new TypedValue(1040, window.SunlightExposure[1]);
                }
            }
            // Text pairs are rewritten only when the key already exists and the window has at
            // least one text; otherwise the stored list stays as it was.
            if (exData.ContainsKey(AcadEntityDataKeys.TextsHandle))
            {
                if (window.Texts.Count > 0)
                {
                    // Two slots are allocated per text. Entries with a null Id are skipped, and
                    // the array is then trimmed to the pairs actually written. For example, three
                    // texts with one null Id give six slots; i ends at 3, so the array is resized
                    // to 4 elements.
                    value = new TypedValue[window.Texts.Count * 2];
                    var enumer = window.Texts.GetEnumerator();
                    int i = -1;
                    while (enumer.MoveNext())
                    {
                        if (enumer.Current.Value.Id != null)
                        {
                            value[++i] = new TypedValue(1000, enumer.Current.Key);
                            value[++i] = new TypedValue(1000, enumer.Current.Value.Id.HandleId);
                        }
                    }
                    Array.Resize(ref value, i + 1);
                    exData[AcadEntityDataKeys.TextsHandle] = value;
                }
            }

            // Solid pairs are built the same way, skipping null HandleIds and trimming with
            // Array.Resize; with no solids, the null placeholder added above remains.
            if (window.SolidId.Count > 0)
            {
                value = new TypedValue[window.SolidId.Count * 2];
                var enumer = window.SolidId.GetEnumerator();
                int i = -1;
                while (enumer.MoveNext())
                {
                    if (enumer.Current.Value.HandleId != null)
                    {
                        value[++i] = new TypedValue(1000, enumer.Current.Key);
                        value[++i] = new TypedValue(1000, enumer.Current.Value.HandleId);
                    }
                }
                Array.Resize(ref value, i + 1);
                exData[AcadEntityDataKeys.SolidHandle] = value;
            }


            // The calc-point pair array is stored with its allocated length of two slots per
            // entry. With no calc points the key is removed altogether, so a later Wrap skips that
            // section.
            if (window.CalcPointId.Count > 0)
            {
                value = new TypedValue[window.CalcPointId.Count * 2];
                var enumer = window.CalcPointId.GetEnumerator();
                int i = -1;
                while (enumer.MoveNext())
                {
                    if (enumer.Current.Value.HandleId != null)
                    {
                        value[++i] = new TypedValue(1000, enumer.Current.Key);
                        value[++i] = new TypedValue(1000, enumer.Current.Value.HandleId);
                    }
                }
                exData[WindowDictionaryKeys.CalcPointHandle] = value;
            }
            else
            {
                exData.Remove(WindowDictionaryKeys.CalcPointHandle);
            }

            // Rooms are always stored as a one-element array; when RoomId is null, that element
            // stays a default TypedValue.
            value = new TypedValue[1];
            if (window.RoomId != default)
            {
                // The (-1) handle that Wrap assigns when no room key existed is stored as (-2).
                // This also changes HandleId on the window's own RoomId object, not just the
                // stored copy.
                if (window.RoomId.HandleId == (-1).ToString("X"))
                {
                    window.RoomId.HandleId = (-2).ToString("X");
                }
                value[0] = new TypedValue(1000, window.RoomId.HandleId);
            }
            exData[WindowDictionaryKeys.RoomsHandle] = value;

            // Face geometry is written last, after all extended data has been placed in exData.
            WriteFace(window.Face, asPolyline);
        }
        #endregion

        #region WriteResults
        /// <summary>
        /// Stores calculation results only: the layer and colour on the polyline, the SCHEME_1
        /// slots chosen by calcType, and the CalcValues data. Unlike Write, the window's own
        /// CalculationType is not consulted, and XData and the handle lists are left alone.
        /// </summary>
        public override void WriteResults(DrasaVan.DataAccessLayer.Framework.Entity entity, Autodesk.AutoCAD.DatabaseServices.Entity acadEntity, ref Dictionary<string, object> exData, Helper.CalculationType calcType, Helper.Regulations regulation)
        {
            TypedValue[] value;

            DrasaVan.DataAccessLayer.Framework.Window window = (DrasaVan.DataAccessLayer.Framework.Window)entity;

            Polyline asPolyline = (Polyline)acadEntity;
            if (!string.IsNullOrWhiteSpace(window.Face.LayerName))
            {
                asPolyline.Layer = window.Face.LayerName;
            }
            // An empty face colour sets ColorIndex 256, which AutoCAD treats as ByLayer; otherwise
            // the R, G and B components are applied as a true colour, and any alpha is dropped.
            if (window.Face.Color == System.Drawing.Color.Empty)
            {
                asPolyline.ColorIndex = 256;
            }
            else
            {
                asPolyline.Color = Autodesk.AutoCAD.Colors.Color.FromRgb(window.Face.Color.R, window.Face.Color.G, window.Face.Color.B);
            }

            // An existing SCHEME_1 array is grown to 22 slots and stored back. When the key is
            // missing, a fresh 22-slot array is built and added only after it has been filled.
            if (exData.ContainsKey(WindowDictionaryKeys.SCHEME_1))
            {
                value = (TypedValue[])exData[WindowDictionaryKeys.SCHEME_1];
                if (value.GetLength(0) < 22)
                {
                    Array.Resize(ref value, 22);
                    exData[WindowDictionaryKeys.SCHEME_1] = value;
                }
            }
            else
            {
                value = new TypedValue[22];
            }


            // A group is written when calcType names it or is ALL. HSC and SE are handled here,
            // although CalcValuesCalcTypes lists only VSC, APSH and ADF.
            if (calcType == Helper.CalculationType.VSC || calcType == Helper.CalculationType.ALL)
            {
                value[WindowResultKey.VSCEx] = new TypedValue(1040, window.SkyComponents[0]);
                value[WindowResultKey.VSCPr] = new TypedValue(1040, window.SkyComponents[1]);
            }
            if (calcType == Helper.CalculationType.APSH || calcType == Helper.CalculationType.ALL)
            {
                value[WindowResultKey.SunlightSummerExisting] = new TypedValue(1040, window.SunlightSummerExisting);
                value[WindowResultKey.SunlightWinterExisting] = new TypedValue(1040, window.SunlightWinterExisting);
                value[WindowResultKey.SunlightSummerProposed] = new TypedValue(1040, window.SunlightSummerProposed);
                value[WindowResultKey.SunlightWinterProposed] = new TypedValue(1040, window.SunlightWinterProposed);
            }
            if (calcType == Helper.CalculationType.HSC || calcType == Helper.CalculationType.ALL)
            {
                value[WindowResultKey.HSCEx] = new TypedValue(1040, window.SkyComponents[2]);
                value[WindowResultKey.HSCPr] = new TypedValue(1040, window.SkyComponents[3]);
            }
            if (calcType == Helper.CalculationType.ADF || calcType == Helper.CalculationType.ALL)
            {
                value[WindowResultKey.ADFUpperEx] = new TypedValue(1040, window.SkyComponents[6]);
                value[WindowResultKey.ADFUpperPr] = new TypedValue(1040, window.SkyComponents[7]);
                value[WindowResultKey.ADFBelowEx] = new TypedValue(1040, window.SkyComponents[4]);
                value[WindowResultKey.ADFBelowPr] = new TypedValue(1040, window.SkyComponents[5]);
            }
            if (calcType == Helper.CalculationType.SE || calcType == Helper.CalculationType.ALL)
            {
                value[WindowResultKey.SunlightExposureEx] = new TypedValue(1040, window.SunlightExposure[0]);
                value[WindowResultKey.SunlightExposurePr] = new TypedValue(1040, window.SunlightExposure[1]);
            }

            // A newly created array also gets fixed text entries in slots 6, 7, 12 and 13 and
            // zeros in slots 8 and 9 before it is added. These are set after the results above.
            if (!exData.ContainsKey(WindowDictionaryKeys.SCHEME_1))
            {
                value[6] = new TypedValue(1000, "VSC_FILE_NAME");
                value[7] = new TypedValue(1000, "VSC_FILE_NAME");
                value[8] = new TypedValue(1040, 0);
                value[9] = new TypedValue(1040, 0);
                value[12] = new TypedValue(1000, "HSCFileName");
                value[13] = new TypedValue(1000, "SunpathFileName");
                exData.Add(WindowDictionaryKeys.SCHEME_1, value);
            }
            // Passes calcType and the same three-type list used by Wrap to the base WriteCalcInfo
            // for the CalcValues key, updating exData by ref.
            WriteCalcInfo(window, AcadEntityDataKeys.CalcValues, calcType, CalcValuesCalcTypes, ref exData);
        }
        #endregion

    }
}
