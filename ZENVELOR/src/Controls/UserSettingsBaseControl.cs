using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZENVELOR.Controls
{
    /// <summary>
    /// Base of the settings controls (application settings, legends, materials) that
    /// FormHelper.CreateCtrlDialogue shows. A control that saves settings raises
    /// SettingsChangedEvent so the open dialogs reload them.
    /// </summary>
    public class UserSettingsBaseControl : UserControl
    {
        public static EventHandler<string> SettingsChangedEvent;

        /// <summary>The optional controls this product shows (filled by AddToVisibleControls).</summary>
        protected HashSet<Control> VisibleControls = new HashSet<Control>();

        /// <summary>
        /// Override to fill VisibleControls; call it before SetControlVisibility.
        /// </summary>
        protected virtual void AddToVisibleControls() { }

        protected void SetControlVisibility(Control control)
        {
            // Controls not added by AddToVisibleControls are hidden.
            control.Visible = VisibleControls.Contains(control);
        }

        public virtual void Populate() { }

        public virtual bool Save() { return true; }

        public virtual void SetApplyButtonVisibility(bool vis) { }

        public virtual void SetTabAsCurrent(int tabIndex) { }

        public virtual void SetCurrentTab(string tabname) { }

        public virtual void OpenHelpFile() { }
    }

    /// <summary>
    /// Base of the project settings control; saving raises ProjectSettingsChangedEvent.
    /// </summary>
    public class ProjectSettingsBaseControl : UserSettingsBaseControl
    {
        public static EventHandler<string> ProjectSettingsChangedEvent;
    }
}
