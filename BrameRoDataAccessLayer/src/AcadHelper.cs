/*
 * Translates between framework values and AutoCAD ones, and sets up the host application's
 * registry entry and customization files. LoadId turns a framework ID into a live ObjectId. It
 * caches the result back into the ID, or clears the ID through ResetObjectId when the object can't
 * be reached. The color and alignment conversions are stateless. RegisterMyApp, UnregisterMyApp
 * and LoadCui change per-user registry entries and the partial customization files of the running
 * session.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using System;
using Autodesk.AutoCAD.DatabaseServices;
using System.Linq;
using Microsoft.Win32;
using Autodesk.AutoCAD.Customization;
using DrasaVan.DataAccessLayer.Framework;
using System.Drawing;
namespace BrameRo.DataAccessLayer
{
    class AcadHelper
    {
        public static void ResetObjectId(ID fwId, ref ObjectId acId)
        {
            // Clears the ObjectId and every identity field of fwId, so a stale reference can't be
            // reused from either side.
            acId = ObjectId.Null;
            fwId.SessionId = null;
            fwId.HandleId = null;
            fwId.SerializableId = 0;
        }

        /// <summary>
        /// Resolves id against database, preferring the cached SessionId and falling back to the
        /// hexadecimal handle string. The passed ID is updated in place in every outcome.
        /// </summary>
        public static ObjectId LoadId(Database database, DrasaVan.DataAccessLayer.Framework.ID id)
        {
            ObjectId objId = ObjectId.Null;
            try
            {
                if (DrasaVan.DataAccessLayer.Framework.ID.IsNull(id))
                    return objId;

                if (id.SessionId != null)
                    objId = (ObjectId)id.SessionId;
                else if (!string.IsNullOrWhiteSpace(id.HandleId))
                {
                    // HandleId is parsed as hexadecimal, so "1A3" gives 419. Zero or negative
                    // values skip the lookup, leave objId null and reach the reset below. The
                    // false argument asks GetObjectId not to create an id for an unknown handle.
                    long value = Convert.ToInt64(id.HandleId, 16);
                    if (value > 0)
                        objId = database.GetObjectId(false, new Handle(value), 0);
                }

                // A null, invalid or erased id wipes the ID. Otherwise the ObjectId and its
                // OldIdPtr value are cached, so the next call takes the SessionId path.
                if (objId.IsNull ||  !objId.IsValid ||  objId.IsErased)
                {
                    ResetObjectId(id, ref objId);
                }
                else
                {
                    id.SessionId = objId;
                    id.SerializableId = objId.OldIdPtr.ToInt64();
                }
            }
            catch 
            {
                // Any failure, such as a HandleId that isn't valid hex or a SessionId that isn't
                // an ObjectId, also resets the ID, and the method returns ObjectId.Null.
                ResetObjectId(id, ref objId);
            }

            return objId;
        }

        public static System.Drawing.Color GetColor(int acColorIndex)
        {
            // The int is narrowed to short before the Color Index lookup, and the resulting RGB
            // color is opaque because FromArgb gets no alpha.
            Autodesk.AutoCAD.Colors.Color color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, (short)acColorIndex);
            return System.Drawing.Color.FromArgb(color.ColorValue.R, color.ColorValue.G, color.ColorValue.B);
        }

        public static AttachmentPoint GetContentAlignment(ContentAlignment alignment)
        {            
            // The nine alignments map one to one, and any other value becomes BaseLeft.
            switch (alignment)
            {
                case ContentAlignment.BottomCenter:
                    return AttachmentPoint.BottomCenter;
                case ContentAlignment.BottomLeft:
                    return AttachmentPoint.BottomLeft;
                case ContentAlignment.BottomRight:
                    return AttachmentPoint.BottomRight;
                case ContentAlignment.MiddleCenter:
                    return AttachmentPoint.MiddleCenter;
                case ContentAlignment.MiddleLeft:
                    return AttachmentPoint.MiddleLeft;
                case ContentAlignment.MiddleRight:
                    return AttachmentPoint.MiddleRight;
                case ContentAlignment.TopCenter:
                    return AttachmentPoint.TopCenter;
                case ContentAlignment.TopLeft:
                    return AttachmentPoint.TopLeft;
                case ContentAlignment.TopRight:
                    return AttachmentPoint.TopRight;
                default:
                    return AttachmentPoint.BaseLeft;
            }
        }

        public static ContentAlignment GetContentAlignment(AttachmentPoint acadAlignment)
        {
            // This mapping does not invert the other overload for attachment points outside the
            // nine: they fall back to MiddleLeft. So BaseLeft turns into MiddleLeft and comes back
            // as MiddleLeft.
            switch (acadAlignment)
            {
                case (AttachmentPoint.BottomCenter):
                    return ContentAlignment.BottomCenter;
                case (AttachmentPoint.BottomLeft):
                    return ContentAlignment.BottomLeft;
                case (AttachmentPoint.BottomRight):
                    return ContentAlignment.BottomRight;
                case (AttachmentPoint.MiddleCenter):
                    return ContentAlignment.MiddleCenter;
                case (AttachmentPoint.MiddleLeft):
                    return ContentAlignment.MiddleLeft;
                case (AttachmentPoint.MiddleRight):
                    return ContentAlignment.MiddleRight;
                case (AttachmentPoint.TopCenter):
                    return ContentAlignment.TopCenter;
                case (AttachmentPoint.TopLeft):
                    return ContentAlignment.TopLeft;
                case (AttachmentPoint.TopRight):
                    return ContentAlignment.TopRight;
                default:
                    return ContentAlignment.MiddleLeft;
            }
        }

        public static void RegisterMyApp(string commandName, string assemblyPath)
    {
        // Works under the current user's product root key, adding an entry named commandName to
        // its Applications subkey. An entry already there with exactly that name is left as it is.
        string prodKey = HostApplicationServices.Current.UserRegistryProductRootKey;
        string appName = commandName;
        RegistryKey prodRk = Registry.CurrentUser.OpenSubKey(prodKey);
        RegistryKey rk = prodRk.OpenSubKey("Applications", true);
        prodRk.Close();
            string[] existingKeys = rk.GetSubKeyNames();
            foreach (string key in existingKeys)
            {
                // This name check is case-sensitive, but registry key names are not. CreateSubKey
                // below therefore opens a key that exists under another casing and rewrites its
                // values.
                if (key.Equals(appName))
                {
                    rk.Close();
                    return;
                }
            }
            RegistryKey key2 = rk.CreateSubKey(appName);
        key2.SetValue("DESCRIPTION", appName, RegistryValueKind.String);
        // LOADCTRLS is written as the DWORD 14, and LOADER and MANAGED point the entry at
        // assemblyPath as a managed assembly.
        key2.SetValue("LOADCTRLS", 12 + 2, RegistryValueKind.DWord);
        key2.SetValue("LOADER", assemblyPath, RegistryValueKind.String);
        key2.SetValue("MANAGED", 1, RegistryValueKind.DWord);
        key2.Close();
        rk.Close();
    }

        public static void UnregisterMyApp(string commandName)
    {
        string prodKey = HostApplicationServices.Current.UserRegistryProductRootKey;
        string appName = commandName;

        RegistryKey NkAdsk, rk;
        NkAdsk = Registry.CurrentUser.OpenSubKey(prodKey);
        rk = NkAdsk.OpenSubKey("Applications", true);
        NkAdsk.Close();
        try
        {
            // DeleteSubKeyTree throws when the entry is absent, and the finally still closes the
            // Applications key before the exception leaves.
            rk.DeleteSubKeyTree(appName);
        }
        finally
        {
            rk.Close();
        }
    }

        //Method Used to Load the CUI File
        public static void LoadCui(string cuiFile)
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // MENUNAME gives the main customization file without its extension. The check below
            // compares cuiFile as an exact string with the partial files listed there.
            object item = Application.GetSystemVariable("MENUNAME");

            var section = new CustomizationSection(item + ".cui");
            var files = section.PartialCuiFiles;

            if (!files.Contains(cuiFile))
            {
                var currentdoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                var CMDECHO = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CMDECHO");
                // CMDECHO is set to 0 now, but its saved value is restored by the LISP string sent
                // below. SendStringToExecute only queues the commands, so they run after this
                // method returns.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("CMDECHO", 0);
                // Backslashes and double quotes are escaped for the LISP string literal, so
                // C:\x\a.cuix is sent as C:\\x\\a.cuix, and a null path becomes empty.
                string escapedCuiFile = (cuiFile ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
                currentdoc.SendStringToExecute(@"(command ""_.CUILOAD"" """ + escapedCuiFile + @""")" + "(setvar \"CMDECHO\" " + CMDECHO + @")(princ) ", false, false, false);
            }

        }
    }
}
