using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BridaNex;
using ProtoBuf;
using ZENVELOR.Controls;
using ZENVELOR.Controls.LegendsControls;
using ZENVELOR.Controls.MaterialControls;
using ZENVELOR.UIBase;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace ZENVELOR
{
    /// <summary>
    /// Opens the settings controls in their own dialogs and keeps where each kind of dialog was
    /// last placed (DialogueLocation, saved in the config folder).
    /// </summary>
    public static class FormHelper
    {
        private const string LocationsFileName = "DialogueLocations.bin";
        private static Dictionary<FormType, DialogueLocation> locations;

        /// <summary>
        /// The settings control each form type opens, or null when there is none.
        /// </summary>
        public static Type GetControlType(Product product, FormType formType)
        {
            switch (formType)
            {
                case FormType.Legends:
                case FormType.LegendsCtrl:
                case FormType.LegendSetting:
                case FormType.LegendSettings:
                    return typeof(LegendsCtrl);
                case FormType.Material:
                case FormType.MaterialSetting:
                case FormType.MaterialSettings:
                case FormType.CONTROL_MATERIALS:
                    return typeof(MaterialCtrl);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Shows ctrl in a dialog named after formType (so UIHelper.IsFormOpen finds it), placed
        /// where that kind of dialog was last closed. onLoad runs once the dialog exists; isDialog
        /// shows it modally.
        /// </summary>
        public static void CreateCtrlDialogue(Control ctrl, FormType formType, IWin32Window owner, Action onLoad, bool isDialog)
        {
            var form = new Form
            {
                Name = formType.ToString(),
                Text = ctrl.Text.Length > 0 ? ctrl.Text : formType.ToString(),
                StartPosition = FormStartPosition.CenterScreen,
                ClientSize = ctrl.Size,
            };
            ctrl.Dock = DockStyle.Fill;
            form.Controls.Add(ctrl);
            form.Load += (s, e) =>
            {
                LoadDialogueLocation(form, formType);
                onLoad?.Invoke();
            };
            form.FormClosing += (s, e) => SaveDialogueLocation(form, formType);
            if (isDialog)
                form.ShowDialog(owner);
            else
                form.Show(owner);
        }

        public static void SaveDialogueLocation(Form form, FormType formType)
        {
            if (form == null)
                return;
            var rect = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
            Locations[formType] = new DialogueLocation
            {
                IsMaximized = form.WindowState == FormWindowState.Maximized,
                RectBounds = new LightVector4(rect.X, rect.Y, rect.Width, rect.Height),
            };
            try
            {
                using (var file = File.Create(Path.Combine(GetConfigFolder(), LocationsFileName)))
                    Serializer.Serialize(file, Locations);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }

        /// <summary>
        /// Puts form where its kind of dialog was last saved; a location never stored (width -1) or no
        /// longer on any screen leaves the form where it is.
        /// </summary>
        public static void LoadDialogueLocation(Form form, FormType formType)
        {
            if (form == null || !Locations.TryGetValue(formType, out var location) || location.RectBounds.Y < 0)
                return;
            var rect = new Rectangle((int)location.RectBounds.W, (int)location.RectBounds.X, (int)location.RectBounds.Y, (int)location.RectBounds.Z);
            if (!Screen.AllScreens.Any(s => s.WorkingArea.IntersectsWith(rect)))
                return;
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = rect;
            if (location.IsMaximized)
                form.WindowState = FormWindowState.Maximized;
        }

        /// <summary>
        /// True (after telling the user) when the UI base could not be set up, so the command stops.
        /// </summary>
        public static bool HasInitializeError(this ZENVELORBase uiBase, string commandName)
        {
            if (uiBase != null && !uiBase.InitializationError)
                return false;
            var msg = uiBase?.InitializationErrorMsg ?? "The application could not be initialised.";
            MessageBox.Show(msg, commandName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return true;
        }

        private static Dictionary<FormType, DialogueLocation> Locations
        {
            get
            {
                if (locations != null)
                    return locations;
                try
                {
                    var path = Path.Combine(GetConfigFolder(), LocationsFileName);
                    if (File.Exists(path))
                        using (var file = File.OpenRead(path))
                            locations = Serializer.Deserialize<Dictionary<FormType, DialogueLocation>>(file);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                }
                return locations ?? (locations = new Dictionary<FormType, DialogueLocation>());
            }
        }
    }
}
