/*
 * Base for per-product window registration. GetInstance resolves the concrete class from the
 * running product by reflection, and subclasses override the virtual defaults, most of which do
 * nothing or return false. The only default with behaviour, Update with a window and a connection,
 * passes the window to the inherited data-access object.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;
using System;
using DrasaVan.DataAccessLayer;
using DrasaVan.BusinessLayer.DiagramType;
using System.Drawing;

namespace DrasaVan.BusinessLayer.RegisterBlls
{
    /// <summary>
    /// Base for per-product window registration, resolved by reflection in GetInstance the same way
    /// as RoomRegisterBll.
    /// </summary>
    public abstract class WindowRegisterBll : WindowBll
    {
        private SolidBll _solidBll;
        public abstract bool Add(Window w, bool addLabel, IConnectionDal conn = null);
        public abstract bool Delete(Window w, bool keeppropertiesOnLayer, IConnectionDal conn = null);
        #region GetInstance
        /// <summary>
        /// Returns null when "{BraneNo|SelreVel}.BusinessLayer.RegisterBlls.{product}WindowRegisterBll"
        /// cannot be loaded.
        /// </summary>
        public static WindowRegisterBll GetInstance()
        {
            Helper.Product product = BridaNex.Helper.GetProductName();
            string productString = product.ToString();
            // Example: under Revit the name is
            // SelreVel.BusinessLayer.RegisterBlls.RevitWindowRegisterBll, SelreVel; every other
            // product uses the BraneNo assembly and prefix.
            string dllName = product == Helper.Product.Revit ? "SelreVel" : "BraneNo";
            string classNamePrefix = dllName;
            Type t = Type.GetType(string.Format("{0}.BusinessLayer.RegisterBlls.{1}WindowRegisterBll, {2}",
                classNamePrefix, product, dllName));
            if (t == null)
            {
                return null;
            }
            // Needs a public parameterless constructor; "as" gives null for a type not derived
            // from WindowRegisterBll.
            return Activator.CreateInstance(t) as WindowRegisterBll;
        }
        #endregion

        #region Proprieties
        /// <summary>
        /// Created lazily on first use and then reused for the life of this object.
        /// </summary>
        protected SolidBll solidBll
        {
            get
            {
                if (_solidBll == null) _solidBll = new SolidBll();
                return _solidBll;
            }
        }
        public string DefaultRegLayer
        {
            get { return "Window_Polylines"; }
        }
        public Color RegLayerColor
        {
            get { return Color.Yellow; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// By default this reports no update; subclasses that can edit window geometry override it.
        /// </summary>
        public virtual bool UpdateWindowAndFace(Window w, List<Point3D> vertecies, Vector normal, double elevation, string layerName, Color layercolor, bool closed, IConnectionDal conn = null)
        {
            return false;
        }
        public virtual void Update(Window w, string oldUniqueId, bool addLabel, IConnectionDal conn = null)
        {
        }
        public virtual void Update(Window w, IConnectionDal conn = null)
        { 
            winDal.Update(w, conn);
        }
        public virtual void  SetPropertiesFromLayer(Window w, string windowLayer)
        { }
        #endregion
    }
}
