/*
 * A base user control for editing a ComputableEntity's properties. Subclasses override
 * SetProperties, SetMode, LoadState and SetVisibleControls, while this class holds the shared
 * building, floor and entity combo boxes, the set of visible control names and the working state.
 * The combo boxes are supplied later through SetBuildingFLoorEntityControls, so they must be
 * assigned before SetFloorname runs. SaveState first pushes the control values into state through
 * SetProperties, then serializes it with protobuf to a path whose extension is forced to
 * StateFileExtension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System.IO;

namespace ZENVELOR.Controls
{
    public class EntityPropertyCtrl : UserControl
    {
        #region Fields

        protected ComboBox ComboBox_Building;
        protected ComboBox ComboBox_Floor;
        protected ComboBox ComboBox_Entity;
        protected UIBase.ZENVELORBase uiBase;
        protected ComputableEntity state;
        protected HashSet<string> VisibleCtrls;
        /// <summary>Shown in a field when the selected entities hold different values.</summary>
        protected const string ComboClear = ZENVELORHelper.UIHelper.Varies;
        public int Mode;
        public bool OverrideFloorName;
        public ComputableEntity SelectedEntity;
        public DrasaVan.Notification.Events PropertyEvents;
        private System.ComponentModel.IContainer components;
        protected ToolTip toolTip1;
        #endregion

        #region Properties
        /// <summary>
        /// Subclasses override this to give their saved state files a different extension.
        /// </summary>
        protected virtual string StateFileExtension
        {
            get { return ".UIN"; }
        }
        #endregion

        #region Constructor
        public EntityPropertyCtrl()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Only this constructor creates PropertyEvents and VisibleCtrls; after the parameterless
        /// constructor both stay null, and IsControlVisible would throw on the null set.
        /// </summary>
        public EntityPropertyCtrl(UIBase.ZENVELORBase _uiBase)
        {
            InitializeComponent();
            this.uiBase = _uiBase;
            PropertyEvents = new DrasaVan.Notification.Events();
            VisibleCtrls = new HashSet<string>();
        }
        #endregion

        #region Methods
        public void SetBuildingFLoorEntityControls(ComboBox building, ComboBox floor, ComboBox entity)
        {
            ComboBox_Building = building;
            ComboBox_Floor = floor;
            ComboBox_Entity = entity; ;
        }

        public virtual void SetProperties(ComputableEntity entity, bool registerMode)
        {

        }

        public virtual void SetMode(int mode)
        {

        }

        /// <summary>
        /// There are three cases: a path with no extension gets it appended ("a/b" gives
        /// "a/b.UIN"), a matching extension in any letter case is kept ("b.uin" is returned
        /// unchanged), and any other extension is replaced ("a/b.dat" gives "a/b.UIN").
        /// </summary>
        protected string GetStateFilepath(string filepath)
        {
            string extension = Path.GetExtension(filepath);
            string stateExtension = StateFileExtension;
            if (string.IsNullOrWhiteSpace(extension))
                return filepath + stateExtension;

            if (extension.Equals(stateExtension, StringComparison.OrdinalIgnoreCase))
                return filepath;

            return Path.Combine(Path.GetDirectoryName(filepath), Path.GetFileNameWithoutExtension(filepath)) + stateExtension;
        }

        public virtual ComputableEntity LoadState(string filepath)
        {
            return null;
        }

        public virtual void SaveState(string filepath)
        {
            // The base SetProperties is empty, so edits reach state here only when a subclass
            // overrides it.
            SetProperties(state, false);
            SerializationHelper.ProtoBufHelper.SerializeX(state, GetStateFilepath(filepath));
        }

        public virtual void SetVisibleControls()
        { }

        protected bool IsControlVisible(string name)
        {
            // Names become visible only when a subclass adds them to VisibleCtrls, typically in
            // SetVisibleControls.
            return VisibleCtrls.Contains(name);
        }

        protected virtual void SetFloorname(ComputableEntity ent)
        {
            // Index 0 and the literal "*VARIES*" both leave FloorName unchanged; any other
            // selection copies the trimmed text.
            if (ComboBox_Floor.SelectedIndex > 0 && ComboBox_Floor.Text != "*VARIES*")
                ent.FloorName = ComboBox_Floor.Text.Trim();
        }
        #endregion

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            toolTip1 = new ToolTip(components);
            SuspendLayout();
            // 
            // EntityPropertyCtrl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "EntityPropertyCtrl";
            ResumeLayout(false);
        }
        #endregion
    }
}
