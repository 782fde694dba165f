/*
 * Keeps the table of drawing layers the program knows. Each entry pairs an entity type with a kind
 * string (register, label, contour, text or solid), a calculation type name or an empty string,
 * and a layer name. The table is built lazily: the first read of LayersInfo calls LoadDefaults,
 * which fills the backing field with the built-in set. Later reads return that same list until
 * LoadDefaults runs again and replaces it. A subclass can override LoadDefaults to supply a
 * different set.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using BridaNex;

namespace DrasaVan.BusinessLayer.Settings
{
    /// <summary>
    /// The class has no constructor logic, so a new instance holds no list until LayersInfo is
    /// first read or LoadDefaults is called.
    /// </summary>
    public class LayerSection
    {
        /// <summary>
        /// Stays null until LoadDefaults assigns it. Nothing else in this class writes it, so a
        /// later call to LoadDefaults is the only way to rebuild it.
        /// </summary>
        private List<LayerDetails> layersInfo;

        /// <summary>
        /// Lazy: the first read fills in the defaults, so this never returns null unless an
        /// override of LoadDefaults leaves the list null.
        /// </summary>
        public List<LayerDetails> LayersInfo
        {
            // There is no setter, so outside code cannot swap the list itself. Callers can still
            // add, remove or edit entries in the list this getter returns.
            get
            {
                // The null check has no locking. If two threads make the first read at the same
                // moment, each may build a list, and the later assignment replaces the earlier
                // one.
                if (layersInfo == null) LoadDefaults();
                // This is the live list, not a copy. Any change a caller makes is seen by every
                // later reader until LoadDefaults replaces the list.
                return layersInfo;
            }
        }

        /// <summary>
        /// Replaces the whole list, discarding any earlier changes. Virtual so a subclass can
        /// supply its own layer set.
        /// </summary>
        public virtual void LoadDefaults()
        {
            // Layer names are not unique keys. "_Windows" appears under both Room and Window, and
            // "LitArea" under Room (ROL) and Amenity (SUN). A lookup therefore needs the entity
            // and the calculation type as well as the name. Calculation types are stored as enum
            // ToString() names, so renaming an enum member changes the match.
            layersInfo = new List<LayerDetails>
            {
                new LayerDetails(Helper.EntityType.Room, "register", "", "Building_Polylines"),
                new LayerDetails(Helper.EntityType.Room, "register", "", "Building_Sub_Polylines"),
                new LayerDetails(Helper.EntityType.Room, "register", "", "PreReg_Room"),
                new LayerDetails(Helper.EntityType.Room, "register", "", "PreReg_Window"),
                new LayerDetails(Helper.EntityType.Room, "register", "", "Room_Polylines"),
                new LayerDetails(Helper.EntityType.Room, "register", "", "_RoomArea"),
                new LayerDetails(Helper.EntityType.Room, "register", "", "_Windows"),
                new LayerDetails(Helper.EntityType.Room, "label", "", "Room_Label"),

                new LayerDetails(Helper.EntityType.Room, "label", Helper.CalculationType.ADF.ToString(), "_ADF_Label"),
                new LayerDetails(Helper.EntityType.Room, "label", Helper.CalculationType.APSH.ToString(), "_APSH_Room_Label"),
                new LayerDetails(Helper.EntityType.Room, "label", Helper.CalculationType.ROL.ToString(), "_ROL_Label"),
                new LayerDetails(Helper.EntityType.Room, "label", Helper.CalculationType.DD.ToString(), "_DD_Label"),
                new LayerDetails(Helper.EntityType.Room, "label", Helper.CalculationType.DF.ToString(), "_DF_Label"),
                new LayerDetails(Helper.EntityType.Room, "label", Helper.CalculationType.SDA.ToString(), "_SDA_Label"),
                new LayerDetails(Helper.EntityType.Room, "label", Helper.CalculationType.UDI.ToString(), "_UDI_Label"),
                new LayerDetails(Helper.EntityType.Room, "label", Helper.CalculationType.ASE.ToString(), "_ASE_Label"),
                new LayerDetails(Helper.EntityType.Room, "label", Helper.CalculationType.View.ToString(), "_View_Label"),

                new LayerDetails(Helper.EntityType.Room, "contour", Helper.CalculationType.ROL.ToString(), "LossGainLitArea"),
                new LayerDetails(Helper.EntityType.Room, "contour", Helper.CalculationType.DD.ToString(), "LossGainNoSkyArea"),
                new LayerDetails(Helper.EntityType.Room, "contour", Helper.CalculationType.DF.ToString(), "LossGainDFArea"),

                new LayerDetails(Helper.EntityType.Room, "contour", Helper.CalculationType.ROL.ToString(), "LitArea"),
                new LayerDetails(Helper.EntityType.Room, "contour", Helper.CalculationType.DD.ToString(), "NoSkyLine"),
                new LayerDetails(Helper.EntityType.Room, "contour", Helper.CalculationType.DF.ToString(), "DFArea"),
                new LayerDetails(Helper.EntityType.Room, "contour", Helper.CalculationType.SDA.ToString(), "SDAArea"),
                new LayerDetails(Helper.EntityType.Room, "contour", Helper.CalculationType.UDI.ToString(), "UDIArea"),
                new LayerDetails(Helper.EntityType.Room, "contour", Helper.CalculationType.ASE.ToString(), "ASEArea"),
                new LayerDetails(Helper.EntityType.Room, "contour", Helper.CalculationType.View.ToString(), "ViewArea"),

                new LayerDetails(Helper.EntityType.Room, "text", Helper.CalculationType.DF.ToString(), "DFAreaText"),
                new LayerDetails(Helper.EntityType.Room, "text", Helper.CalculationType.SDA.ToString(), "SDAAreaText"),
                new LayerDetails(Helper.EntityType.Room, "text", Helper.CalculationType.UDI.ToString(), "UDIAreaText"),
                new LayerDetails(Helper.EntityType.Room, "text", Helper.CalculationType.ASE.ToString(), "ASEAreaText"),
                new LayerDetails(Helper.EntityType.Room, "text", Helper.CalculationType.View.ToString(), "ViewAreaText"),

                new LayerDetails(Helper.EntityType.Room, "solid", "", "Room Solids"),
                #region window
                new LayerDetails(Helper.EntityType.Window, "register", "", "Window_Polylines"),
                new LayerDetails(Helper.EntityType.Window, "register", "", "Registered_Windows"),
                new LayerDetails(Helper.EntityType.Window, "register", "", "_Windows"),
                new LayerDetails(Helper.EntityType.Window, "label", "", "_Window_Label"),
                new LayerDetails(Helper.EntityType.Window, "label", Helper.CalculationType.VSC.ToString(), "_VSC_Label"),
                new LayerDetails(Helper.EntityType.Window, "label", Helper.CalculationType.APSH.ToString(), "_APSH_Label"),
                new LayerDetails(Helper.EntityType.Window, "solid", "", "Window Solids"),
                #endregion window
                #region amenity
                new LayerDetails(Helper.EntityType.Amenity, "register", "", "_AmenityArea"),
                new LayerDetails(Helper.EntityType.Amenity, "register", "", "Amenity_Polylines"),
                new LayerDetails(Helper.EntityType.Amenity, "contour", Helper.CalculationType.SUN.ToString(), "LitArea"),
                new LayerDetails(Helper.EntityType.Amenity, "text", Helper.CalculationType.SUN.ToString(), "LitAreaText"),
                new LayerDetails(Helper.EntityType.Amenity, "solid", "", "Amenity Solids"),
                #endregion amenity
            };
        }
    }
}
