using System;

namespace DrasaVan.DataAccessLayer
{
    using BridaNex;

    /// <summary>
    /// Builds data-access objects by reflection from the provider name, so the provider assembly is
    /// bound at run time and not at compile time.
    /// </summary>
    public class DataLayerFactory
    {
        private static string providerName = "";
        public static string ProviderName
        {
            get {
                // The empty string marks the name as not yet read; if the helper itself returns an
                // empty string, it is asked again on every access.
                if (providerName == "")
                {
                    providerName = Helper.GetDALProvider();
                }
                return providerName;
            }
        }

        /// <summary>Namespace root and assembly name prefix of the provider's data access: BrameRo for AutoCAD, ZallaRia for Revit.</summary>
        private static string ProviderAssembly => ProviderName == "Revit" ? "ZallaRia" : "BrameRo";

        private static object _taskMng = null; // this is not a thread-safe, since the task manager and DAL are intended to be used in single-thread 3D app

        public static object CreateDalInstance(string dalType)
        {
            // With provider "Acad" and type "Room" this resolves "BrameRo.DataAccessLayer.AcadRoomDal,
            // BrameRoDataAccess" (Revit: ZallaRia...RevitRoomDal, ZallaRiaDataAccess); the task
            // manager class has no "Dal" suffix. If the type cannot be found the result is null
            // and no exception is raised.
            Type t = Type.GetType(ProviderAssembly + ".DataAccessLayer." + ProviderName + dalType + (dalType == "TaskManager" ? "" : "Dal") + ", " + ProviderAssembly + "DataAccess");

            if (t != null)
            {
                return Activator.CreateInstance(t);
            }

            return null;
        }

        public static ITaskManager CreateTaskManagerInstance()
        {
            // The first instance created is cached and reused; if creation returns null, the next
            // call tries again.
            if (null == _taskMng)
                _taskMng = CreateDalInstance("TaskManager");

            // Returns null when the created object does not implement ITaskManager.
            return _taskMng as ITaskManager;

        }

        public static IXmlSerializer<T> CreateXmlSerializerInstance<T>()
        {
           
            string typeName = typeof(T).Name;

            // The wrapper type is the name of T prefixed with "Wrap" in the provider assembly;
            // generic arguments play no part, because only the simple type name is used.
            Type t = Type.GetType(ProviderAssembly + ".DataAccessLayer." + (ProviderName == "Acad" ? "AcadWrapper" : "Wrapper") + ".Wrap" + typeName + ", " + ProviderAssembly + "DataAccess");

            if (t != null)
            {
                return Activator.CreateInstance(t) as IXmlSerializer<T>; 
            }

            return null;
        }
    }
}
