/*
 * Handles Revit solids for room-type entities. The constructor sets the inherited wrapper to a
 * room wrapper on the shared document and schema. Solid updates go to the inherited
 * UpdateSolidOrText with the "solid" tag. Colouring paints the faces of a DirectShape with a
 * material built from a colour. OffsetFace returns a copy of an entity's face, lifted vertically
 * when the entity is a Room.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;
using static BridaNex.Helper;
using ZallaRia.DataAccessLayer.Wrapper;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using BridaNex;

namespace ZallaRia.DataAccessLayer
{
    class RevitSolidDal : RevitEntityDal, ISolidDal
    {
        /// <summary>
        /// The properties return this same list instance, so any change a caller makes is seen by
        /// all later readers.
        /// </summary>
        private List<CalculationType> supportedWinSolidCalcTypes = new List<CalculationType>
        { CalculationType.Size, CalculationType.Override, CalculationType.Average, CalculationType.AMENITY, CalculationType.Height, CalculationType.Perimeter, CalculationType.Area, CalculationType.Volume };
        private List<CalculationType> supportedRoomSolidCalcTypes = new List<CalculationType>
        { CalculationType.Height, CalculationType.Perimeter, CalculationType.Area, CalculationType.Volume };

        #region Constructor

        public RevitSolidDal() : base()
        {
            wrapper = new WrapRoom(RevitBaseDal.document, RevitBaseDal.roomSchemaGuid);
        }

        #endregion

        #region Properties

        public List<CalculationType> SupportedWinSolidCalcTypes
        {
            get
            {
                return supportedWinSolidCalcTypes;
            }
        }

        public List<CalculationType> SupportedRoomSolidCalcTypes
        {
            get
            {
                return supportedRoomSolidCalcTypes;
            }
        }

        #endregion

        #region Update Methods

        public void UpdateSolid(ComputableEntity entity, DrasaVan.DataAccessLayer.IConnectionDal conn)
        {
            UpdateSolidOrText(entity, "solid");
        }

        /// <summary>
        /// Acts only when the session id resolves to a DirectShape with geometry. The material name
        /// comes from the colour name, e.g. "Red" gives "SELLARIO_Red_Material", and its
        /// reflectance comes from the colour's R, G and B. Every face of each solid is painted with
        /// that material. Any exception ends the method quietly, so faces already painted stay
        /// painted.
        /// </summary>
        public void UpdateSolidColor(ID solidId, DrasaVan.BusinessLayer.Settings.SolidColour solidColour, IConnectionDal conn)
        {
            try
            {
                ElementId elemID = (ElementId)solidId.SessionId;
                DirectShape solid = RevitBaseDal.document.GetElement(elemID) as DirectShape;

                if (solid != null)
                {
                    GeometryElement geoE = solid.get_Geometry(new Options());

                    if (geoE != null)
                    {
                        Document doc = RevitBaseDal.document;
                        DrasaVan.DataAccessLayer.Framework.Materials.MaterialParameters materialParameters = new DrasaVan.DataAccessLayer.Framework.Materials.MaterialParameters()
                        {
                            Name = string.Format("SELLARIO_{0}_Material", solidColour.Colour.Name),
                            Reflectance = new LightVector(solidColour.Colour.R, solidColour.Colour.G, solidColour.Colour.B)
                        };

                        Material material = RevitHelper.CreateMaterial(doc, materialParameters);

                        // The foreach casts each geometry object to Solid; an object that is not a
                        // Solid throws, and the catch stops painting there.
                        foreach (Solid geomObj in geoE)
                        {
                            if (geomObj != null)
                            {
                                if (geomObj.Faces != null)
                                {
                                    foreach (Autodesk.Revit.DB.Face f in geomObj.Faces)
                                    {
                                        RevitBaseDal.document.Paint(elemID, f, material.Id);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        #endregion

        /// <summary>
        /// Works on a clone so the entity's own face is unchanged. For a Room, the Z offset is 0.1
        /// + CalculationHeight minus the first vertex's Z. For example, Z 2.0 and height 3.0 give
        /// an offset of 1.1, which puts that vertex at 3.1. Other entities get an unshifted clone.
        /// </summary>
        public DrasaVan.DataAccessLayer.Framework.Face OffsetFace(ComputableEntity entity)
        {
            DrasaVan.DataAccessLayer.Framework.Face faceClone = entity.Face.CloneObject();

            if (entity is Room room)
            {
                faceClone.Transfer(0, 0, 0.1 + room.CalculationHeight - faceClone.Vertecies[0].Z);
                return faceClone;
            }

            return faceClone;
        }
    }
}
