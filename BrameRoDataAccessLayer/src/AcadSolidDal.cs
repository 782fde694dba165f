/********************************************************************
 *  AcadSolidDal.cs
 *  Holds all AutoCAD methods that are specific to the drawing and 
 *  manipulation of Solid objects.
 * ******************************************************************/
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer;

namespace BrameRo.DataAccessLayer
{
    #region Usings
    #endregion

    internal class AcadSolidDal : AcadEntityDal, ISolidDal
    {
        #region Fields

        List<CalculationType> supportedWinSolidCalcTypes = new List<CalculationType>()
        {
            CalculationType.Equal,
            CalculationType.Zplus,
            CalculationType.Zminus,
            CalculationType.CalcAway,
            CalculationType.Right,
            CalculationType.Left,
            CalculationType.Zplus,
            CalculationType.Zminus

        };

        List<CalculationType> supportedRoomSolidCalcTypes = new List<CalculationType>()
        {
            CalculationType.Left,
            CalculationType.Right,
            CalculationType.Zplus,
            CalculationType.Zminus,
            CalculationType.Zminuszplus
        };

        #endregion

        #region Properties
        /// <summary>
        /// Returns the field's list itself, not a copy, so a caller that adds or removes entries
        /// changes what this object reports afterwards.
        /// </summary>
        public List<CalculationType> SupportedWinSolidCalcTypes
        {
            get
            {
                return supportedWinSolidCalcTypes;
            }
        }

        /// <summary>
        /// Like SupportedWinSolidCalcTypes, this hands out the shared room-solid list instance
        /// rather than a copy.
        /// </summary>
        public List<CalculationType> SupportedRoomSolidCalcTypes
        {
            get
            {
                return supportedRoomSolidCalcTypes;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Writes the solid data of the entity into an ExtensionDictionary of its face polyline in the drawing.
        /// </summary>
        /// <param name="entity">The Entity the solid belongs.</param>
        /// <param name="conn">The Connection object that is neccessary for a transaction.</param>
        public void UpdateSolid(ComputableEntity entity, IConnectionDal conn)
        {
            // Set only when StartNewConnection opens a connection here, so the finally block
            // closes just that one and leaves a caller's connection open.
            bool createdNewConn = false;
            Dictionary<string, object> data = new Dictionary<string, object>();
            try
            {
                // The document stays locked for the whole read and write of the polyline; the
                // early returns inside still release the lock and run the finally block.
                using (acCurDoc.LockDocument())
                {
                    #region Open Solid & Database
                    createdNewConn = StartNewConnection(ref conn);
                    Transaction trans = (Transaction)conn.CurrentTransaction;

                    // The solid data is stored on the entity's face polyline, so the ObjectId is
                    // resolved from the face's Id and not from the entity itself.
                    ObjectId solidId = AcadHelper.LoadId(acCurDb, ((DrasaVan.DataAccessLayer.Framework.Entity)entity.Face).Id);
                    if (solidId.IsNull)
                    {
                        return;
                    }

                    // Opened for write, skipping erased objects but forcing the open on a locked
                    // layer; the as-cast gives null for anything that is not a Polyline, and then
                    // nothing is written.
                    using (Polyline solid = trans.GetObject(solidId, OpenMode.ForWrite, false, true) as Polyline)
                    {
                        if (solid == null)
                        {
                            return;
                        }
                        // Wrapper.WriteSolids turns the entity's solids into one value under the
                        // SolidHandle key, and SetExtensionDictionary stores that map under
                        // RoomDictionaryKeys.SolidKeys on the polyline.
                        data.Add(AcadEntityDataKeys.SolidHandle, Wrapper.WriteSolids(entity));
                        SetExtensionDictionary(solid, trans, RoomDictionaryKeys.SolidKeys, data);
                    }
                    #endregion
                }
            }
            catch (System.Exception ex)
            {
                // Errors reach the caller here, unlike UpdateSolidColor, which only reports them
                // through OnErrorOccured.
                throw ex;
            }
            finally
            {
                if (createdNewConn)
                {
                    EndNewConnection(conn);
                }

            }
        }

        /// <summary>
        /// Recolours the drawing object behind solidId, and for a Solid3d tagged MBSSOLID in its
        /// BRIROLIA xdata it also rewrites the version and colour-name entries. An ID that is null
        /// or has no SessionId is ignored, because SessionId is what gets cast to the AutoCAD
        /// ObjectId below.
        /// </summary>
        public void UpdateSolidColor(ID solidId, SolidColour solidColour, IConnectionDal conn)
        {
            if (ID.IsNull(solidId) || solidId.SessionId == null)
            {
                return;
            }

            bool createdNewConn = false;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    #region Open Solid & Database
                    createdNewConn = StartNewConnection(ref conn);
                    Transaction trans = (Transaction)conn.CurrentTransaction;

                    // The entity is opened only to test its type and edit its xdata; SetColor
                    // applies the colour through the same transaction, using the ID.
                    Autodesk.AutoCAD.DatabaseServices.Entity solid = trans.GetObject((ObjectId)solidId.SessionId, OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Entity;
                    if (solid == null)
                    {
                        

                        return;
                    }

                    SetColor(solidId, solidColour.Colour, trans);

                    if (solid is Solid3d)
                    {


                        Solid3d aSolid = solid as Solid3d;

                        // Only solids carrying "BRIROLIA" xdata get their tag updated; other
                        // entities are only recoloured.
                        if (aSolid.XData != null)
                        {
                            using (ResultBuffer data = aSolid.GetXDataForApplication("BRIROLIA"))
                            {
                                if (data != null)
                                {
                                    TypedValue[] dataArray = data.AsArray();
                                    // Index 0 of an xdata buffer is the application name, index 1
                                    // is the tag checked here, and indices 2 and 3 receive the
                                    // program file version and the colour's DisplayName. For
                                    // example, a buffer holding BRIROLIA, MBSSOLID, an older
                                    // version and Red gets the current version and the new name in
                                    // those two slots.
                                    if (dataArray[1].Value.ToString() == "MBSSOLID" && dataArray.Length > 3)
                                    {
                                        dataArray[2] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, BridaNex.Helper.GetFileVersion());
                                        dataArray[3] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, solidColour.DisplayName);
                                    }

                                    // The array is written back even when the tag did not match,
                                    // and in that case it is unchanged.
                                    aSolid.XData = new ResultBuffer(dataArray);
                                    dataArray = null;
                                }
                            }
                        }
                    }
                    #endregion


                }
            }
            catch (System.Exception ex)
            {
                // Failures go to OnErrorOccured and are not rethrown, so callers never see them;
                // the finally block still closes a connection opened here.
                OnErrorOccured(ex);
               
            }
            finally
            {
                if (createdNewConn)
                {
                    EndNewConnection(conn);
                }

            }




        }

        /// <summary>
        /// Returns the entity's face unchanged; no offset geometry is computed.
        /// </summary>
        public DrasaVan.DataAccessLayer.Framework.Face OffsetFace(ComputableEntity entity)
        {
            return entity.Face;
        }
        #endregion
    }
}
