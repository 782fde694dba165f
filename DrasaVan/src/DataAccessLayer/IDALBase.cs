/*
 * Declares the drawing state and ID helpers shared by the entity, facade, room, text and
 * triangulation data-access interfaces, each of which extends it. The document path, job folder,
 * version string and user data can be set, while the window handle and file details are read-only.
 */
using System;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using DrasaVan.DataAccessLayer.Framework.Materials;
using DrasaVan.Notification;

namespace DrasaVan.DataAccessLayer
{
    public interface IDALBase
    {
        Events EntityEvents { get; set; }

        EntityArgs EntityArgs { get; set; }
        IntPtr MainWindowHandlePtr { get; }
        string ModelName { get; set; }
        // The full path and name of the opened DWG
        string DocumentFilePath { get; set; }

        string DocumentJobFolder { get; set; }

        string ApplicationVersionNumber { get; set; }

        /// <summary>
        /// Read-only int, unlike the settable string ApplicationVersionNumber above.
        /// </summary>
        int ProductVersion { get; }

        string FileExtension { get; }

        char[] InvalidLayerChars { get; }

        ModelUserData DocumentUserData { get; set; }

        void SetApplicationObject(object value);
        void ReloadId(ID id);

        /// <summary>
        /// IDs are compared through the data layer rather than by equality.
        /// </summary>
        bool AreIdsSame(ID id1, ID id2);

        void SetLinkedModelOptions(bool includeEntities, bool enableSelectEntities);
    }
}
