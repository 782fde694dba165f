/*
 * Maps a room between an AutoCAD polyline, with its named arrays of TypedValue in the extension
 * dictionary, and a Room entity. Wrap rebuilds a Room in a fixed order: geometry from the
 * polyline, settings from fixed XData slots, results and climate factor strings from AreaValues
 * (each later group guarded by the record's length), then grids, triangles, windows, texts, solids
 * and contour handles. Write updates records already in the dictionary, resizing short ones.
 * WriteResults writes only the slots for one calculation type and regulation, and creates the
 * AreaValues and PreAreaValues arrays when they are missing. WrapClimateData and WriteClimateData
 * turn a factor array into one comma-separated string and back, and the contour helpers match
 * ContourIds entries to dictionary keys by index.
 */
using Autodesk.AutoCAD.DatabaseServices;
using BridaNex;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;

using System;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;

using RoomDictionaryKeys = BrameRo.DataAccessLayer.RoomDictionaryKeys;
using AutodeskPolyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using AcadEntity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Entity = DrasaVan.DataAccessLayer.Framework.Entity;
using Face = DrasaVan.DataAccessLayer.Framework.Face;

namespace BrameRo.DataAccessLayer.AcadWrapper
{
    /// <summary>
    /// Reading and writing share every slot number, array order and string format listed in the
    /// comments below, so a position changed in Wrap must change in Write and WriteResults as well.
    /// </summary>
    public class WrapRoom : WrapEntity
    {
        /// <summary>
        /// The calculation types handed to both WrapCalcInfo and WriteCalcInfo for the CalcValues
        /// record, so adding or removing one changes reading and writing together. Of the types
        /// used elsewhere in this class, PointInTime, APSH and AMENITY are not listed.
        /// </summary>
        private readonly List<CalculationType> CalcValuesCalcTypes = new List<CalculationType>()
        { 
            CalculationType.ROL, 
            CalculationType.DD, 
            CalculationType.DF, 
            CalculationType.SDA, 
            CalculationType.ASE, 
            CalculationType.View, 
            CalculationType.SE, 
            CalculationType.UDI,
            CalculationType.SGA,
            CalculationType.DI,
            CalculationType.ROLDF,
        };

        /// <summary>
        /// Only passes db to WrapEntity; this class keeps no other state of its own apart from the
        /// fixed type list above.
        /// </summary>
        public WrapRoom(Database db) : base(db)
        {
        }

        /// <summary>
        /// Turns one stored comma-separated string into dict[calcType]. A string with exactly as
        /// many values as defaultValues.Result replaces the default outright. A shorter one
        /// overwrites the front of defaultValues in place: with defaults {a, b, c}, "1,2" gives {1,
        /// 2, c}. A longer one is ignored and the defaults stay. Every exit path, including an
        /// exception, ends in the finally block, which adds defaultValues when the key is still
        /// missing.
        /// </summary>
        private void WrapClimateData(ref Dictionary<CalculationType, DoubleArrayWrapper> dict, CalculationType calcType, string xDataValue, DoubleArrayWrapper defaultValues)
        {
            // dict is passed by ref, so a null dictionary is replaced by a new one that the
            // caller's variable then holds. Callers rely on this when they later index the same
            // variable without a null check.
            if (dict == null)
            {
                dict = new Dictionary<CalculationType, DoubleArrayWrapper>();
            }

            try
            {
                // A null xDataValue throws here. The catch returns, and the finally block still
                // stores defaultValues under calcType.
                var splitted = xDataValue.Split(',');
                DoubleArrayWrapper values = new DoubleArrayWrapper();


                // Split never returns an empty array, so a blank string yields one blank piece.
                // That case is excluded so an empty record keeps the defaults. Each piece is
                // parsed on its own, and TryParse leaves 0 for a piece it cannot read: "0.4,x,0.6"
                // becomes {0.4, 0, 0.6}.
                if (splitted.Length > 1 || (splitted.Length == 1 && !string.IsNullOrWhiteSpace(splitted[0])))
                {
                    values.Result = new double[splitted.Length];
                    for (int i = 0; i < splitted.Length; i++)
                    {
                        double.TryParse(splitted[i], out values.Result[i]);
                    }
                }

                if (values.Result.HasElement())
                {
                    if (values.Result.Length == defaultValues.Result.Length)
                    {
                        // The indexer overwrites any entry already under calcType, including one
                        // the room held before Wrap started.
                        dict[calcType] = values;
                        return;
                    }
                    else if (values.Result.Length < defaultValues.Result.Length)
                    {
                        for (int i = 0; i < values.Result.Length; i++)
                        {
                            // This changes the caller's default wrapper itself. The partly
                            // overwritten object is what the finally block then stores, and it may
                            // also be the same object placed under other keys as a default.
                            defaultValues.Result[i] = values.Result[i];
                        }
                    }
                }
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {

                // Adds only when the key is missing. An entry that was already there is kept as it
                // was, and values copied into defaultValues by a shorter list are then not stored
                // anywhere in dict.
                if (!dict.ContainsKey(calcType))
                {
                    dict.Add(calcType, defaultValues);
                }
            }

        }

        /// <summary>
        /// The reverse of WrapClimateData: every value is prefixed with a comma and the first
        /// character is then removed, so {0.5, 2} builds ",0.5,2" and returns "0.5,2". A null
        /// dictionary, a missing key or a null wrapper gives an empty string. An empty Result
        /// leaves the string empty, so Remove(0, 1) throws, and the catch returns an empty string
        /// too; a null Result ends the same way.
        /// </summary>
        public string WriteClimateData(Dictionary<CalculationType, DoubleArrayWrapper> dict, CalculationType calcType)
        {
            string xDataValue = string.Empty;
            try
            {
                if (dict != null && dict.ContainsKey(calcType) && dict[calcType] != null)
                {
                    foreach (var item in dict[calcType].Result)
                    {
                        // Values are formatted with the current culture, the same culture that
                        // double.TryParse uses when WrapClimateData reads them back.
                        xDataValue = string.Format("{0},{1}", xDataValue, item);
                    }
                    return xDataValue.Remove(0, 1);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Parses the text that WriteFaceInfoAtReg produces: the area, then the centre's X, Y and
        /// Z. Both outputs are reset first, so a blank string leaves the area at -1 and the centre
        /// null. "12.5,1,2,3" gives area 12.5 and centre (1, 2, 3); ",,," gives area -1 and a null
        /// centre.
        /// </summary>
        private void WrapFaceInfoAtReg(string faceInfo, ref double faceAreaAtReg, ref Point3D faceCentreAtReg)
        {
            faceAreaAtReg = -1;
            faceCentreAtReg = null;
            if (string.IsNullOrWhiteSpace(faceInfo)) return;
            var splitData = faceInfo.Split(',');
            if (splitData.Length == 0) return;
            // TryParse writes 0 into faceAreaAtReg when it fails, so the -1 has to be set again.
            if (!double.TryParse(splitData[0], out faceAreaAtReg)) faceAreaAtReg = -1;
            // A centre needs at least four pieces, so the three-piece text written for a face
            // without a centre leaves it null. The single & makes all three parses run, and the
            // point is built only if every one of them succeeds.
            if (splitData.Length > 3)
                if (double.TryParse(splitData[1], out var centX) & double.TryParse(splitData[2], out var centY) & double.TryParse(splitData[3], out var centZ))
                    faceCentreAtReg = new Point3D(centX, centY, centZ);
        }

        /// <summary>
        /// Builds the slot 27 text that Wrap loads into Face.AreaAtReg and Face.CentreAtReg. It
        /// records the face's current Area and Centre. A null face gives ",,,", whose empty fields
        /// read back as area -1 and no centre. A face without a centre gives "area,,", which has
        /// three fields and is too short for WrapFaceInfoAtReg to build a centre.
        /// </summary>
        internal static string WriteFaceInfoAtReg(Face roomFace)
        {
            string retval = ",,,";
            if (roomFace != null)
            {
                if (roomFace.Centre != null) retval = $"{roomFace.Area},{roomFace.Centre.X},{roomFace.Centre.Y},{roomFace.Centre.Z}";
                else retval = $"{roomFace.Area},,";
            }

            return retval;
        }


        /// <summary>
        /// Wraps an Autocad Polyline into a Room entity
        /// </summary>
        /// <param name="extDict">extended Dictionary to wrap from</param>
        /// <param name="acadEntity">The Polyline entity</param>
        /// <returns></returns>
        public override Entity Wrap(Dictionary<string, object> extDict, AcadEntity acadEntity)
        {
            // An entity that is not a Polyline throws InvalidCastException here, before any stored
            // data is read.
            AutodeskPolyline polyline = ((AutodeskPolyline)acadEntity);

            #region Wrapping
            // The room takes its id from the wrapped face, so a room and its outline face always
            // share one id. The normal is forced to +Z, the elevation along it is the floor's
            // world Z (the polyline's own elevation runs along its normal, which may point down),
            // and the area comes from the polyline itself, never from stored data.
            Room room = new Room();
            room.Face = WrapFace(polyline);
            room.Face.Normal = new Vector(0, 0, 1);
            room.Face.Elevation = polyline.StartPoint.Z;
            room.Face.Area = polyline.Area;
            room.Id = room.Face.Id;
            #endregion

            // xData is reused for each record in turn; every section below casts its own
            // dictionary entry into it.
            TypedValue[] xData;
            // The settings live in fixed XData slots 2 to 27, and slots 0 and 1 are not touched by
            // this class. Each ParseXData call names a slot and the fallback value to hand to
            // ParseXData. Write stores the same fields in the same slot numbers, so moving a slot
            // in one place means moving it in the other.
            if (extDict.ContainsKey(AcadEntityDataKeys.XData))
            {
                xData = (TypedValue[])extDict[AcadEntityDataKeys.XData];

                room.BuildingName = ParseXData<string>(xData, 2, "");
                room.FloorName = ParseXData<string>(xData, 3, "");
                room.Name = ParseXData<string>(xData, 4, "");
                room.GridSpacing = ParseXData<double>(xData, 5, .3);
                room.CeilingHeight = ParseXData<double>(xData, 6, 2.5);
                room.AvgSurfaceReflectance = ParseXData<double>(xData, 7, .5);
                room.RoomType = ParseXData<string>(xData, 8, "");
                room.RequiredADF = ParseXData<double>(xData, 9, 1.5);
                room.OverideSurfArea = ParseXData<bool>(xData, 10, false);
                room.SurfaceArea = ParseXData<double>(xData, 11, 0);
                room.VSCUsed = ParseXData<double>(xData, 12, 0);
                room.BelowWPFactor = ParseXData<double>(xData, 13, .15);
                room.SplitWindowCalc = ParseXData<bool>(xData, 14, true);
                // WorkingPlaneHeights takes one entry per calculation type, from slot 15 for ROL,
                // 17 for DD and 26 for View. Write stores them back to the same three slots.
                room.WorkingPlaneHeights[CalculationType.ROL] = ParseXData<double>(xData, 15, .8382);
                room.PropertyType = ParseXData<string>(xData, 16, "Residential");
                room.WorkingPlaneHeights[CalculationType.DD] = ParseXData<double>(xData, 17, .85);
                // The stored version decides below how the grid point arrays are laid out, so it
                // has to be read before those arrays. Write always stores the running version from
                // GetFileVersion in this slot. After a Write, the grids are therefore read with
                // the running version's rules.
                room.FileVersion = ParseXData<string>(xData, 18, "1.0.7.0");
                room.Description = ParseXData<string>(xData, 19, "");
                room.RetainContours = ParseXData<bool>(xData, 20, false);
                // Slot 21 is not read. Every wrapped room starts with ReregisterRequired set to
                // true, and Write stores the room's current value back into slot 21.
                room.ReregisterRequired = true;
                room.CeilingReflectance = ParseXData<double>(xData, 22, .7);
                room.WallReflectance = ParseXData<double>(xData, 23, .5);
                room.FloorReflectance = ParseXData<double>(xData, 24, .3);
                room.AreaWeightedAvgReflectance = ParseXData<bool>(xData, 25, false);
                room.WorkingPlaneHeights[CalculationType.View] = ParseXData<double>(xData, 26, 1.2);
                string faceInfo = ParseXData<string>(xData, 27, "");
                // AreaAtReg and CentreAtReg are passed by ref, which C# allows only for fields,
                // not properties. A record without XData never reaches this call, so both keep the
                // values WrapFace left them.
                WrapFaceInfoAtReg(faceInfo, ref room.Face.AreaAtReg, ref room.Face.CentreAtReg);
            }


            #region Default IL arrays
            // New default arrays are made on every call, so rooms never share them.
            // WrapClimateData compares each stored string's count with a default's Result length
            // and may overwrite its leading values in place. Several defaults, such as ilSD, ilDI
            // and ilSSCBREEAM, also go straight into ClimateCalcFactors when their record is too
            // short.
            DoubleArrayWrapper ilRes = RoomResultSizeKey.GetDefaultArray(21);
            DoubleArrayWrapper ilUDI = RoomResultSizeKey.GetDefaultArray(4);
            DoubleArrayWrapper ilDI = RoomResultSizeKey.GetDefaultArray(4);
            DoubleArrayWrapper ilASE = RoomResultSizeKey.GetDefaultArray(3);
            DoubleArrayWrapper ilSE = RoomResultSizeKey.GetDefaultArray(3);
            DoubleArrayWrapper ilSDA = RoomResultSizeKey.GetDefaultArray(5);
            DoubleArrayWrapper ilSD = RoomResultSizeKey.GetDefaultArray(5);
            DoubleArrayWrapper ilSDAEFA = RoomResultSizeKey.GetDefaultArray(3);
            DoubleArrayWrapper ilUDIEFA = RoomResultSizeKey.GetDefaultArray(4);
            DoubleArrayWrapper ilSDABSEN = RoomResultSizeKey.GetDefaultArray(3);
            DoubleArrayWrapper ilDFBSEN = RoomResultSizeKey.GetDefaultArray(3);
            DoubleArrayWrapper ilDFEN = RoomResultSizeKey.GetDefaultArray(5);
            DoubleArrayWrapper ilSGA = RoomResultSizeKey.GetDefaultArray(12);
            DoubleArrayWrapper ilSSCEN = RoomResultSizeKey.GetDefaultArray(3);
            DoubleArrayWrapper ilSSCBSEN = RoomResultSizeKey.GetDefaultArray(3);
            DoubleArrayWrapper ilSSCBREEAM = RoomResultSizeKey.GetDefaultArray(3);
            DoubleArrayWrapper ilROLDF = RoomResultSizeKey.GetDefaultArray(3);
            #endregion

            // AreaValues is one flat array addressed by RoomResultKey positions. The fixed results
            // are read first. After that, each group of factor strings and grid strings is read
            // only when arrSize shows that its position exists, and the default array is used
            // otherwise.
            if (extDict.ContainsKey(RoomDictionaryKeys.AreaValues))
            {
                xData = (TypedValue[])extDict[RoomDictionaryKeys.AreaValues];
                // GetLength(0) is the element count of this one-dimensional array. Each later
                // guard has the form arrSize > key, which is true only when position key exists in
                // the record.
                int arrSize = xData.GetLength(0);


                // Each pair is {existing, proposed}, matching the Ex and Pr keys. Write and
                // WriteResults store Result[0] and Result[1] back to those same keys.
                room.LitAreas[CalculationType.ROL] = new DoubleArrayWrapper(new double[2]
                {
                    ParseXData<double>(xData, RoomResultKey.ROLEx, -1),
                    ParseXData<double>(xData, RoomResultKey.ROLPr, -1)
                });
                room.LitAreas[CalculationType.DD] = new DoubleArrayWrapper(new double[2]
                {
                    ParseXData<double>(xData, RoomResultKey.DDEx, -1),
                    ParseXData<double>(xData, RoomResultKey.DDPr, -1)
                });
                // The sunlight results are float pairs {existing, proposed}, unlike the double
                // arrays used for lit areas.
                room.SunlightSummer = new float[2]
                {
                    ParseXData<float>(xData, RoomResultKey.SPSHEx, -1),
                    ParseXData<float>(xData, RoomResultKey.SPSHPr,-1)
                };
                room.SunlightWinter = new float[2]
                {
                    ParseXData<float>(xData, RoomResultKey.WPSHEx,-1),
                    ParseXData<float>(xData, RoomResultKey.WPSHPr,-1)
                };

                // Ten slots in a fixed order that Write and WriteResults read by number: 0-1
                // BREEAM lit area existing/proposed, 2-3 EN, 4-5 BSEN, 6-7 EN minimum lit area, 8
                // the BREEAM calculation area, 9 the BREEAM target. Reordering them here means
                // changing those indexes as well.
                room.LitAreas[CalculationType.DF] = new DoubleArrayWrapper(new double[10]
                {
                    ParseXData<double>(xData, RoomResultKey.DF_BREEAM_LitAreaEx,-1),
                    ParseXData<double>(xData, RoomResultKey.DF_BREEAM_LitAreaPr,-1),
                    ParseXData<double>(xData, RoomResultKey.DF_EN_LitAreaEx,-1),
                    ParseXData<double>(xData, RoomResultKey.DF_EN_LitAreaPr,-1),
                    ParseXData<double>(xData, RoomResultKey.DF_BSEN_LitAreaEx,-1),
                    ParseXData<double>(xData, RoomResultKey.DF_BSEN_LitAreaPr,-1),
                    ParseXData<double>(xData, RoomResultKey.DF_EN_MinLitAreaEx, -1),
                    ParseXData<double>(xData, RoomResultKey.DF_EN_MinLitAreaPr, -1),
                    ParseXData<double>(xData, RoomResultKey.DF_BREEAMCalculationArea, -1),
                    ParseXData<double>(xData, RoomResultKey.DF_BREEAMTargetAdf, -1),
                });
                // Each regulation gets {existing, proposed, third}. The third value is the
                // proposed median for EN17037 and BS_EN17037. For BREEAM it is a fixed -1, because
                // no BREEAM key feeds it.
                room.AverageDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper>();
                room.AverageDaylightFactor[Regulations.BREEAM] = new DoubleArrayWrapper(new double[3]
                {
                    ParseXData<double>(xData, RoomResultKey.ADF_BREEAM_Ex,-1),
                    ParseXData<double>(xData, RoomResultKey.ADF_BREEAM_Pr,-1),
                    -1,
                });
                room.AverageDaylightFactor[Regulations.EN17037] = new DoubleArrayWrapper(new double[3]
                {
                    ParseXData<double>(xData, RoomResultKey.ADF_EN_Existing, -1),
                    ParseXData<double>(xData, RoomResultKey.ADF_EN_Proposed, -1),
                    ParseXData<double>(xData, RoomResultKey.DF_EN_MedianPr, -1),
                });
                room.AverageDaylightFactor[Regulations.BS_EN17037] = new DoubleArrayWrapper(new double[3]
                {
                    ParseXData<double>(xData, RoomResultKey.ADF_BSEN_Existing,-1),
                    ParseXData<double>(xData, RoomResultKey.ADF_BSEN_Proposed,-1),
                    ParseXData<double>(xData, RoomResultKey.DF_BSEN_MedianPr,-1),
                });
                // Minimum pairs are {existing, proposed} for three regulations. The maximum
                // dictionary below holds a BREEAM entry only, and that single entry is all the
                // writers read from it.
                room.MinDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper>();
                room.MinDaylightFactor[Regulations.BREEAM] = new DoubleArrayWrapper(new double[2]
                {
                    ParseXData<double>(xData, RoomResultKey.DF_BREEAM_MinEx,-1),
                    ParseXData<double>(xData, RoomResultKey.DF_BREEAM_MinPr,-1)
                });
                room.MinDaylightFactor[Regulations.EN17037] = new DoubleArrayWrapper(new double[2]
                {
                    ParseXData<double>(xData, RoomResultKey.DF_EN_MinEx,-1),
                    ParseXData<double>(xData, RoomResultKey.DF_EN_MinPr,-1)
                });
                room.MinDaylightFactor[Regulations.BS_EN17037] = new DoubleArrayWrapper(new double[2]
                {
                    ParseXData<double>(xData, RoomResultKey.DF_BSEN_MinEx,-1),
                    ParseXData<double>(xData, RoomResultKey.DF_BSEN_MinPr,-1)
                });
                room.MaxDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper>();
                room.MaxDaylightFactor[Regulations.BREEAM] = new DoubleArrayWrapper(new double[2]
                {
                    ParseXData<double>(xData, RoomResultKey.DF_BREEAM_MaxEx,-1),
                    ParseXData<double>(xData, RoomResultKey.DF_BREEAM_MaxPr,-1)
                });
                // Eight slots that the writers read by index: 0 DILitAreaBREEAM, 1 EN, 2 EN
                // minimum, 3 LEED, 4 EFA, 5 BSEN, 6 BREEAM, 7 BREEAM minimum. Slot 0 is loaded
                // here, but both write methods store -1 under DILitAreaBREEAM instead of this
                // value.
                room.LitAreas[CalculationType.SDA] = new DoubleArrayWrapper(new double[8]
                {
                    ParseXData<double>(xData, RoomResultKey.DILitAreaBREEAM,-1),
                    ParseXData<double>(xData, RoomResultKey.SDALitAreaEN, -1),
                    ParseXData<double>(xData, RoomResultKey.SDALitAreaMinEN, -1),
                    ParseXData<double>(xData, RoomResultKey.SDALitAreaLEED,-1),
                    ParseXData<double>(xData, RoomResultKey.SDALitAreaEFA, -1),
                    ParseXData<double>(xData, RoomResultKey.SDALitAreaBSEN, -1),
                    ParseXData<double>(xData, RoomResultKey.SDALitAreaBREEAM, -1),
                    ParseXData<double>(xData, RoomResultKey.SDALitAreaMinBREEAM, -1),
                });
                // Twenty values whose positions the writers rely on: 0-3 BREEAM DI settings, 4-5
                // EN, 6-7 LEED, 8-9 EFA, 10-11 BSEN, 12-17 BREEAM DI averages and hours, 18-19
                // BREEAM SDA. The writers check Length before most positions and write -1 when the
                // array is too short for them.
                room.DaylightAutonomyResults = new double[]
                {
                    ParseXData<double>(xData, RoomResultKey.DIReqLuxHrsBREEAM,-1),
                    ParseXData<double>(xData, RoomResultKey.DIOffsetFromPerimeterBREEAM,-1),
                    ParseXData<double>(xData, RoomResultKey.DIWlpHrBREEAM,-1),
                    ParseXData<double>(xData, RoomResultKey.DIOccupiedHrBREEAM,-1),
                    ParseXData<double>(xData, RoomResultKey.SDAAvgLuxEN,-1),
                    ParseXData<double>(xData, RoomResultKey.SDAOccupiedHrEN,-1),
                    ParseXData<double>(xData, RoomResultKey.SDAAvgLuxLEED,-1),
                    ParseXData<double>(xData, RoomResultKey.SDAOccupiedHrLEED,-1),
                    ParseXData<double>(xData, RoomResultKey.SDAAvgLuxEFA,-1),
                    ParseXData<double>(xData, RoomResultKey.SDAOccupiedHrEFA,-1),
                    ParseXData<double>(xData, RoomResultKey.SDAOccupiedHrBSEN,-1),
                    ParseXData<double>(xData, RoomResultKey.SDAMedianLuxBSEN,-1),
                    ParseXData<double>(xData, RoomResultKey.DI_BREEAM_AvgLux,-1),
                    ParseXData<double>(xData, RoomResultKey.DI_BREEAM_LitAreaAvgLux,-1),
                    ParseXData<double>(xData, RoomResultKey.DI_BREEAM_AvgAchievedHours,-1),
                    ParseXData<double>(xData, RoomResultKey.DI_BREEAM_LitAreaAchievedHours,-1),
                    ParseXData<double>(xData, RoomResultKey.DI_BREEAM_AvgWLPAchievedHours,-1),
                    ParseXData<double>(xData, RoomResultKey.DI_BREEAM_LitAreaWLPAchievedHours,-1),
                    ParseXData<double>(xData, RoomResultKey.SDAAvgLuxBREEAM,-1),
                    ParseXData<double>(xData, RoomResultKey.SDAOccupiedHrBREEAM,-1),
                };
                room.LitAreas[CalculationType.ASE] = new DoubleArrayWrapper(new double[2]
                {
                    ParseXData<double>(xData, RoomResultKey.ASEEx, -1),
                    ParseXData<double>(xData, RoomResultKey.ASEPr, -1),
                });
                room.LitAreas[CalculationType.SE] = new DoubleArrayWrapper(new double[2]
                {
                    ParseXData<double>(xData, RoomResultKey.SEEx, -1),
                    ParseXData<double>(xData, RoomResultKey.SEPr,-1),
                });
                // PointInTime holds {lit area, average lux}, both proposed values. It is read here
                // with no length check, and only WriteResults stores it back.
                room.LitAreas[CalculationType.PointInTime] = new DoubleArrayWrapper(new double[2]
                {
                    ParseXData<double>(xData, RoomResultKey.PointInTimeLitAreaPr, -1),
                     ParseXData<double>(xData, RoomResultKey.PointInTimeAvgLuxPr, -1),
                });

                // Starts from the factor dictionaries the room already holds; a regulation that is
                // missing gives null, which WrapClimateData replaces through its ref parameter.
                // ADFCalcFactors collects the BREEAM entries (DI, SDA, SGA), SDAEnCalcFactors the
                // EN17037 ones (SDA, DF, SGA), SDALEEDCalcFactors the LEED ones (SDA, ASE), and
                // SDABSENCalcFactors the BS_EN17037 ones (SDA, DF, SGA).
                Dictionary<CalculationType, DoubleArrayWrapper> ADFCalcFactors = room.ClimateCalcFactors.ContainsKey(Regulations.BREEAM) ? room.ClimateCalcFactors[Regulations.BREEAM] : null;
                Dictionary<CalculationType, DoubleArrayWrapper> SDAEnCalcFactors = room.ClimateCalcFactors.ContainsKey(Regulations.EN17037) ? room.ClimateCalcFactors[Regulations.EN17037] : null;
                Dictionary<CalculationType, DoubleArrayWrapper> SDALEEDCalcFactors = room.ClimateCalcFactors.ContainsKey(Regulations.LEED) ? room.ClimateCalcFactors[Regulations.LEED] : null;
                Dictionary<CalculationType, DoubleArrayWrapper> SDAEFACalcFactors = room.ClimateCalcFactors.ContainsKey(Regulations.EFA) ? room.ClimateCalcFactors[Regulations.EFA] : null;
                Dictionary<CalculationType, DoubleArrayWrapper> SDABSENCalcFactors = room.ClimateCalcFactors.ContainsKey(Regulations.BS_EN17037) ? room.ClimateCalcFactors[Regulations.BS_EN17037] : null;


                // A record long enough to reach ASEFactorsLEED is read for the four factor strings
                // of this group. The nested SDALitAreaBREEAM check decides whether the BREEAM SDA
                // factor string is read as well or replaced by its default.
                if (arrSize > RoomResultKey.ASEFactorsLEED)
                {
                    // A stored string that is empty or holds a different count leaves the default
                    // array for that key, as WrapClimateData describes.
                    WrapClimateData(ref ADFCalcFactors, CalculationType.DI, xData[RoomResultKey.DIFactorsBREEAM].Value.ToString(), ilDI);
                    WrapClimateData(ref SDAEnCalcFactors, CalculationType.SDA, xData[RoomResultKey.SDAFactorsEN].Value.ToString(), ilSDA);
                    WrapClimateData(ref SDALEEDCalcFactors, CalculationType.SDA, xData[RoomResultKey.SDAFactorsLEED].Value.ToString(), ilASE);
                    WrapClimateData(ref SDALEEDCalcFactors, CalculationType.ASE, xData[RoomResultKey.ASEFactorsLEED].Value.ToString(), ilSE);

                    if (arrSize > RoomResultKey.SDALitAreaBREEAM)
                    {
                        WrapClimateData(ref ADFCalcFactors, CalculationType.SDA, xData[RoomResultKey.SDAFactorsBREEAM].Value.ToString(), ilSD);
                    }
                    else
                    {
                        // ADFCalcFactors is not null here, because the first call above creates it
                        // when needed.
                        ADFCalcFactors[CalculationType.SDA] = ilSD;
                    }
                }
                else
                {
                    // Replacing all three dictionaries drops any entries the room already had for
                    // BREEAM, EN17037 and LEED. They are filled with the defaults only.
                    ADFCalcFactors = new Dictionary<CalculationType, DoubleArrayWrapper>();
                    SDAEnCalcFactors = new Dictionary<CalculationType, DoubleArrayWrapper>();
                    SDALEEDCalcFactors = new Dictionary<CalculationType, DoubleArrayWrapper>();
                    ADFCalcFactors[CalculationType.DI] = ilDI;
                    ADFCalcFactors[CalculationType.SDA] = ilSD;
                    ADFCalcFactors[CalculationType.SGA] = ilSSCBREEAM;
                    SDAEnCalcFactors[CalculationType.SDA] = ilSDA;
                    SDALEEDCalcFactors[CalculationType.SDA] = ilASE;
                    SDALEEDCalcFactors[CalculationType.ASE] = ilSE;
                    SDAEnCalcFactors[CalculationType.SGA] = ilSSCEN;
                }

                // These are stored back now because the calls above may have swapped null locals
                // for new dictionaries. The later groups store again for the same reason.
                room.ClimateCalcFactors[Regulations.BREEAM] = ADFCalcFactors;
                room.ClimateCalcFactors[Regulations.EN17037] = SDAEnCalcFactors;
                room.ClimateCalcFactors[Regulations.LEED] = SDALEEDCalcFactors;

                // The EFA SDA and UDI factor strings are read together, and only when the record
                // reaches UDIFactorsEFA.
                if (arrSize > RoomResultKey.UDIFactorsEFA)
                {
                    WrapClimateData(ref SDAEFACalcFactors, CalculationType.SDA, xData[RoomResultKey.SDAFactorsEFA].Value.ToString(), ilSDAEFA);
                    WrapClimateData(ref SDAEFACalcFactors, CalculationType.UDI, xData[RoomResultKey.UDIFactorsEFA].Value.ToString(), ilUDIEFA);
                }
                else
                {
                    SDAEFACalcFactors = new Dictionary<CalculationType, DoubleArrayWrapper>();
                    SDAEFACalcFactors[CalculationType.SDA] = ilSDAEFA;
                    SDAEFACalcFactors[CalculationType.UDI] = ilUDIEFA;
                }
                room.ClimateCalcFactors[Regulations.EFA] = SDAEFACalcFactors;

                // BS_EN17037 SDA is handled first; the DF step below adds to the same dictionary,
                // so the SDA entry is kept alongside it.
                if (arrSize > RoomResultKey.SDAFactorsBSEN)
                {
                    WrapClimateData(ref SDABSENCalcFactors, CalculationType.SDA, xData[RoomResultKey.SDAFactorsBSEN].Value.ToString(), ilSDABSEN);
                }
                else
                {
                    SDABSENCalcFactors = new Dictionary<CalculationType, DoubleArrayWrapper>();
                    SDABSENCalcFactors[CalculationType.SDA] = ilSDABSEN;
                }
                room.ClimateCalcFactors[Regulations.BS_EN17037] = SDABSENCalcFactors;

                // The dictionary is not null here after either branch above, so the DF entry joins
                // the SDA entry already in it.
                if (arrSize > RoomResultKey.DFFactorsBSEN)
                {
                    WrapClimateData(ref SDABSENCalcFactors, CalculationType.DF, xData[RoomResultKey.DFFactorsBSEN].Value.ToString(), ilDFBSEN);
                }
                else
                {
                    if (SDABSENCalcFactors == null) SDABSENCalcFactors = new Dictionary<CalculationType, DoubleArrayWrapper>();
                    SDABSENCalcFactors[CalculationType.DF] = ilDFBSEN;
                }
                room.ClimateCalcFactors[Regulations.BS_EN17037] = SDABSENCalcFactors;

                // EN17037 DF factors are added to SDAEnCalcFactors next to its SDA entry, and next
                // to its SGA entry when the short-record path set one.
                if (arrSize > RoomResultKey.DFFactorsEN)
                {
                    WrapClimateData(ref SDAEnCalcFactors, CalculationType.DF, xData[RoomResultKey.DFFactorsEN].Value.ToString(), ilDFEN);
                }
                else
                {
                    if (SDAEnCalcFactors == null) SDAEnCalcFactors = new Dictionary<CalculationType, DoubleArrayWrapper>();
                    SDAEnCalcFactors[CalculationType.DF] = ilDFEN;
                }
                room.ClimateCalcFactors[Regulations.EN17037] = SDAEnCalcFactors;

                // if SGA factors for EN are available write these otherwise default arrays
                if (arrSize > RoomResultKey.SGAFactorsEN)
                {
                    // EN17037 and BS_EN17037 SGA strings are read together under one length check,
                    // each with its own default array.
                    WrapClimateData(ref SDAEnCalcFactors, CalculationType.SGA, xData[RoomResultKey.SGAFactorsEN].Value.ToString(), ilSSCEN);
                    WrapClimateData(ref SDABSENCalcFactors, CalculationType.SGA, xData[RoomResultKey.SGAFactorsBSEN].Value.ToString(), ilSSCBSEN);
                }
                else
                {
                    // SDABSENCalcFactors is already assigned by the BS_EN17037 steps above, so
                    // only the EN dictionary needs the null check.
                    if (SDAEnCalcFactors == null) SDAEnCalcFactors = new Dictionary<CalculationType, DoubleArrayWrapper>();
                    SDAEnCalcFactors[CalculationType.SGA] = ilSSCEN;
                    SDABSENCalcFactors[CalculationType.SGA] = ilSSCBSEN;
                }

                //BREEAM SSC has a different key
                if (arrSize > RoomResultKey.SGAFactorsBREEAM)
                {
                    WrapClimateData(ref ADFCalcFactors, CalculationType.SGA, xData[RoomResultKey.SGAFactorsBREEAM].Value.ToString(), ilSSCBREEAM);
                }
                else
                {
                    // ADFCalcFactors is never null here, because both branches of the
                    // ASEFactorsLEED check leave it assigned.
                    ADFCalcFactors[CalculationType.SGA] = ilSSCBREEAM;
                }

                // Final store of the three dictionaries that the SGA steps may have added to.
                room.ClimateCalcFactors[Regulations.EN17037] = SDAEnCalcFactors;
                room.ClimateCalcFactors[Regulations.BS_EN17037] = SDABSENCalcFactors;
                room.ClimateCalcFactors[Regulations.BREEAM] = ADFCalcFactors;

                #region Calculation Grid values
                // View, UDI and SGA grid results are each one comma-separated string in a single
                // slot. They are read with WrapClimateData straight into LitAreas; passing
                // room.LitAreas by ref requires it to be a field. A record too short for the slot
                // gets the default array.
                if (arrSize > RoomResultKey.ViewResults)
                {
                    WrapClimateData(ref room.LitAreas, CalculationType.View, xData[RoomResultKey.ViewResults].Value.ToString(), ilRes);
                }
                else
                {
                    room.LitAreas[CalculationType.View] = ilRes;
                }

                if (arrSize > RoomResultKey.UDILitAreaEFA)
                {
                    WrapClimateData(ref room.LitAreas, CalculationType.UDI, xData[RoomResultKey.UDILitAreaEFA].Value.ToString(), ilUDI);
                }
                else
                {
                    room.LitAreas[CalculationType.UDI] = ilUDI;
                }

                if (arrSize > RoomResultKey.SGALitArea)
                {
                    WrapClimateData(ref room.LitAreas, CalculationType.SGA, xData[RoomResultKey.SGALitArea].Value.ToString(), ilSGA);
                }
                else
                {
                    room.LitAreas[CalculationType.SGA] = ilSGA;
                }

                // ROLDF is three separate values {existing, proposed, target}. WriteResults stores
                // them back under the same three keys.
                if (arrSize > RoomResultKey.ROLDFLitAreaPr)
                {
                    room.LitAreas[CalculationType.ROLDF] = new DoubleArrayWrapper(new double[3]
                {
                    ParseXData<double>(xData, RoomResultKey.ROLDFLitAreaEx, -1),
                    ParseXData<double>(xData, RoomResultKey.ROLDFLitAreaPr, -1),
                    ParseXData<double>(xData, RoomResultKey.ROLDFTarget, -1)
                });
                }
                else
                {
                    room.LitAreas[CalculationType.ROLDF] = ilROLDF;
                }
                #endregion

            }
            else
            {
                // A room with no AreaValues record gets -1 in every slot. The arrays have the same
                // lengths the reading branch builds: ROL, DD, ASE and SE 2, DF 10, SDA 8.
                room.LitAreas[CalculationType.ROL] = new DoubleArrayWrapper(new double[2] { -1, -1 });
                room.LitAreas[CalculationType.DD] = new DoubleArrayWrapper(new double[2] { -1, -1 });
                room.LitAreas[CalculationType.DF] = new DoubleArrayWrapper(new double[10] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 });
                room.LitAreas[CalculationType.SDA] = new DoubleArrayWrapper(new double[8] { -1, -1, -1, -1, -1, -1, -1, -1 });
                room.LitAreas[CalculationType.ASE] = new DoubleArrayWrapper(new double[2] { -1, -1 });
                room.LitAreas[CalculationType.SE] = new DoubleArrayWrapper(new double[2] { -1, -1 });
                room.LitAreas[CalculationType.View] = ilRes;
                room.LitAreas[CalculationType.UDI] = ilUDI;
                room.LitAreas[CalculationType.ROLDF] = ilROLDF;

                // The sunlight pairs and the average and minimum daylight factor sets use the same
                // shapes as the reading branch: pairs, and triples for the averages.
                room.SunlightSummer = new float[2] { -1, -1 };
                room.SunlightWinter = new float[2] { -1, -1 };
                room.AverageDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper>()
                {
                    { Regulations.BREEAM, new DoubleArrayWrapper(new double[3]{ -1, -1 , -1 } )},
                    { Regulations.EN17037, new DoubleArrayWrapper(new double[3]{ -1, -1, -1 } ) },
                    { Regulations.BS_EN17037, new DoubleArrayWrapper(new double[3]{ -1, -1, -1 } ) }
                };
                room.MinDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper>()
                {
                    { Regulations.BREEAM, new DoubleArrayWrapper(new double[2]{ -1, -1 } )},
                    { Regulations.EN17037, new DoubleArrayWrapper(new double[2]{ -1, -1 } ) },
                    { Regulations.BS_EN17037, new DoubleArrayWrapper(new double[2]{ -1, -1 } ) }
                };
                // GetDefaultArray(20) is requested to match the twenty positions that the reading
                // branch lists for DaylightAutonomyResults.
                room.DaylightAutonomyResults = RoomResultSizeKey.GetDefaultArray(20).Result;
                // Each regulation receives the default arrays created above, so no stored text is
                // involved on this path.
                room.ClimateCalcFactors[Regulations.BREEAM] = new Dictionary<CalculationType, DoubleArrayWrapper>()
                {
                    {CalculationType.DI,ilDI },
                    {CalculationType.SDA,ilSD },
                };
                room.ClimateCalcFactors[Regulations.LEED] = new Dictionary<CalculationType, DoubleArrayWrapper>()
                {
                    {CalculationType.SDA,ilASE },
                    {CalculationType.ASE,ilSE },
                };
                room.ClimateCalcFactors[Regulations.EN17037] = new Dictionary<CalculationType, DoubleArrayWrapper>()
                {
                    {CalculationType.SDA,ilSDA },
                    {CalculationType.DF,ilDFEN },
                    {CalculationType.SGA,ilSSCEN },
                };
                room.ClimateCalcFactors[Regulations.EFA] = new Dictionary<CalculationType, DoubleArrayWrapper>()
                {
                    {CalculationType.SDA,ilSDAEFA },
                    {CalculationType.UDI,ilUDIEFA }
                };
                room.ClimateCalcFactors[Regulations.BS_EN17037] = new Dictionary<CalculationType, DoubleArrayWrapper>()
                {
                    {CalculationType.SDA,ilSDABSEN },
                    {CalculationType.DF,ilDFBSEN },
                };

            }

            #region DF grid values
            // PreAreaValues is {ROL existing, ROL proposed, DD existing, DD proposed}. Records
            // with only two slots read DD as -1.
            if (extDict.ContainsKey(RoomDictionaryKeys.PreAreaValues))
            {
                xData = (TypedValue[])extDict[RoomDictionaryKeys.PreAreaValues];
                room.PreLitAreas[CalculationType.ROL] = new DoubleArrayWrapper(new double[2]
                    {
                    ParseXData<double>(xData, 0, -1),
                    ParseXData<double>(xData, 1, -1)
                    });
                room.PreLitAreas[CalculationType.DD] = new DoubleArrayWrapper(new double[2]
                    {
                    ParseXData<double>(xData, 2, -1),
                    ParseXData<double>(xData, 3, -1)
                    });
            }
            else
            {
                // Without a record, both pre-calculation pairs are -1, so PreLitAreas holds ROL
                // and DD entries after every Wrap.
                room.PreLitAreas[CalculationType.ROL] = new DoubleArrayWrapper(new double[2] { -1, -1 });
                room.PreLitAreas[CalculationType.DD] = new DoubleArrayWrapper(new double[2] { -1, -1 });
            }

            //Retain the original area grid of point (projected)
            if (extDict.ContainsKey(RoomDictionaryKeys.PolyGridValues))
            {
                xData = (TypedValue[])extDict[RoomDictionaryKeys.PolyGridValues];
                room.AreaGridPoints = new List<GridPoint>();
                for (int i = 0; i < xData.Length; i++)
                {
                    GridPoint gPoint = new GridPoint();
                    // xData[++i] advances i inside the call, so the array must end on a whole
                    // point. A trailing lone value would index past the end and throw.
                    gPoint.Point = new LightVector(
                        Convert.ToDouble(xData[i].Value),
                        Convert.ToDouble(xData[++i].Value),
                        0
                        );

                    if (BridaNex.Helper.CompareVer(room.FileVersion, "1.4.0.2") >= 0)
                    {
                        room.AreaGridPoints.Add(gPoint);
                        continue;
                    }

                    if (BridaNex.Helper.CompareVer(room.FileVersion, "1.2.3.0") >= 0)
                    {
                        i += 4;
                    }
                    else
                    {
                        i += 2;
                    }
                    room.AreaGridPoints.Add(gPoint);

                }
            }

            if (extDict.ContainsKey(RoomDictionaryKeys.PolyValues))
            {
                #region Display Grid
                xData = (TypedValue[])extDict[RoomDictionaryKeys.PolyValues];
                // Same layout rules as the area grid above, applied to the perimeter display grid
                // stored under PolyValues.
                room.PerimeterGridPoints = new List<GridPoint>();
                for (int i = 0; i < xData.Length; i++)
                {
                    GridPoint gPoint = new GridPoint();
                    gPoint.Point = new LightVector(
                        Convert.ToDouble(xData[i].Value),
                        Convert.ToDouble(xData[++i].Value),
                        0
                        );

                    if (BridaNex.Helper.CompareVer(room.FileVersion, "1.4.0.2") >= 0)
                    {
                        room.PerimeterGridPoints.Add(gPoint);
                        continue;
                    }

                    if (BridaNex.Helper.CompareVer(room.FileVersion, "1.2.3.0") >= 0)
                    {
                        i += 4;
                    }
                    else
                    {
                        i += 2;
                    }
                    room.PerimeterGridPoints.Add(gPoint);

                }
                #endregion
            }

            if (extDict.ContainsKey(RoomDictionaryKeys.TrigValues))
            {
                // Triangles are stored as three consecutive values A, B, C, so the array length
                // must be a multiple of three. Write stores them back under the real code, and
                // Convert.ToInt64 reads either a real or an integer; a real is rounded.
                xData = (TypedValue[])extDict[RoomDictionaryKeys.TrigValues];
                room.TriangleValues = new List<Triangle>();
                for (int i = 0; i < xData.Length; i++)
                {
                    Triangle tri = new Triangle();
                    tri.A = Convert.ToInt64(xData[i].Value);
                    tri.B = Convert.ToInt64(xData[++i].Value);
                    tri.C = Convert.ToInt64(xData[++i].Value);
                    room.TriangleValues.Add(tri);
                }
            }

            #endregion

            #region read windows and textsId

            if (extDict.ContainsKey(RoomDictionaryKeys.AttachedWindows))
            {
                // Windows are stored as triples of strings, joined here into one "a,b,c"
                // reference. A triple with any blank part is skipped, and the HashSet drops
                // repeated references. No method in this class writes AttachedWindows back.
                xData = (TypedValue[])extDict[RoomDictionaryKeys.AttachedWindows];
                room.WinRefs = new HashSet<string>();
                if (xData != null)
                {
                    // Reading xData[i + 2] requires the length to be a multiple of three.
                    for (int i = 0; i < xData.Length; i = i + 3)
                    {
                        if (
                            !string.IsNullOrWhiteSpace(xData[i].Value.ToString()) &&
                            !string.IsNullOrWhiteSpace(xData[i + 1].Value.ToString()) &&
                            !string.IsNullOrWhiteSpace(xData[i + 2].Value.ToString()))
                            room.WinRefs.Add(
                                $"{xData[i].Value.ToString()}," +
                                $"{xData[i + 1].Value.ToString()}," +
                                $"{xData[i + 2].Value.ToString()}");
                    }
                }
            }

            if (extDict.ContainsKey(RoomDictionaryKeys.AttachedWindowsHandle))
            {
                // Each handle string becomes one ID, in record order and without filtering. Write
                // stores "FFFFFFFF", the hex text of -1, for repeated or missing window ids, and
                // those entries come back here as IDs like any other.
                xData = (TypedValue[])extDict[RoomDictionaryKeys.AttachedWindowsHandle];
                room.WinIds = new List<ID>();
                if (xData != null)
                {
                    for (int i = 0; i < xData.Length; i++)
                    {
                        TypedValue tValue = xData[i];
                        room.WinIds.Add(new ID(tValue.Value.ToString()));
                    }
                }
            }

            if (extDict.ContainsKey(RoomDictionaryKeys.UCSVectors))
            {
                // Only slot 6 of UCSVectors is used here, as GeoAspect. An array of six or fewer
                // entries leaves GeoAspect at its initial value.
                xData = (TypedValue[])extDict[RoomDictionaryKeys.UCSVectors];

                if (xData.GetLength(0) > 6)
                {
                    room.GeoAspect = Convert.ToBoolean(xData[6].Value);
                }
            }


            #endregion

            #region Texts
            if (extDict.ContainsKey(AcadEntityDataKeys.TextsHandle))
            {
                // Texts are stored as alternating {text key, handle} pairs. A handle other than
                // "FFFFFFFE", the hex text of -2, is kept only if AcadHelper.LoadId does not
                // return a null id for it; "FFFFFFFE" entries are kept without that lookup. A
                // repeated key makes Dictionary.Add throw ArgumentException.
                xData = (TypedValue[])extDict[AcadEntityDataKeys.TextsHandle];
                room.TextsId = new Dictionary<string, ID>();
                for (int i = 0; i < xData.Length; i++)
                {
                    TypedValue textTypeValue = xData[i];
                    // The handle is taken with ++i, so keys and handles must alternate and the
                    // count must be even.
                    TypedValue handleTypeValue = xData[++i];
                    string handleId = handleTypeValue.Value.ToString();
                    var id = new ID(handleId);
                    if (handleId != (-2).ToString("X"))
                        if (AcadHelper.LoadId(database, id).IsNull) continue;
                    room.TextsId.Add(textTypeValue.Value.ToString(), id);

                }
            }
            #endregion

            #region solid
            if (extDict.ContainsKey(AcadEntityDataKeys.SolidHandle))
            {
                // Solids use the same {key, handle} pairs as the texts, but every handle must
                // resolve through LoadId, with no exempt value.
                xData = (TypedValue[])extDict[AcadEntityDataKeys.SolidHandle];
                room.SolidId = new Dictionary<string, ID>();
                for (int i = 0; i < xData.Length; i++)
                {
                    TypedValue textTypeValue = xData[i];
                    TypedValue handleTypeValue = xData[++i];
                    var id = new ID(handleTypeValue.Value.ToString());
                    if (!AcadHelper.LoadId(database, id).IsNull)
                        room.SolidId.Add(textTypeValue.Value.ToString(), id);
                }
            }
            #endregion

            // WriteCalcInfo in WriteResults gets the same key and type list, so the CalcValues
            // record is read and written for the same calculation types.
            WrapCalcInfo(room, AcadEntityDataKeys.CalcValues, CalcValuesCalcTypes, ref extDict);

            #region Contours
            // Contour ids come from the ContourKeys records. contourIdsList only sets how many
            // face wrappers are made, since WrapRoomContourHandles uses that list only for its
            // Count. Locals are used because the helper takes both arrays by ref.
            var contourFaces = room.ContourFaces;
            var contourIds = room.ContourIds;
            var contourIdsList = new List<string>
                    {RoomDictionaryKeys.ROLContourEx,
                    RoomDictionaryKeys.ROLContourPr,
                    RoomDictionaryKeys.DDContourEx,
                    RoomDictionaryKeys.DDContourPr,};
            WrapRoomContourHandles(ref contourFaces, ref contourIds, ref extDict, contourIdsList, RoomDictionaryKeys.ContourKeys);
            room.ContourFaces = contourFaces;
            room.ContourIds = contourIds;

            // preContourFaces starts as null, so the helper builds a four-entry array, which is
            // then dropped. Only the pre-calculation ids are kept on the room.
            ContourFacesWrapper[] preContourFaces = null;
            var preContourIds = room.PreContourIds;
            WrapRoomContourHandles(ref preContourFaces, ref preContourIds, ref extDict, contourIdsList, RoomDictionaryKeys.PreContourKeys);
            room.PreContourIds = preContourIds;
            #endregion

            return room;
        }

        /// <summary>
        /// Updates records that already exist in extDict, enlarging short arrays first. A
        /// UCSVectors key holding null is rebuilt, and contour keys are added when missing. Unlike
        /// WriteResults, it never adds AreaValues or PreAreaValues. It leaves the climate factor
        /// strings and the PointInTime and ROLDF slots to WriteResults.
        /// </summary>
        public override void Write(Entity entity, AcadEntity acadEntity, ref Dictionary<string, object> extDict)
        {
            // An entity that is not a Room throws InvalidCastException here.
            var room = ((Room)entity);

            TypedValue[] xData;

            #region AreaValues
            // Settings are written only into an existing XData array. With no such record this
            // block is skipped, and the polyline's layer is not changed either.
            if (extDict.ContainsKey(AcadEntityDataKeys.XData))
            {
                //path 1
                xData = (TypedValue[])extDict[AcadEntityDataKeys.XData];
                // 28 covers slots 0 to 27. Array.Resize allocates a new array, so the enlarged one
                // has to go back into extDict, or the writes below would land in an array the
                // dictionary never sees. An array that is already long enough is the dictionary's
                // own and is changed in place.
                int xDataLength = 28;
                if (xData.GetLength(0) < xDataLength)
                {
                    Array.Resize(ref xData, xDataLength);
                    extDict[AcadEntityDataKeys.XData] = xData;
                }

                xData[2] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, room.BuildingName);
                xData[3] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, room.FloorName);
                xData[4] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, room.Name);
                xData[5] = new TypedValue((int)DxfCode.ExtendedDataReal, room.GridSpacing);
                xData[6] = new TypedValue((int)DxfCode.ExtendedDataReal, room.CeilingHeight);
                xData[7] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AvgSurfaceReflectance);
                xData[8] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, room.RoomType);
                xData[9] = new TypedValue((int)DxfCode.ExtendedDataReal, room.RequiredADF);
                xData[10] = new TypedValue((int)DxfCode.ExtendedDataReal, room.OverideSurfArea);
                xData[11] = new TypedValue((int)DxfCode.ExtendedDataReal, room.SurfaceArea);
                xData[12] = new TypedValue((int)DxfCode.ExtendedDataReal, room.VSCUsed);
                xData[13] = new TypedValue((int)DxfCode.ExtendedDataReal, room.BelowWPFactor);
                xData[14] = new TypedValue((int)DxfCode.ExtendedDataReal, room.SplitWindowCalc);
                xData[15] = new TypedValue((int)DxfCode.ExtendedDataReal, room.WorkingPlaneHeights[CalculationType.ROL]);
                xData[16] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, room.PropertyType);
                xData[17] = new TypedValue((int)DxfCode.ExtendedDataReal, room.WorkingPlaneHeights[CalculationType.DD]);
                // The running version replaces the one Wrap read, so the record always carries the
                // version of the code that last wrote it.
                xData[18] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, BridaNex.Helper.GetFileVersion());
                xData[19] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, room.Description);
                xData[20] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, room.RetainContours);
                xData[21] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, room.ReregisterRequired);
                xData[22] = new TypedValue((int)DxfCode.ExtendedDataReal, room.CeilingReflectance);
                xData[23] = new TypedValue((int)DxfCode.ExtendedDataReal, room.WallReflectance);
                xData[24] = new TypedValue((int)DxfCode.ExtendedDataReal, room.FloorReflectance);
                xData[25] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, room.AreaWeightedAvgReflectance);
                xData[26] = new TypedValue((int)DxfCode.ExtendedDataReal, room.WorkingPlaneHeights[CalculationType.View]);
                xData[27] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteFaceInfoAtReg(room.Face));

                // The polyline's layer is set from the room face's LayerName on every Write that
                // has XData.
                acadEntity.Layer = room.Face.LayerName;

            }
            #endregion

            #region AreaValues
            if (extDict.ContainsKey(RoomDictionaryKeys.AreaValues))
            {
                //path 1
                xData = (TypedValue[])extDict[RoomDictionaryKeys.AreaValues];
                // Same resize and store-back step as for XData above, this time up to
                // RoomResultKey.Size.
                if (xData.GetLength(0) < RoomResultKey.Size)
                {
                    Array.Resize(ref xData, RoomResultKey.Size);
                    extDict[RoomDictionaryKeys.AreaValues] = xData;
                }

                // The numbered positions read here follow the layouts Wrap builds: DF 0-9, SDA
                // 0-7, DaylightAutonomyResults 0-19.
                xData[RoomResultKey.ROLEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.ROL].Result[0]);
                xData[RoomResultKey.ROLPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.ROL].Result[1]);
                xData[RoomResultKey.DDEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DD].Result[0]);
                xData[RoomResultKey.DDPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DD].Result[1]);
                xData[RoomResultKey.SPSHEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.SunlightSummer[0]);
                xData[RoomResultKey.SPSHPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.SunlightSummer[1]);
                xData[RoomResultKey.WPSHEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.SunlightWinter[0]);
                xData[RoomResultKey.WPSHPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.SunlightWinter[1]);
                xData[RoomResultKey.DF_BREEAM_LitAreaEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[0]);
                xData[RoomResultKey.DF_BREEAM_LitAreaPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[1]);
                xData[RoomResultKey.DF_BREEAMCalculationArea] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[8]);
                xData[RoomResultKey.ADF_BREEAM_Ex] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AverageDaylightFactor[Regulations.BREEAM].Result[0]);
                xData[RoomResultKey.ADF_BREEAM_Pr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AverageDaylightFactor[Regulations.BREEAM].Result[1]);
                xData[RoomResultKey.DF_BREEAM_MinEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.MinDaylightFactor[Regulations.BREEAM].Result[0]);
                xData[RoomResultKey.DF_BREEAM_MinPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.MinDaylightFactor[Regulations.BREEAM].Result[1]);
                xData[RoomResultKey.DF_BREEAM_MaxEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.MaxDaylightFactor[Regulations.BREEAM].Result[0]);
                xData[RoomResultKey.DF_BREEAM_MaxPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.MaxDaylightFactor[Regulations.BREEAM].Result[1]);
                xData[RoomResultKey.DF_EN_LitAreaEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[2]);
                xData[RoomResultKey.DF_EN_LitAreaPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[3]);
                xData[RoomResultKey.DF_EN_MinLitAreaEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[6]);
                xData[RoomResultKey.DF_EN_MinLitAreaPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[7]);
                xData[RoomResultKey.ADF_EN_Existing] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AverageDaylightFactor[Regulations.EN17037].Result[0]);
                xData[RoomResultKey.ADF_EN_Proposed] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AverageDaylightFactor[Regulations.EN17037].Result[1]);
                xData[RoomResultKey.DF_EN_MedianPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AverageDaylightFactor[Regulations.EN17037].Result[2]);
                xData[RoomResultKey.DF_EN_MinEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.MinDaylightFactor[Regulations.EN17037].Result[0]);
                xData[RoomResultKey.DF_EN_MinPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.MinDaylightFactor[Regulations.EN17037].Result[1]);
                xData[RoomResultKey.DF_BSEN_LitAreaEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[4]);
                xData[RoomResultKey.DF_BSEN_LitAreaPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[5]);
                xData[RoomResultKey.ADF_BSEN_Existing] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AverageDaylightFactor[Regulations.BS_EN17037].Result[0]);
                xData[RoomResultKey.ADF_BSEN_Proposed] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AverageDaylightFactor[Regulations.BS_EN17037].Result[1]);
                xData[RoomResultKey.DF_BSEN_MedianPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AverageDaylightFactor[Regulations.BS_EN17037].Result[2]);
                xData[RoomResultKey.DF_BSEN_MinEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.MinDaylightFactor[Regulations.BS_EN17037].Result[0]);
                xData[RoomResultKey.DF_BSEN_MinPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.MinDaylightFactor[Regulations.BS_EN17037].Result[1]);
                // Position 0 of LitAreas[SDA] is not used; DILitAreaBREEAM is always written as
                // -1, as in WriteResults.
                xData[RoomResultKey.DILitAreaBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, -1);
                xData[RoomResultKey.DIReqLuxHrsBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults[0]);
                xData[RoomResultKey.DIOffsetFromPerimeterBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults[1]);
                // The Length checks write -1 for positions a shorter DaylightAutonomyResults array
                // lacks. A four-entry array writes its four DI values and -1 for the EN, LEED, EFA
                // and BSEN positions and the later ones.
                xData[RoomResultKey.DIWlpHrBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 4 ? -1 : room.DaylightAutonomyResults[2]);
                xData[RoomResultKey.DIOccupiedHrBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 4 ? -1 : room.DaylightAutonomyResults[3]);
                xData[RoomResultKey.SDALitAreaEN] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SDA].Result[1]);
                xData[RoomResultKey.SDALitAreaMinEN] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SDA].Result[2]);
                xData[RoomResultKey.SDAAvgLuxEN] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 8 ? -1 : room.DaylightAutonomyResults[4]);
                xData[RoomResultKey.SDAOccupiedHrEN] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 8 ? -1 : room.DaylightAutonomyResults[5]);
                xData[RoomResultKey.SDALitAreaBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SDA].Result[6]);
                xData[RoomResultKey.SDALitAreaMinBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SDA].Result[7]);
                xData[RoomResultKey.SDAAvgLuxBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 17 ? -1 : room.DaylightAutonomyResults[18]);
                xData[RoomResultKey.SDAOccupiedHrBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 17 ? -1 : room.DaylightAutonomyResults[19]);
                xData[RoomResultKey.SDALitAreaLEED] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SDA].Result[3]);
                xData[RoomResultKey.SDAAvgLuxLEED] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 8 ? -1 : room.DaylightAutonomyResults[6]);
                xData[RoomResultKey.SDAOccupiedHrLEED] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 8 ? -1 : room.DaylightAutonomyResults[7]);
                xData[RoomResultKey.SDALitAreaEFA] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SDA].Result[4]);
                xData[RoomResultKey.SDAAvgLuxEFA] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 10 ? -1 : room.DaylightAutonomyResults[8]);
                xData[RoomResultKey.SDAOccupiedHrEFA] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 10 ? -1 : room.DaylightAutonomyResults[9]);
                xData[RoomResultKey.SDALitAreaBSEN] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SDA].Result[5]);
                xData[RoomResultKey.SDAOccupiedHrBSEN] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 11 ? -1 : room.DaylightAutonomyResults[10]);
                xData[RoomResultKey.SDAMedianLuxBSEN] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 12 ? -1 : room.DaylightAutonomyResults[11]);
                xData[RoomResultKey.ASEEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.ASE].Result[0]);
                xData[RoomResultKey.ASEPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.ASE].Result[1]);
                xData[RoomResultKey.SEEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SE].Result[0]);
                xData[RoomResultKey.SEPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SE].Result[1]);
                // View, UDI and SGA grid results are stored as the comma-separated strings
                // WrapClimateData reads back. A missing or empty entry becomes an empty string.
                xData[RoomResultKey.ViewResults] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.LitAreas, CalculationType.View));
                xData[RoomResultKey.UDILitAreaEFA] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.LitAreas, CalculationType.UDI));
                xData[RoomResultKey.SGALitArea] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.LitAreas, CalculationType.SGA));
                xData[RoomResultKey.DI_BREEAM_AvgLux] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 18 ? -1 : room.DaylightAutonomyResults[12]);
                xData[RoomResultKey.DI_BREEAM_LitAreaAvgLux] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 18 ? -1 : room.DaylightAutonomyResults[13]);
                xData[RoomResultKey.DI_BREEAM_AvgAchievedHours] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 18 ? -1 : room.DaylightAutonomyResults[14]);
                xData[RoomResultKey.DI_BREEAM_LitAreaAchievedHours] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 18 ? -1 : room.DaylightAutonomyResults[15]);
                xData[RoomResultKey.DI_BREEAM_AvgWLPAchievedHours] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 18 ? -1 : room.DaylightAutonomyResults[16]);
            }

            #region DImax
            if (extDict.ContainsKey(RoomDictionaryKeys.PolyGridValues) && room.AreaGridPoints != null)
            {
                // The ResultBuffer is disposed by the using block after AsArray has returned its
                // values for extDict.
                using (ResultBuffer rb = new ResultBuffer())
                {
                    foreach (var item in room.AreaGridPoints)
                    {
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, item.Point.X));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, item.Point.Y));
                    }
                    extDict[RoomDictionaryKeys.PolyGridValues] = rb.AsArray();
                }
            }

            if (extDict.ContainsKey(RoomDictionaryKeys.PolyValues) && room.PerimeterGridPoints != null)
            {
                using (ResultBuffer rb = new ResultBuffer())
                {
                    foreach (var item in room.PerimeterGridPoints)
                    {
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, item.Point.X));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, item.Point.Y));
                    }
                    extDict[RoomDictionaryKeys.PolyValues] = rb.AsArray();
                }
            }

            // Triangle indices go back as three values per triangle, under the real code that
            // Convert.ToInt64 reads in Wrap.
            if (extDict.ContainsKey(RoomDictionaryKeys.TrigValues) && room.TriangleValues != null)
            {
                using (ResultBuffer rb = new ResultBuffer())
                {
                    foreach (var item in room.TriangleValues)
                    {
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, item.A));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, item.B));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, item.C));
                    }
                    extDict[RoomDictionaryKeys.TrigValues] = rb.AsArray();
                }
            }
            #endregion

            //Write Windows

            if (extDict.ContainsKey(RoomDictionaryKeys.AttachedWindowsHandle) && room.Windows.Count > 0)
            {
                // Written only when the key already exists and the room has windows; an empty
                // Windows list leaves the stored handles as they were. There is one slot per
                // window, in room.Windows order, so Wrap reads back the same count, including
                // "FFFFFFFF" entries, the hex text of -1.
                TypedValue[] xDataW = new TypedValue[room.Windows.Count];
                for (int i = 0; i < room.Windows.Count; i++)
                {
                    //this section ensures that room doesnt have multiple windows in the HashedSet
                    var hWindows = room.Windows[i];
                    // hWindows.Face must be set; only its Id is allowed to be null.
                    var hWindowsId = hWindows.Face.Id;
                    //if id null move on
                    if (hWindowsId != null)
                    {
                        TypedValue newValue = new TypedValue((int)DxfCode.ExtendedDataAsciiString, hWindowsId.HandleId);
                        //check if it alreay exists
                        if (xDataW.Contains(newValue))
                        {
                            //if it does add (-1).ToString()
                            xDataW[i] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, (-1).ToString("X"));
                        }
                        else
                        {
                            // add the value
                            xDataW[i] = newValue;
                        }
                    }
                    else
                    {
                        //if id null its because something went wrong 
                        //readd the value
                        xDataW[i] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, (-1).ToString("X"));
                    }
                }
                extDict[RoomDictionaryKeys.AttachedWindowsHandle] = xDataW;
            }

            //As some older versions dont have this type write only if it exists
            if (extDict.ContainsKey(RoomDictionaryKeys.UCSVectors))
            {
                // A key present with a null value is filled with an eight-entry array: six zeros,
                // GeoAspect at slot 6 where Wrap reads it, and false at slot 7.
                if (extDict[RoomDictionaryKeys.UCSVectors] == null)
                {
                    using (ResultBuffer rb = new ResultBuffer())
                    {
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, 0));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataInteger32, room.GeoAspect));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataInteger32, false));
                        extDict[RoomDictionaryKeys.UCSVectors] = rb.AsArray();
                    }
                }
                else
                {
                    xData = (TypedValue[])extDict[RoomDictionaryKeys.UCSVectors];
                    if (xData.GetLength(0) > 6)
                    {
                        // Only slot 6 is replaced, keeping its stored type code; the other entries
                        // stay as stored. Arrays of six or fewer entries are left as they are.
                        xData[6] = new TypedValue(xData[6].TypeCode, room.GeoAspect);
                    }
                }
            }



            #region Texts
            if (extDict.ContainsKey(AcadEntityDataKeys.TextsHandle) && room.Texts.Count > 0)
            {
                // Sized for two slots per text. Texts whose Id is null are skipped, and the array
                // is trimmed to the filled slots before it is stored.
                TypedValue[] xDataTexts = new TypedValue[room.Texts.Count * 2];
                // Each text with an Id adds its key and its HandleId, and i points at the last
                // filled slot. With three texts and one null Id, four of six slots are filled, i
                // ends at 3, and the array is cut to 4.
                var iEnum = room.Texts.GetEnumerator();
                int i = -1;
                while (iEnum.MoveNext())
                {
                    if (iEnum.Current.Value.Id != null)
                    {
                        xDataTexts[++i] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, iEnum.Current.Key);
                        xDataTexts[++i] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, iEnum.Current.Value.Id.HandleId);
                    }
                }
                Array.Resize(ref xDataTexts, i + 1);

                extDict[AcadEntityDataKeys.TextsHandle] = xDataTexts;
            }
            #endregion

            #region Solids
            // Same {key, handle} pair layout as the texts, filtered on a null HandleId.
            // room.SolidId must not be null for the Count check, and Wrap assigns it only when the
            // SolidHandle record exists.
            if (extDict.ContainsKey(AcadEntityDataKeys.SolidHandle) && room.SolidId.Count > 0)
            {
                TypedValue[] xDataSolid = new TypedValue[room.SolidId.Count * 2];
                var iEnum = room.SolidId.GetEnumerator();
                int i = -1;
                while (iEnum.MoveNext())
                {
                    if (iEnum.Current.Value.HandleId != null)
                    {
                        xDataSolid[++i] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, iEnum.Current.Key);
                        xDataSolid[++i] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, iEnum.Current.Value.HandleId);
                    }
                }
                Array.Resize(ref xDataSolid, i + 1);
                extDict[AcadEntityDataKeys.SolidHandle] = xDataSolid;
            }
            #endregion

            #endregion

            #region contours
            // All contour id slots are written, indices 0 to ContourIds.Length - 1, so ContourKeys
            // needs at least that many keys. Missing keys are added to extDict by the helper.
            if (room.ContourIds != null) WriteRoomContourHandles(room.ContourIds, ref extDict, RoomDictionaryKeys.ContourKeys, Enumerable.Range(0, room.ContourIds.Length).ToArray());
            #endregion
        }

        /// <summary>
        /// Writes only the results of one calculation: calcType picks the group, and regulation
        /// picks the standard within DF and SDA. CalculationType.None writes every group.
        /// </summary>
        public override void WriteResults(Entity entity, AcadEntity acadEntity, ref Dictionary<string, object> extDict, CalculationType calcType, Regulations regulation)
        {
            // The discarded cast only checks that the entity is a polyline. Anything else throws
            // InvalidCastException before extDict is touched.
            _ = (AutodeskPolyline)acadEntity;
            var room = ((Room)entity);
            TypedValue[] xData;

            #region AreaValues
            //if there are Area Values along with other calulation values
            //path 1
            if (extDict.ContainsKey(RoomDictionaryKeys.AreaValues))
            {
                xData = (TypedValue[])extDict[RoomDictionaryKeys.AreaValues];
                // Same resize and store-back as in Write; the enlarged array must be put into
                // extDict because Array.Resize allocates a new one.
                int xDataLength = RoomResultKey.Size;
                if (xData.GetLength(0) < xDataLength)
                {
                    Array.Resize(ref xData, xDataLength);
                    extDict[RoomDictionaryKeys.AreaValues] = xData;
                }
            }

            // if not create a new 
            //path 2
            else
            {
                // On path 2 the new array is added to extDict only after all groups are written.
                // Positions this calcType does not write stay unset.
                xData = new TypedValue[RoomResultKey.Size];
            }

            // BREEAM MONTH 1 & 2
            if (calcType == CalculationType.ROL || calcType == CalculationType.None)
            {
                // The ROL, DD and APSH groups ignore regulation. The DF and SDA groups below also
                // need the matching regulation unless calcType is None.
                xData[RoomResultKey.ROLEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.ROL].Result[0]);
                xData[RoomResultKey.ROLPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.ROL].Result[1]);
            }
            if (calcType == CalculationType.DD || calcType == CalculationType.None)
            {
                xData[RoomResultKey.DDEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DD].Result[0]);
                xData[RoomResultKey.DDPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DD].Result[1]);
            }
            //BREEAM MONTH 5 SUNLIGHT HOURS
            if (calcType == CalculationType.APSH || calcType == CalculationType.None)
            {
                // The APSH group writes the summer and winter sunlight pairs in {existing,
                // proposed} order.
                xData[RoomResultKey.SPSHEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.SunlightSummer[0]);
                xData[RoomResultKey.SPSHPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.SunlightSummer[1]);
                xData[RoomResultKey.WPSHEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.SunlightWinter[0]);
                xData[RoomResultKey.WPSHPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.SunlightWinter[1]);
            }
            // BREEAM AREA
            if (calcType == CalculationType.None || (calcType == CalculationType.DF && regulation == Regulations.BREEAM))
            {
                xData[RoomResultKey.DF_BREEAM_LitAreaEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[0]);
                xData[RoomResultKey.DF_BREEAM_LitAreaPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[1]);
                xData[RoomResultKey.DF_BREEAMCalculationArea] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[8]);
                // DF_BREEAMTargetAdf, position 9 of LitAreas[DF], is written only by this method;
                // Write leaves it as stored.
                xData[RoomResultKey.DF_BREEAMTargetAdf] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[9]);
                xData[RoomResultKey.ADF_BREEAM_Ex] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AverageDaylightFactor[Regulations.BREEAM].Result[0]);
                xData[RoomResultKey.ADF_BREEAM_Pr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AverageDaylightFactor[Regulations.BREEAM].Result[1]);
                xData[RoomResultKey.DF_BREEAM_MinEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.MinDaylightFactor[Regulations.BREEAM].Result[0]);
                xData[RoomResultKey.DF_BREEAM_MinPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.MinDaylightFactor[Regulations.BREEAM].Result[1]);
                xData[RoomResultKey.DF_BREEAM_MaxEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.MaxDaylightFactor[Regulations.BREEAM].Result[0]);
                xData[RoomResultKey.DF_BREEAM_MaxPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.MaxDaylightFactor[Regulations.BREEAM].Result[1]);
            }
            //EN
            if (calcType == CalculationType.None || (calcType == CalculationType.DF && regulation == Regulations.EN17037))
            {
                xData[RoomResultKey.DF_EN_LitAreaEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[2]);
                xData[RoomResultKey.DF_EN_LitAreaPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[3]);
                xData[RoomResultKey.DF_EN_MinLitAreaEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[6]);
                xData[RoomResultKey.DF_EN_MinLitAreaPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[7]);
                xData[RoomResultKey.ADF_EN_Existing] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AverageDaylightFactor[Regulations.EN17037].Result[0]);
                xData[RoomResultKey.ADF_EN_Proposed] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AverageDaylightFactor[Regulations.EN17037].Result[1]);
                xData[RoomResultKey.DF_EN_MedianPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AverageDaylightFactor[Regulations.EN17037].Result[2]);
                xData[RoomResultKey.DF_EN_MinEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.MinDaylightFactor[Regulations.EN17037].Result[0]);
                xData[RoomResultKey.DF_EN_MinPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.MinDaylightFactor[Regulations.EN17037].Result[1]);
                // The factor string is taken from ClimateCalcFactors[EN17037], so that dictionary
                // must exist. WriteClimateData gives an empty string when it has no DF entry.
                xData[RoomResultKey.DFFactorsEN] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.ClimateCalcFactors[Regulations.EN17037], CalculationType.DF));
            }
            //BSEN
            if (calcType == CalculationType.None || (calcType == CalculationType.DF && regulation == Regulations.BS_EN17037))
            {
                xData[RoomResultKey.DF_BSEN_LitAreaEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[4]);
                xData[RoomResultKey.DF_BSEN_LitAreaPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.DF].Result[5]);
                xData[RoomResultKey.ADF_BSEN_Existing] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AverageDaylightFactor[Regulations.BS_EN17037].Result[0]);
                xData[RoomResultKey.ADF_BSEN_Proposed] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AverageDaylightFactor[Regulations.BS_EN17037].Result[1]);
                xData[RoomResultKey.DF_BSEN_MedianPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.AverageDaylightFactor[Regulations.BS_EN17037].Result[2]);
                xData[RoomResultKey.DF_BSEN_MinEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.MinDaylightFactor[Regulations.BS_EN17037].Result[0]);
                xData[RoomResultKey.DF_BSEN_MinPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.MinDaylightFactor[Regulations.BS_EN17037].Result[1]);
                xData[RoomResultKey.DFFactorsBSEN] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.ClimateCalcFactors[Regulations.BS_EN17037], CalculationType.DF));
            }


            // PointInTime's lit area and average lux are written only by this method.
            if (calcType == CalculationType.None || calcType == CalculationType.PointInTime)
            {
                xData[RoomResultKey.PointInTimeLitAreaPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.PointInTime].Result[0]);
                xData[RoomResultKey.PointInTimeAvgLuxPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.PointInTime].Result[1]);
            }

            // EN MONTH 1 & 2
            if (calcType == CalculationType.None || (calcType == CalculationType.DI))
            {
                //send some dummy values if doesnt exists
                xData[RoomResultKey.DILitAreaBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, -1);
                // Positions 0 and 1 of DaylightAutonomyResults are read without a length check, so
                // the array needs at least two entries.
                xData[RoomResultKey.DIReqLuxHrsBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults[0]);
                xData[RoomResultKey.DIOffsetFromPerimeterBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults[1]);
                xData[RoomResultKey.DIWlpHrBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 4 ? -1 : room.DaylightAutonomyResults[2]);
                xData[RoomResultKey.DIOccupiedHrBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 4 ? -1 : room.DaylightAutonomyResults[3]);
                xData[RoomResultKey.DI_BREEAM_AvgLux] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 18 ? -1 : room.DaylightAutonomyResults[12]);
                xData[RoomResultKey.DI_BREEAM_LitAreaAvgLux] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 18 ? -1 : room.DaylightAutonomyResults[13]);
                xData[RoomResultKey.DI_BREEAM_AvgAchievedHours] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 18 ? -1 : room.DaylightAutonomyResults[14]);
                xData[RoomResultKey.DI_BREEAM_LitAreaAchievedHours] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 18 ? -1 : room.DaylightAutonomyResults[15]);
                xData[RoomResultKey.DI_BREEAM_AvgWLPAchievedHours] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 18 ? -1 : room.DaylightAutonomyResults[16]);
                // Position 17 is written only by this method; Write has no slot for it.
                xData[RoomResultKey.DI_BREEAM_LitAreaWLPAchievedHours] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 18 ? -1 : room.DaylightAutonomyResults[17]);
                xData[RoomResultKey.DIFactorsBREEAM] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.ClimateCalcFactors[Regulations.BREEAM], CalculationType.DI));
            }
            // Each SDA regulation writes its own LitAreas[SDA] positions, its
            // DaylightAutonomyResults pair and its factor string from the dictionary Wrap filled
            // for that regulation.
            if (calcType == CalculationType.None || (calcType == CalculationType.SDA && regulation == Regulations.EN17037))
            {
                xData[RoomResultKey.SDALitAreaEN] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SDA].Result[1]);
                xData[RoomResultKey.SDALitAreaMinEN] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SDA].Result[2]);
                xData[RoomResultKey.SDAAvgLuxEN] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 8 ? -1 : room.DaylightAutonomyResults[4]);
                xData[RoomResultKey.SDAOccupiedHrEN] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 8 ? -1 : room.DaylightAutonomyResults[5]);
                xData[RoomResultKey.SDAFactorsEN] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.ClimateCalcFactors[Regulations.EN17037], CalculationType.SDA));
            }
            if (calcType == CalculationType.None || (calcType == CalculationType.SDA && regulation == Regulations.BREEAM))
            {
                xData[RoomResultKey.SDALitAreaBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SDA].Result[6]);
                xData[RoomResultKey.SDALitAreaMinBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SDA].Result[7]);
                xData[RoomResultKey.SDAAvgLuxBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 17 ? -1 : room.DaylightAutonomyResults[18]);
                xData[RoomResultKey.SDAOccupiedHrBREEAM] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 17 ? -1 : room.DaylightAutonomyResults[19]);
                xData[RoomResultKey.SDAFactorsBREEAM] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.ClimateCalcFactors[Regulations.BREEAM], CalculationType.SDA));
            }
            if (calcType == CalculationType.None || (calcType == CalculationType.SDA && regulation == Regulations.LEED))
            {
                xData[RoomResultKey.SDALitAreaLEED] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SDA].Result[3]);
                xData[RoomResultKey.SDAAvgLuxLEED] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 8 ? -1 : room.DaylightAutonomyResults[6]);
                xData[RoomResultKey.SDAOccupiedHrLEED] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 8 ? -1 : room.DaylightAutonomyResults[7]);
                xData[RoomResultKey.SDAFactorsLEED] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.ClimateCalcFactors[Regulations.LEED], CalculationType.SDA));
            }
            if (calcType == CalculationType.None || (calcType == CalculationType.SDA && regulation == Regulations.EFA))
            {
                xData[RoomResultKey.SDALitAreaEFA] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SDA].Result[4]);
                xData[RoomResultKey.SDAAvgLuxEFA] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 10 ? -1 : room.DaylightAutonomyResults[8]);
                xData[RoomResultKey.SDAOccupiedHrEFA] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 10 ? -1 : room.DaylightAutonomyResults[9]);
                xData[RoomResultKey.SDAFactorsEFA] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.ClimateCalcFactors[Regulations.EFA], CalculationType.SDA));
            }
            if (calcType == CalculationType.None || (calcType == CalculationType.SDA && regulation == Regulations.BS_EN17037))
            {
                xData[RoomResultKey.SDALitAreaBSEN] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SDA].Result[5]);
                xData[RoomResultKey.SDAOccupiedHrBSEN] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 11 ? -1 : room.DaylightAutonomyResults[10]);
                xData[RoomResultKey.SDAMedianLuxBSEN] = new TypedValue((int)DxfCode.ExtendedDataReal, room.DaylightAutonomyResults.Length < 12 ? -1 : room.DaylightAutonomyResults[11]);
                xData[RoomResultKey.SDAFactorsBSEN] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.ClimateCalcFactors[Regulations.BS_EN17037], CalculationType.SDA));
            }
            if (calcType == CalculationType.None || (calcType == CalculationType.ASE))
            {
                xData[RoomResultKey.ASEEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.ASE].Result[0]);
                xData[RoomResultKey.ASEPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.ASE].Result[1]);
                // ASE factors are kept in the LEED dictionary, where Wrap loads them.
                xData[RoomResultKey.ASEFactorsLEED] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.ClimateCalcFactors[Regulations.LEED], CalculationType.ASE));
            }
            if (calcType == CalculationType.None || (calcType == CalculationType.View))
            {
                xData[RoomResultKey.ViewResults] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.LitAreas, CalculationType.View));
            }
            if (calcType == CalculationType.None || calcType == CalculationType.SE)
            {
                xData[RoomResultKey.SEEx] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SE].Result[0]);
                xData[RoomResultKey.SEPr] = new TypedValue((int)DxfCode.ExtendedDataReal, room.LitAreas[CalculationType.SE].Result[1]);
            }
            if (calcType == CalculationType.None || calcType == CalculationType.UDI)
            {
                // UDI writes the grid string from LitAreas and the factor string from the EFA
                // dictionary.
                xData[RoomResultKey.UDILitAreaEFA] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.LitAreas, CalculationType.UDI));
                xData[RoomResultKey.UDIFactorsEFA] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.ClimateCalcFactors[Regulations.EFA], CalculationType.UDI));
            }
            if (calcType == CalculationType.None || calcType == CalculationType.SGA)
            {
                // SGA writes one grid string and three factor strings, for EN17037, BS_EN17037 and
                // BREEAM, so all three dictionaries must be present.
                xData[RoomResultKey.SGALitArea] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.LitAreas, CalculationType.SGA));
                xData[RoomResultKey.SGAFactorsEN] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.ClimateCalcFactors[Regulations.EN17037], CalculationType.SGA));
                xData[RoomResultKey.SGAFactorsBSEN] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.ClimateCalcFactors[Regulations.BS_EN17037], CalculationType.SGA));
                xData[RoomResultKey.SGAFactorsBREEAM] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, WriteClimateData(room.ClimateCalcFactors[Regulations.BREEAM], CalculationType.SGA));
            }
            if (calcType == CalculationType.None || calcType == CalculationType.ROLDF)
            {
                // The three ROLDF slots take LitAreas[ROLDF].Result[0] to [2], in the {existing,
                // proposed, target} order that Wrap builds.
                xData[RoomResultKey.ROLDFLitAreaEx] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, room.LitAreas[CalculationType.ROLDF].Result[0]);
                xData[RoomResultKey.ROLDFLitAreaPr] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, room.LitAreas[CalculationType.ROLDF].Result[1]);
                xData[RoomResultKey.ROLDFTarget] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, room.LitAreas[CalculationType.ROLDF].Result[2]);
            }
            #endregion
            // Path 2's new array is added only now. On path 1 the dictionary already holds either
            // the original array or the resized one stored above.
            if (!extDict.ContainsKey(RoomDictionaryKeys.AreaValues)) extDict.Add(RoomDictionaryKeys.AreaValues, xData);
            #region DF Area Values
            if (extDict.ContainsKey(RoomDictionaryKeys.PreAreaValues))
            {
                xData = (TypedValue[])extDict[RoomDictionaryKeys.PreAreaValues];
                // An older record of two slots (ROL only) is resized, as AreaValues above, so DD can be written.
                if (xData.GetLength(0) < 4)
                {
                    Array.Resize(ref xData, 4);
                    extDict[RoomDictionaryKeys.PreAreaValues] = xData;
                }
            }
            else
            {
                // A new PreAreaValues array has the four slots {ROL Ex, ROL Pr, DD Ex, DD Pr}.
                xData = new TypedValue[4];
            }

            // HasElement guards PreLitAreas as a whole. When calcType is None, both the ROL and DD
            // entries must then be present.
            if (room.PreLitAreas.HasElement())
            {
                if (calcType == CalculationType.ROL || calcType == CalculationType.None)
                {
                    xData[0] = new TypedValue((int)DxfCode.ExtendedDataReal, room.PreLitAreas[CalculationType.ROL].Result[0]);
                    xData[1] = new TypedValue((int)DxfCode.ExtendedDataReal, room.PreLitAreas[CalculationType.ROL].Result[1]);
                }
                if (calcType == CalculationType.DD || calcType == CalculationType.None)
                {
                    xData[2] = new TypedValue((int)DxfCode.ExtendedDataReal, room.PreLitAreas[CalculationType.DD].Result[0]);
                    xData[3] = new TypedValue((int)DxfCode.ExtendedDataReal, room.PreLitAreas[CalculationType.DD].Result[1]);
                }
            }
            // As with AreaValues, a new four-slot array is added only after its values are
            // written.
            if (!extDict.ContainsKey(RoomDictionaryKeys.PreAreaValues)) extDict.Add(RoomDictionaryKeys.PreAreaValues, xData);
            #endregion

            // Passes the same key and type list that WrapCalcInfo receives in Wrap, plus calcType.
            WriteCalcInfo(room, AcadEntityDataKeys.CalcValues, calcType, CalcValuesCalcTypes, ref extDict);

            #region contours
            // Current contour handles go through the calcType chooser, so only the first matching
            // group of indices is written.
            WriteRoomContourHandles(room.ContourIds, ref extDict, RoomDictionaryKeys.ContourKeys, calcType);
            // Pre-calculation contour handles are written only when the room keeps its contours,
            // and only for ROL and DD: PreContourKeys holds no slots for the other calculations.
            if (room.RetainContours && (calcType == CalculationType.ROL || calcType == CalculationType.DD || calcType == CalculationType.None))
                WriteRoomContourHandles(room.PreContourIds, ref extDict, RoomDictionaryKeys.PreContourKeys, calcType);
            #endregion
        }

        private void WriteRoomGridValues(List<GridPoint> gps, TypedValue[] xData, CalculationType calcType, string FileVersion)
        {
            if (BridaNex.Helper.CompareVer(FileVersion, "1.2.3.0") >= 0)
            {
                int xDataInterval = 2;// 2 for height and width

                foreach (GridPoint gp in gps)
                {
                    for (int k = 0; k < gp.Results.Length; k++)
                    {
                        // A failure, such as an index past either array, is logged and the loop
                        // goes on. The index still advances, so later points keep their positions.
                        try
                        {
                            if ((calcType == CalculationType.ROL || calcType == CalculationType.None) && k % 4 == 0)
                            {
                                xData[xDataInterval] = new TypedValue(xData[xDataInterval].TypeCode, gp.Results[k]);
                                ++xDataInterval;
                                ++k;
                                xData[xDataInterval] = new TypedValue(xData[xDataInterval].TypeCode, gp.Results[k]);
                            }
                            else if ((calcType == CalculationType.DD || calcType == CalculationType.None) && k % 4 == 2)
                            {
                                xData[xDataInterval] = new TypedValue(xData[xDataInterval].TypeCode, gp.Results[k]);
                                ++xDataInterval;
                                ++k;
                                xData[xDataInterval] = new TypedValue(xData[xDataInterval].TypeCode, gp.Results[k]);
                            }
                        }
                        catch (Exception ex)
                        {
                            BridaNex.Helper.Logger.Log(ex, "");
                        }
                        ++xDataInterval;// this moves the index by one
                    }
                    xDataInterval += 2;
                }

            }
            else
            {
                // Older layout: one result pair per point, written to slots 2-3 whichever of ROL
                // or DD is chosen. The index moves only when a pair is written, and the += 3 below
                // then reaches the next point's pair: writes land at 2-3, then 6-7, then 10-11, a
                // four-slot stride.
                int xDataInterval = 2;// 2 for height and width

                foreach (GridPoint gp in gps)
                {
                    for (int k = 0; k < gp.Results.Length; k++)
                    {
                        // For None, this older layout writes only the first pair of results and
                        // leaves the loop. The +3 below then steps to the next point's results.
                        if (calcType == CalculationType.None)
                        {
                            xData[xDataInterval] = new TypedValue(xData[xDataInterval].TypeCode, gp.Results[k]);
                            ++xDataInterval;
                            ++k;
                            xData[xDataInterval] = new TypedValue(xData[xDataInterval].TypeCode, gp.Results[k]);
                            break;
                        }
                        if (calcType == CalculationType.ROL)
                        {
                            if (k % 4 == 0)
                            {
                                xData[xDataInterval] = new TypedValue(xData[xDataInterval].TypeCode, gp.Results[k]);
                                ++xDataInterval;
                                ++k;
                                xData[xDataInterval] = new TypedValue(xData[xDataInterval].TypeCode, gp.Results[k]);
                            }
                        }
                        else if (calcType == CalculationType.DD)
                        {
                            if (k % 4 == 2)
                            {
                                xData[xDataInterval] = new TypedValue(xData[xDataInterval].TypeCode, gp.Results[k]);
                                ++xDataInterval;
                                ++k;
                                xData[xDataInterval] = new TypedValue(xData[xDataInterval].TypeCode, gp.Results[k]);
                            }

                        }
                    }
                    xDataInterval += 3;//continue with next grid point
                }
            }

        }

        /// <summary>
        /// Chooses which contour slots to write for a calculation type: 0, 1, 4 for ROL; 2, 3, 5
        /// for DD; 6, 7 for DF; up to 19, 20 for ROLDF. The chain is if/else, so only the first
        /// matching branch runs, and None, AMENITY or writeAllCalcs all land on the first
        /// branch.
        /// </summary>
        protected void WriteRoomContourHandles(ContourIdsWrapper[] contourIds, ref Dictionary<string, object> extDict,
            List<string> keys, CalculationType calcType, bool writeAllCalcs = false)
        {
            // A null array writes nothing. Otherwise each chosen index needs an entry both in
            // contourIds and in keys.
            if (contourIds == null) return;

            if (calcType == CalculationType.ROL || calcType == CalculationType.AMENITY || calcType == CalculationType.None || writeAllCalcs)
            {
                WriteRoomContourHandles(contourIds, ref extDict, keys, new int[3] { 0, 1, 4 });
            }
            else if (calcType == CalculationType.DD || calcType == CalculationType.None || writeAllCalcs)
            {
                WriteRoomContourHandles(contourIds, ref extDict, keys, new int[3] { 2, 3, 5 });
            }
            else if (calcType == CalculationType.DF || calcType == CalculationType.None || writeAllCalcs)
            {
                WriteRoomContourHandles(contourIds, ref extDict, keys, new int[2] { 6, 7 });
            }
            else if (calcType == CalculationType.SDA || calcType == CalculationType.None || writeAllCalcs)
            {
                // The index pairs continue with two per calculation, from SDA (8, 9) through View
                // (14, 15). PointInTime, SGA and DI take one index each: 16, 17 and 18.
                WriteRoomContourHandles(contourIds, ref extDict, keys, new int[2] { 8, 9 });
            }
            else if (calcType == CalculationType.ASE || calcType == CalculationType.None || writeAllCalcs)
            {
                WriteRoomContourHandles(contourIds, ref extDict, keys, new int[2] { 10, 11 });
            }
            else if (calcType == CalculationType.UDI || calcType == CalculationType.None || writeAllCalcs)
            {
                WriteRoomContourHandles(contourIds, ref extDict, keys, new int[2] { 12, 13 });
            }
            else if (calcType == CalculationType.View || calcType == CalculationType.None || writeAllCalcs)
            {
                WriteRoomContourHandles(contourIds, ref extDict, keys, new int[2] { 14, 15 });
            }
            else if (calcType == CalculationType.PointInTime || calcType == CalculationType.None || writeAllCalcs)
            {
                WriteRoomContourHandles(contourIds, ref extDict, keys, new int[1] { 16 });
            }
            else if (calcType == CalculationType.SGA || calcType == CalculationType.None || writeAllCalcs)
            {
                WriteRoomContourHandles(contourIds, ref extDict, keys, new int[1] { 17 });
            }
            else if (calcType == CalculationType.DI || calcType == CalculationType.None || writeAllCalcs)
            {
                WriteRoomContourHandles(contourIds, ref extDict, keys, new int[1] { 18 });
            }
            else if (calcType == CalculationType.ROLDF || calcType == CalculationType.None || writeAllCalcs)
            {
                WriteRoomContourHandles(contourIds, ref extDict, keys, new int[2] { 19, 20 });
            }
        }

        /// <summary>
        /// Rebuilds contourIds entry by entry from the records named in contourIdskeys. Each stored
        /// handle becomes one ID in order, and a missing record gives a single "FFFFFFFF" ID, the
        /// hex text of -1, so every entry holds at least one ID. Arrays passed as null are created;
        /// an array passed in must be at least as long as its key list. Every contourFaces entry is
        /// replaced by an empty wrapper, so faces never come from stored data.
        /// </summary>
        protected void WrapRoomContourHandles(ref ContourFacesWrapper[] contourFaces, ref ContourIdsWrapper[] contourIds, ref Dictionary<string, object> extDict,
    List<string> contourFaceskeys, List<string> contourIdskeys)
        {

            if (contourFaces == null)
            {
                // One face wrapper is made per face key; only the count of contourFaceskeys is
                // used.
                contourFaces = new ContourFacesWrapper[contourFaceskeys.Count];
            }
            if (contourIds == null)
            {
                contourIds = new ContourIdsWrapper[contourIdskeys.Count];
            }

            for (int i = 0; i < contourIdskeys.Count; i++)
            {
                //contour ids are still read for legacy purposes and need to stay in the code
                contourIds[i] = new ContourIdsWrapper(new List<ID>());
                // The new wrapper replaces whatever was at this index; ids are never appended to
                // an earlier list.
                if (extDict.ContainsKey(contourIdskeys[i]))
                {
                    var xData = (TypedValue[])extDict[contourIdskeys[i]];
                    foreach (var item in xData)
                    {
                        contourIds[i].Ids.Add(new ID(item.Value.ToString()));
                    }
                }
                else
                {
                    contourIds[i].Ids.Add(new ID((-1).ToString("X")));
                }
            }

            for (int i = 0; i < contourFaces.Length; i++)
            {
                contourFaces[i] = new ContourFacesWrapper();
            }
        }

        /// <summary>
        /// For each index, collects the HandleId of every non-null ID in contourIds[index] into a
        /// new array and stores it under keys[index], replacing or adding the entry.
        /// WrapRoomContourHandles reads each string back as one ID, so the order of ids is kept.
        /// </summary>
        protected void WriteRoomContourHandles(ContourIdsWrapper[] contourIds, ref Dictionary<string, object> extDict,
            List<string> keys, int[] indices)
        {
            foreach (int iter in indices)
            {
                //write contour Ids
                ResultBuffer rb = new ResultBuffer();
                foreach (var item in contourIds[iter].Ids)
                {
                    if (item != null)
                    {
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, item.HandleId));
                    }
                }

                if (extDict.ContainsKey(keys[iter])) extDict[keys[iter]] = rb.AsArray();
                else extDict.Add(keys[iter], rb.AsArray());
            }
        }

        /// <summary>
        /// Converts a grid array from four values per point to six by repeating each group's last
        /// two values: {x, y, a, b} becomes {x, y, a, b, a, b}. newSize must be at least 1.5 times
        /// the old length, so 8 values need 12. Every value is tagged again with the real code.
        /// </summary>
        private TypedValue[] MakeRoomGridXdataCompatible(TypedValue[] oldXData, int newSize)
        {
            TypedValue[] newXData = new TypedValue[newSize];
            int j = 0;
            for (int i = 0; i < oldXData.Length; i++)
            {
                newXData[j] = new TypedValue((int)DxfCode.ExtendedDataReal, oldXData[i].Value);
                // (i + 1) % 4 == 0 marks the fourth value of each old group, after which the two
                // repeated values are placed and j skips past them.
                if ((i + 1) % 4 == 0)
                {
                    newXData[j + 1] = new TypedValue((int)DxfCode.ExtendedDataReal, newXData[j - 1].Value);
                    newXData[j + 2] = new TypedValue((int)DxfCode.ExtendedDataReal, newXData[j].Value);
                    j = j + 2;
                }
                ++j;
            }
            return newXData;
        }
    }
}
