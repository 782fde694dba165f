/*
 * Hosts the camera panel of the GPU renderer: it builds one camera list, pushes the chosen camera,
 * type, field of view and direction to the renderer, and saves or edits user-named views. The list
 * is built in a fixed order: the document's cameras, then a stored current-view camera, then the
 * named cameras from the document settings folder. cadCameraCount marks where the named part
 * starts, and the selection handler, the name suggestion and LoadUI all depend on that boundary.
 * LoadUI fills the controls from ImageDetails with isLoadingUI raised, and SaveUI writes the
 * selection, type, field of view and north-symbol choice back. Named views are read and written
 * with ProtoBufHelper, and the save and manage actions reload the file rather than trusting the
 * combo list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BridaNex;
using static BridaNex.Helper;
using SelteVel.Reports;
using ZENVELOR.CommonForms;
using ZENVELOR.Properties;
using ZENVELORHelper;
using static ZENVELORHelper.UIHelper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using DrasaVan.Notification;
using SerializationHelper;
using ColorSlider;
using System.Windows.Input;
using ZENVELOR.WPFControls.View;
using System.Windows.Controls;
using Cursor = System.Windows.Forms.Cursor;

namespace ZENVELOR.Controls.GPUControls
{
    public class GPUCameraCtrl : GPUMainPanelCtrl
    {
        /// <summary>
        /// Only when true does ApplyNewUpdates reset the renderer's view, and its finally block
        /// clears the flag whether the reset succeeded or threw.
        /// </summary>
        bool resetCamerView = false;
        /// <summary>
        /// Number of leading list entries that come from the document and the current-view file;
        /// entries at or past this index are named views, for example 3 document cameras plus a
        /// current-view file give 4, so index 4 is the first named view.
        /// </summary>
        private int cadCameraCount;
        /// <summary>
        /// When set, the top-view button takes the model's bounding box from here instead of asking
        /// EntityBll for the model extent.
        /// </summary>
        public ModelDetails modeldetails;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ComboBox cmb_CameraType;
        private ColorSlider.ColorSlider colorSlider1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button_ResetCamera;
        private RadialSlider radialSlider_Direction;
        private System.Windows.Forms.Label label_West;
        private System.Windows.Forms.Label label_East;
        private System.Windows.Forms.Label label_North;
        private System.Windows.Forms.Label label_South;
        private System.Windows.Forms.Button button_TopViewCamera;
        private System.Windows.Forms.ComboBox cmb_Cameras;
        private System.Windows.Forms.Button button_RefreshCams;
        private System.Windows.Forms.Button button_SaveView;
        private System.Windows.Forms.TextBox textBox_CameraViewName;
        private System.Windows.Forms.CheckBox checkBox_ShowNorthSymbol;
        private System.Windows.Forms.Button button_ManageViews;

        public string CurrentCameraName
        {
            get
            {
                // The first entry counts as no selection: index 0 and an empty selection both
                // return an empty string, even though a camera sits at index 0.
                Camera cam = cmb_Cameras.SelectedValue as Camera;
                return cam != null && cmb_Cameras.SelectedIndex > 0 ? cam.Name : "";
            }
        }

        public bool ShowNorthSymbol => checkBox_ShowNorthSymbol.Checked;

        public GPUCameraCtrl()
        {
            InitializeComponent();
        }
        public GPUCameraCtrl(RenderWrapper gpuObj, ZENVELOR.UIBase.ZENVELORBase uibase)
            : base(gpuObj, uibase)
        {
            InitializeComponent();

        }
        private void GPUCameraCtrl_Load(object sender, EventArgs e)
        {
            SetComboBoxHeight(cmb_CameraType.Handle, 20);
        }

        /// <summary>
        /// isLoadingUI makes cmb_cameras_SelectedIndexChanged return early while the list is bound
        /// and selected here, so the camera is applied once below instead of per change.
        /// </summary>
        public override void LoadUI(ImageDetails settings)
        {
            isLoadingUI = true;
            cmb_CameraType.Refresh();

            // Only the look-at and orthographic types are offered, so a saved type outside these
            // falls back to the first entry further down.
            UIHelper.AddBindingSourceToComboBoxForEnum(new List<CameraType>() { CameraType.LookAtView, CameraType.Orthographic }, cmb_CameraType, "Value", "Key");

            List<Camera> cams = uiBase.EntityBll.GetAllCameras(gpuApp.Width, gpuApp.Height);
            // Document cameras are sized to the renderer by GetAllCameras, and their field of view
            // is replaced with the saved setting so every one starts at the same angle.
            foreach(Camera cam in cams)
            {
                cam.HorizontalFoV = settings.FOV;
            }

            //storing cameras from cad file
            string temp = Path.Combine(uiBase.EntityBll.DocumentSettingsFolder, "GPU_CurrentViewCamera.UIN");
            // Either the plain file or its X-suffixed form counts as present, and DeSerializeX is
            // always handed the base path.
            if (File.Exists(temp) || File.Exists(temp + "X"))
            {
                var currentCAMCam = ProtoBufHelper.DeSerializeX<Camera>(temp);
                if (currentCAMCam != null)
                {
                    currentCAMCam.Width = gpuApp.Width;
                    currentCAMCam.Height = gpuApp.Height;
                    cams.Add(currentCAMCam);
                }
            }
            // Taken after the current-view camera and before the named views, so that camera
            // counts as part of the document section.
            cadCameraCount = cams.Count;

            //storing extra cameras like saved cameras
            string path_NamedCameras = Path.Combine(uiBase.EntityBll.DocumentSettingsFolder, "GPU_NamedCameras.UIN");
            if (File.Exists(path_NamedCameras) || File.Exists(path_NamedCameras + "X"))
            {
                NamedCameras myNamedCameras = ProtoBufHelper.DeSerializeX<NamedCameras>(path_NamedCameras);
                if (myNamedCameras != null)
                {
                    if (myNamedCameras.Cameras.HasElement())
                    {
                        foreach (var cam in myNamedCameras.Cameras)
                        {
                            cams.Add(cam);
                        }
                    }
                }
            }

            cmb_Cameras.DataSource = cams;
            cmb_Cameras.DisplayMember = "Name";
            cmb_Cameras.SelectedIndex = -1;
            if (cams.HasElement())
            {
                int sel = -1;
                if (!string.IsNullOrWhiteSpace(settings.CurrentCamName))
                {
                    // Match by exact, case-sensitive name, first hit wins; a missing or unknown
                    // name falls back to index 0, for example a saved name found at index 5
                    // selects 5 and an empty name selects 0.
                    sel = cams.FindIndex(c => c.Name == settings.CurrentCamName);
                }
                cmb_Cameras.SelectedIndex = sel < 0 || sel >= cmb_Cameras.Items.Count ? 0 : sel;
            }

            Camera selCamera = cmb_Cameras.SelectedValue as Camera;
            if (selCamera != null)
            {
                gpuApp.SetCamera(selCamera);
                // Named views carry their own phi and theta and restore them after SetCamera;
                // document cameras keep whatever orientation SetCamera gives them.
                if (cmb_Cameras.SelectedIndex >= cadCameraCount)
                {
                    gpuApp.SetCameraPhi(selCamera.phi);
                    gpuApp.SetCameraTheta(selCamera.tetha);
                }
            }

            radialSlider_Direction.SliderEvents.Notify += SliderEvents_Notify;
            // Document cameras already hold settings.FOV, so only a named view can show a
            // different angle here.
            colorSlider1.Value = selCamera != null ? (decimal)selCamera.HorizontalFoV : (decimal)settings.FOV;
            label2.Text = selCamera != null ? selCamera.HorizontalFoV.ToString() : settings.FOV.ToString();

            int cameraTypeIndex = cmb_CameraType.FindString(settings.Cameratype.ToString());
            // The saved type is looked up by its name in the list text; the camera-type handler is
            // not guarded by isLoadingUI, so this assignment also sends the type to the renderer.
            cmb_CameraType.SelectedIndex = cameraTypeIndex >= 0 ? cameraTypeIndex : 0;

            SetCameraViewName();

            checkBox_ShowNorthSymbol.Checked = settings.ShowNorthSymbol;

            isLoadingUI = false;
        }

        public override void SaveUI(ImageDetails settings)
        {
            if (cmb_CameraType.SelectedValue != null)
            {
                settings.Cameratype = (CameraType)cmb_CameraType.SelectedValue;
            }
            Camera selCamera = cmb_Cameras.SelectedValue as Camera;
            // Only the name is stored, and LoadUI reselects by that name, so duplicate names
            // resolve to the first match.
            settings.CurrentCamName = selCamera == null ? "" :  selCamera.Name;
            // The decimal slider value is truncated to whole degrees.
            settings.FOV = (int)colorSlider1.Value;
            settings.ShowNorthSymbol = checkBox_ShowNorthSymbol.Checked;
        }

        public override int ApplyNewUpdates()
        {
            // Returns 0 only when a pending reset was carried out; with nothing pending, or on an
            // exception, it returns -1.
            int resSet = -1;
            try
            {
                if (resetCamerView)
                {
                    resetCamerView = false;
                    int fov = (int)colorSlider1.Value;
                    gpuApp.ResetCameraView(fov);

                    resSet = 0;
                }
            }
            catch (Exception ex)
            {
                resSet = -1;
            }
            finally
            {
                // Clearing changed here marks the panel's edits as consumed whatever the outcome.
                changed = false;
                resetCamerView = false;
            }
            return resSet;
        }

        private void SliderEvents_Notify(object sender, JobArgs args)
        {
            // Direction changes reach the renderer only while it is rendering, and a null payload
            // is ignored.
            if (gpuApp != null && gpuApp.IsRendering && args.Data != null)
            {
                // The payload arrives boxed as a float, so it must be unboxed as float before
                // widening to double; the angle is converted with ToRadian and applied as phi.
                double theta = ((double)(float)args.Data).ToRadian();
                gpuApp.SetCameraPhi(theta);
            }
        }

        private void cmb_CameraType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This handler also runs when code changes the selection, for example from LoadUI and
            // the camera handler, and it updates the renderer directly each time.
            if (gpuApp == null || cmb_CameraType.SelectedValue == null)
            {
                return;
            }
            CameraType cameraType = (CameraType)cmb_CameraType.SelectedValue;
            gpuApp.UpdateCameraType(cameraType);
        }

        private void colorSlider1_Scroll(object sender, ScrollEventArgs e)
        {
            // The designer limits the slider to 0–180; the label updates even when no renderer is
            // attached.
            int fov = (int)colorSlider1.Value;
            label2.Text = fov.ToString();
            if (gpuApp == null)
            {
                return;
            }
            gpuApp.UpdateCameraFov(fov);
        }

        /// <summary>
        /// Pulls the field of view back from the renderer so the slider and label match a change
        /// made outside this panel.
        /// </summary>
        public void UpdateFOVSlider()
        {
            if(gpuApp == null)
            {
                return;
            }
            int fov = gpuApp.GetCameraFov();
            colorSlider1.Value = fov;
            label2.Text = fov.ToString();
        }
        private void button_ResetCamera_Click(object sender, EventArgs e)
        {
            // Reset reapplies the selected camera's stored position, field of view and type
            // through the selection handler; it does nothing while loading or with nothing
            // selected.
            cmb_cameras_SelectedIndexChanged(null, null);
        }

        private void button_TopViewCamera_Click(object sender, EventArgs e)
        {
            Point3D lowerLeft = null;
            Point3D upperRight = null;
            // Without model details the extent comes from EntityBll through the two ref
            // parameters.
            if(modeldetails == null)
            {
                uiBase.EntityBll.GetModelExtent(ref lowerLeft, ref upperRight);
            }
            else
            {
                lowerLeft = modeldetails.BoundingBox.BottomLeft;
                upperRight = modeldetails.BoundingBox.TopRight;
            }
            // Height above the model's top, in model units; the Pholite product uses 0.5 * 100 =
            // 50 instead of 500.
            double offSet = 500.0;
            if(uiBase.Product == Product.Pholite)
            {
                offSet = 0.5 * 100;
            }
            // Target is the XY centre of the box at 10 units above its lower Z, for example
            // lowerLeft (0,0,0) and upperRight (100,50,20) give at (50,25,10).
            Point3D at = lowerLeft + new Point3D((upperRight.X - lowerLeft.X) / 2.0, (upperRight.Y - lowerLeft.Y) / 2.0, 10.0);
            // Continuing the example, the eye sits straight above at Z 10 + 20 + 500, giving
            // (50,25,530).
            Point3D top = at + new Point3D(0, 0, (upperRight.Z - lowerLeft.Z) + offSet);
            LightVector tangpnt = at.ToLightVector();
            LightVector toppnt = top.ToLightVector();
            // A selected camera is required: it supplies the type, image size, field of view and
            // lens radii for the new camera.
            Camera selCamera = cmb_Cameras.SelectedValue as Camera;
            Camera newCamera = Camera.Create(selCamera.CameraType, null, toppnt, tangpnt, selCamera.Width, selCamera.Height, selCamera.HorizontalFoV, selCamera.LensRadii);
            gpuApp.SetCamera(newCamera);
            // Orientation is set after SetCamera, as the selection handler also does, so the new
            // camera does not replace these values.
            gpuApp.SetCameraPhi(Math.PI / 2.0);
            gpuApp.SetCameraTheta(Math.PI);
        }
        private void SetCameraViewName(string cameraName = "")
        {
            if (string.IsNullOrWhiteSpace(cameraName))
            {
                Camera selCamera = cmb_Cameras.SelectedValue as Camera;
                if (selCamera != null)
                {
                    cameraName = selCamera.Name;
                }
            }
            // Document and current-view entries get _Copy appended so Save View proposes a new
            // name, while a named view keeps its name and saving it again leads to the replace
            // prompt; for example "Front" at index 1 with cadCameraCount 4 becomes "Front_Copy".
            string append = cmb_Cameras.SelectedIndex >= cadCameraCount ? "" : "_Copy";
            textBox_CameraViewName.Text = cameraName + append;
        }

        private void cmb_cameras_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Called with null arguments by reset and refresh, so only the selection state is
            // used, never sender or e.
            if (isLoadingUI || cmb_Cameras.SelectedValue == null)
            {
                return;
            }
            Camera selCamera = cmb_Cameras.SelectedValue as Camera;
            if (selCamera != null)
            {
                colorSlider1.Value = (decimal)selCamera.HorizontalFoV;
                label2.Text = selCamera.HorizontalFoV.ToString();
                gpuApp.SetCamera(selCamera);
                if (cmb_Cameras.SelectedIndex >= cadCameraCount)
                {
                    gpuApp.SetCameraPhi(selCamera.phi);
                    gpuApp.SetCameraTheta(selCamera.tetha);
                }

                int cameraTypeIndex = cmb_CameraType.FindString(selCamera.CameraType.ToString());
                // When the type entry changes, that change fires
                // cmb_CameraType_SelectedIndexChanged, which updates the renderer; otherwise the
                // type is pushed here, so the renderer gets it exactly once either way.
                if (cameraTypeIndex != cmb_CameraType.SelectedIndex)
                {
                    cmb_CameraType.SelectedIndex = cameraTypeIndex >= 0 ? cameraTypeIndex : 0;
                }
                else
                {
                    gpuApp.UpdateCameraType(selCamera.CameraType);
                }

                SetCameraViewName(selCamera.Name);
            }
        }

        private void btn_refreshCams_Click(object sender, EventArgs e)
        {
            // Same build order as LoadUI, but document cameras take the slider's current field of
            // view instead of the saved setting.
            List<Camera> cams = uiBase.EntityBll.GetAllCameras(gpuApp.Width, gpuApp.Height);
            foreach (Camera cam in cams)
            {
                cam.HorizontalFoV = (double)colorSlider1.Value;
            }
            //storing cameras from cad file
            string temp = Path.Combine(uiBase.EntityBll.DocumentSettingsFolder, "GPU_CurrentViewCamera.UIN");
            if (File.Exists(temp) || File.Exists(temp + "X"))
            {
                var currentCAMCam = ProtoBufHelper.DeSerializeX<Camera>(temp);
                if (currentCAMCam != null)
                {
                    currentCAMCam.Width = gpuApp.Width;
                    currentCAMCam.Height = gpuApp.Height;
                    cams.Add(currentCAMCam);
                }
            }
            cadCameraCount = cams.Count;

            //storing extra cameras like saved cameras
            string path_NamedCameras = Path.Combine(uiBase.EntityBll.DocumentSettingsFolder, "GPU_NamedCameras.UIN");
            if (File.Exists(path_NamedCameras) || File.Exists(path_NamedCameras + "X"))
            {
                NamedCameras myNamedCameras = ProtoBufHelper.DeSerializeX<NamedCameras>(path_NamedCameras);
                if (myNamedCameras != null)
                {
                    if (myNamedCameras.Cameras.HasElement())
                    {
                        foreach (var cam in myNamedCameras.Cameras)
                        {
                            cams.Add(cam);
                        }
                    }
                }
            }

            cmb_Cameras.DataSource = cams;
            cmb_Cameras.DisplayMember = "Name";
            // isLoadingUI is not raised here, and the explicit call after this line applies the
            // first camera in any case.
            cmb_Cameras.SelectedIndex = cams.HasElement() ? 0 : -1;
            cmb_cameras_SelectedIndexChanged(null, null);
        }

        private void button_SaveView_Click(object sender, EventArgs e)
        {
            //Get current camera view and create a new camera and add it to list in camera combo
            CameraType camTypeSelected = (CameraType)cmb_CameraType.SelectedValue;

            if (gpuApp == null)
            {
                MessageBox.Show("gpuApp is null");
                return;
            }
            // The selected entry supplies the reference position and lens radii for the saved
            // view.
            var curCam = cmb_Cameras.SelectedValue as Camera;
            if (curCam == null)
            {
                MessageBox.Show("Camera is null. Please select a Camera");
                return;
            }

            int fov = gpuApp.GetCameraFov();
            float phi = gpuApp.GetCameraPhi();
            float theta = gpuApp.GetCameraTheta();
            LightVector lookat = gpuApp.GetCameraLookAt();
            //we dont get the true position hence calculating the position via different method
            double t = gpuApp.GetCameraPosition().X;//this give me t
            
            //if camera selcted is not from saved cam list example default camera or load camera
            //It will be at a different distance from the look at distance
            //saved cams are updated with extend position which will dependent on focal distance
            LightVector pathDir = curCam.Position - lookat;
            // The saved position is rebuilt from the selected camera: when t differs from the
            // camera's distance to the look-at point, the difference is passed to Extent with the
            // unit direction, for example a distance of 10 and t 15 give extLength 5.
            double pathDistance = pathDir.Length();
            double extLength = t - pathDistance;
            LightVector truePos = curCam.Position;
            // With t at or below zero, or equal to the current distance, the selected camera's
            // position is kept as is.
            if(t > 0 && extLength != 0)
            {
                pathDir.Normalize();
                truePos = curCam.Position.Extent(pathDir, extLength);
            }

            Camera cameraToSave = Camera.Create(camTypeSelected, null, truePos, lookat, gpuApp.Width, gpuApp.Height, fov, curCam.LensRadii);
            cameraToSave.Name = textBox_CameraViewName.Text;
            cameraToSave.phi = phi;
            cameraToSave.tetha = theta;
            //Store camera view to file
            NamedCameras myNameCameras = new NamedCameras();
            string path_NamedCameras = Path.Combine(uiBase.EntityBll.DocumentSettingsFolder, "GPU_NamedCameras.UIN");
            // A missing or unreadable file leaves the empty list, so saving starts a new file.
            if (File.Exists(path_NamedCameras) || File.Exists(path_NamedCameras + "X"))
            {
                NamedCameras template = ProtoBufHelper.DeSerializeX<NamedCameras>(path_NamedCameras);
                if (template != null)
                {
                    myNameCameras = template;
                }
            }

            bool replaceFlag = false;
            // Only the stored named views are checked for the name, not the document cameras;
            // choosing Cancel returns before anything is written.
            if (myNameCameras.CameraExists(cameraToSave.Name))
            {
                string message = "The camera " + cameraToSave.Name + " already exists.";
                message += "\nDo you want to replace existing view?";
                replaceFlag = SELLARIOMessageBox.ShowYesNo("Replace Saved Camera View?", message, "Replace", "Cancel");
                if (!replaceFlag)
                {
                    return;
                }
            }

            myNameCameras.AddCamera(cameraToSave);
            ProtoBufHelper.SerializeX(myNameCameras, path_NamedCameras);

            var cmbCams = cmb_Cameras.DataSource as List<Camera>;
            int sel = 0;
            if (replaceFlag)
            {
                // Case-insensitive search of the combo list; if no entry matches, the selection
                // falls back to index 0.
                int foundIndex = cmbCams.FindIndex(c => c.Name.ToLower() == cameraToSave.Name.ToLower());
                if (foundIndex >= 0)
                {
                    sel = foundIndex;
                    cmbCams[foundIndex] = cameraToSave;
                }
            }
            else
            {
                cmbCams.Add(cameraToSave);
                sel = cmbCams.Count - 1;
            }

            // Clearing DataSource first forces the combo to rebind to the changed list; the later
            // SelectedIndex assignment runs the selection handler and applies the saved view.
            cmb_Cameras.DataSource = null;
            cmb_Cameras.DataSource = cmbCams;
            cmb_Cameras.DisplayMember = "Name";
            cmb_Cameras.SelectedIndex = sel;
            cmb_Cameras.Refresh();
        }

        private void button_ManageViews_Click(object sender, EventArgs e)
        {
            NamedCameras myNamedCameras = null;
            Dictionary<string, double> map = new Dictionary<string, double>();
            try
            {
                string path_NamedCameras = Path.Combine(uiBase.EntityBll.DocumentSettingsFolder, "GPU_NamedCameras.UIN");
                if (File.Exists(path_NamedCameras) || File.Exists(path_NamedCameras + "X"))
                {
                    myNamedCameras = ProtoBufHelper.DeSerializeX<NamedCameras>(path_NamedCameras);
                    if (myNamedCameras != null)
                    {
                        if (myNamedCameras.Cameras.HasElement())
                        {
                            // Maps each name to its position in the stored order; a duplicate name
                            // keeps only its last index, for example A, B, A give A→2 and B→1.
                            int count = -1;
                            foreach (var cam in myNamedCameras.Cameras)
                            {
                                map[cam.Name] = ++count;
                            }
                        }
                    }
                }

                if (map.HasNoElement())
                {
                    SELLARIOMessageBox.Show("Manage named camera views", "No named camera views exist");
                    return;
                }

                EditParametersFrm paramsFrm = new EditParametersFrm(ParameterMapName.GPU_NAMEDCAMERAS, map, "GPU Named Camera Views", "", uiBase, false);
                DialogResult result = DialogResult.Retry;
                // The dialog is shown again for as long as it returns Retry.
                while (result == DialogResult.Retry)
                {
                    result = paramsFrm.ShowDialog();
                }
                // Anything other than OK leaves the file untouched.
                var runmap = result == DialogResult.OK ? paramsFrm.GetParametersMap() : null;
                if (runmap == null)
                {
                    return;
                }

                List<Camera> newCams = new List<Camera>();
                // Stored order is kept: a camera survives only if its index is still among the
                // dialog's values, and it takes the matching key as its new name, for example
                // {A:0,B:1,C:2} edited to {X:0,C:2} leaves [X, C].
                for (int i = 0; i < myNamedCameras.Cameras.Count; i++)
                {
                    var cam = myNamedCameras.Cameras[i];
                    if (runmap.ContainsValue(i))
                    {
                        foreach(var item in runmap)
                        {
                            if (item.Value == i)
                            {
                                cam.Name = item.Key;
                                newCams.Add(cam);
                                break;
                            }
                        }
                    }
                }
                myNamedCameras.Cameras = newCams;
                ProtoBufHelper.SerializeX(myNamedCameras, path_NamedCameras);
                // Rebuilding through refresh reloads the file and selects the first entry.
                btn_refreshCams_Click(null, null);
            }
            catch (Exception ex)
            { 
                // Errors from reading, the dialog or writing are shown in a message box instead of
                // being thrown.
                SELLARIOMessageBox.Show("Manage named camera views", ex.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: it sets the field-of-view slider to 0–180 with a default of 45 and
        /// wires the selection, scroll, click and Load handlers used above.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GPUCameraCtrl));
            this.cmb_CameraType = new System.Windows.Forms.ComboBox();
            this.colorSlider1 = new ColorSlider.ColorSlider();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.button_ResetCamera = new System.Windows.Forms.Button();
            this.radialSlider_Direction = new RadialSlider();
            this.label_West = new System.Windows.Forms.Label();
            this.label_East = new System.Windows.Forms.Label();
            this.label_North = new System.Windows.Forms.Label();
            this.label_South = new System.Windows.Forms.Label();
            this.button_TopViewCamera = new System.Windows.Forms.Button();
            this.cmb_Cameras = new System.Windows.Forms.ComboBox();
            this.button_RefreshCams = new System.Windows.Forms.Button();
            this.button_SaveView = new System.Windows.Forms.Button();
            this.textBox_CameraViewName = new System.Windows.Forms.TextBox();
            this.checkBox_ShowNorthSymbol = new System.Windows.Forms.CheckBox();
            this.button_ManageViews = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btn_Start
            // 
            this.btn_Start.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.btn_Start.Location = new System.Drawing.Point(7, 715);
            // 
            // label_info2
            // 
            this.label_info2.Location = new System.Drawing.Point(49, 526);
            // 
            // cmb_CameraType
            // 
            this.cmb_CameraType.BackColor = System.Drawing.Color.White;
            this.cmb_CameraType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_CameraType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmb_CameraType.Font = new System.Drawing.Font("Times New Roman", 12F);
            this.cmb_CameraType.FormattingEnabled = true;
            this.cmb_CameraType.Location = new System.Drawing.Point(5, 136);
            this.cmb_CameraType.Name = "cmb_CameraType";
            this.cmb_CameraType.Size = new System.Drawing.Size(210, 27);
            this.cmb_CameraType.TabIndex = 0;
            this.cmb_CameraType.SelectedIndexChanged += new System.EventHandler(this.cmb_CameraType_SelectedIndexChanged);
            // 
            // colorSlider1
            // 
            this.colorSlider1.BackColor = System.Drawing.Color.FromArgb(70, 77, 95);
            this.colorSlider1.BarPenColorBottom = System.Drawing.Color.FromArgb(87, 94, 110);
            this.colorSlider1.BarPenColorTop = System.Drawing.Color.FromArgb(55, 60, 74);
            this.colorSlider1.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.colorSlider1.DrawFocusRectangle = true;
            this.colorSlider1.ElapsedInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider1.ElapsedPenColorBottom = System.Drawing.Color.FromArgb(99, 130, 208);
            this.colorSlider1.ElapsedPenColorTop = System.Drawing.Color.FromArgb(95, 140, 180);
            this.colorSlider1.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F);
            this.colorSlider1.ForeColor = System.Drawing.Color.White;
            this.colorSlider1.LargeChange = new decimal(new int[] { 10, 0, 0, 0 });
            this.colorSlider1.Location = new System.Drawing.Point(5, 230);
            this.colorSlider1.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
            this.colorSlider1.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.colorSlider1.Name = "colorSlider1";
            this.colorSlider1.ScaleDivisions = new decimal(new int[] { 9, 0, 0, 0 });
            this.colorSlider1.ScaleSubDivisions = new decimal(new int[] { 10, 0, 0, 0 });
            this.colorSlider1.ShowDivisionsText = false;
            this.colorSlider1.ShowSmallScale = false;
            this.colorSlider1.Size = new System.Drawing.Size(210, 32);
            this.colorSlider1.SmallChange = new decimal(new int[] { 1, 0, 0, 0 });
            this.colorSlider1.TabIndex = 2;
            this.colorSlider1.Text = "colorSlider1";
            this.colorSlider1.ThumbInnerColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider1.ThumbPenColor = System.Drawing.Color.FromArgb(21, 56, 152);
            this.colorSlider1.ThumbRoundRectSize = new System.Drawing.Size(16, 16);
            this.colorSlider1.ThumbSize = new System.Drawing.Size(16, 16);
            this.colorSlider1.TickAdd = 0F;
            this.colorSlider1.TickColor = System.Drawing.Color.White;
            this.colorSlider1.TickDivide = 0F;
            this.colorSlider1.TickStyle = System.Windows.Forms.TickStyle.None;
            this.colorSlider1.Value = new decimal(new int[] { 45, 0, 0, 0 });
            this.colorSlider1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.colorSlider1_Scroll);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Times New Roman", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Location = new System.Drawing.Point(221, 237);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(44, 32);
            this.label2.TabIndex = 3;
            this.label2.Text = "45";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(6, 200);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(87, 17);
            this.label3.TabIndex = 4;
            this.label3.Text = "Field of View";
            // 
            // button_ResetCamera
            // 
            this.button_ResetCamera.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_ResetCamera.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.button_ResetCamera.Location = new System.Drawing.Point(21, 505);
            this.button_ResetCamera.Name = "button_ResetCamera";
            this.button_ResetCamera.Size = new System.Drawing.Size(172, 30);
            this.button_ResetCamera.TabIndex = 9;
            this.button_ResetCamera.Text = "Reset Camera";
            this.button_ResetCamera.UseVisualStyleBackColor = true;
            this.button_ResetCamera.Click += new System.EventHandler(this.button_ResetCamera_Click);
            // 
            // radialSlider_Direction
            // 
            this.radialSlider_Direction.Location = new System.Drawing.Point(59, 330);
            this.radialSlider_Direction.Name = "radialSlider_Direction";
            this.radialSlider_Direction.Size = new System.Drawing.Size(91, 91);
            this.radialSlider_Direction.TabIndex = 10;
            // 
            // label_West
            // 
            this.label_West.AutoSize = true;
            this.label_West.Font = new System.Drawing.Font("Times New Roman", 11F, System.Drawing.FontStyle.Bold);
            this.label_West.ForeColor = System.Drawing.Color.White;
            this.label_West.Location = new System.Drawing.Point(18, 369);
            this.label_West.Name = "label_West";
            this.label_West.Size = new System.Drawing.Size(41, 17);
            this.label_West.TabIndex = 11;
            this.label_West.Text = "West";
            // 
            // label_East
            // 
            this.label_East.AutoSize = true;
            this.label_East.Font = new System.Drawing.Font("Times New Roman", 11F, System.Drawing.FontStyle.Bold);
            this.label_East.ForeColor = System.Drawing.Color.White;
            this.label_East.Location = new System.Drawing.Point(156, 369);
            this.label_East.Name = "label_East";
            this.label_East.Size = new System.Drawing.Size(37, 17);
            this.label_East.TabIndex = 12;
            this.label_East.Text = "East";
            // 
            // label_North
            // 
            this.label_North.AutoSize = true;
            this.label_North.Font = new System.Drawing.Font("Times New Roman", 11F, System.Drawing.FontStyle.Bold);
            this.label_North.ForeColor = System.Drawing.Color.White;
            this.label_North.Location = new System.Drawing.Point(84, 310);
            this.label_North.Name = "label_North";
            this.label_North.Size = new System.Drawing.Size(46, 17);
            this.label_North.TabIndex = 13;
            this.label_North.Text = "North";
            // 
            // label_South
            // 
            this.label_South.AutoSize = true;
            this.label_South.Font = new System.Drawing.Font("Times New Roman", 11F, System.Drawing.FontStyle.Bold);
            this.label_South.ForeColor = System.Drawing.Color.White;
            this.label_South.Location = new System.Drawing.Point(84, 424);
            this.label_South.Name = "label_South";
            this.label_South.Size = new System.Drawing.Size(45, 17);
            this.label_South.TabIndex = 14;
            this.label_South.Text = "South";
            // 
            // button_TopViewCamera
            // 
            this.button_TopViewCamera.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_TopViewCamera.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.button_TopViewCamera.Location = new System.Drawing.Point(21, 458);
            this.button_TopViewCamera.Name = "button_TopViewCamera";
            this.button_TopViewCamera.Size = new System.Drawing.Size(172, 30);
            this.button_TopViewCamera.TabIndex = 15;
            this.button_TopViewCamera.Text = "Top View";
            this.button_TopViewCamera.UseVisualStyleBackColor = true;
            this.button_TopViewCamera.Click += new System.EventHandler(this.button_TopViewCamera_Click);
            // 
            // cmb_Cameras
            // 
            this.cmb_Cameras.BackColor = System.Drawing.Color.White;
            this.cmb_Cameras.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmb_Cameras.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmb_Cameras.Font = new System.Drawing.Font("Times New Roman", 12F);
            this.cmb_Cameras.FormattingEnabled = true;
            this.cmb_Cameras.Location = new System.Drawing.Point(5, 87);
            this.cmb_Cameras.Name = "cmb_Cameras";
            this.cmb_Cameras.Size = new System.Drawing.Size(210, 27);
            this.cmb_Cameras.TabIndex = 51;
            this.cmb_Cameras.SelectedIndexChanged += new System.EventHandler(this.cmb_cameras_SelectedIndexChanged);
            // 
            // button_RefreshCams
            // 
            this.button_RefreshCams.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_RefreshCams.BackgroundImage")));
            this.button_RefreshCams.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_RefreshCams.Location = new System.Drawing.Point(222, 87);
            this.button_RefreshCams.Name = "button_RefreshCams";
            this.button_RefreshCams.Size = new System.Drawing.Size(28, 28);
            this.button_RefreshCams.TabIndex = 53;
            this.button_RefreshCams.UseVisualStyleBackColor = true;
            this.button_RefreshCams.Click += new System.EventHandler(this.btn_refreshCams_Click);
            // 
            // button_SaveView
            // 
            this.button_SaveView.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_SaveView.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Bold);
            this.button_SaveView.Location = new System.Drawing.Point(21, 596);
            this.button_SaveView.Name = "button_SaveView";
            this.button_SaveView.Size = new System.Drawing.Size(172, 30);
            this.button_SaveView.TabIndex = 54;
            this.button_SaveView.Text = "Save View";
            this.button_SaveView.UseVisualStyleBackColor = true;
            this.button_SaveView.Click += new System.EventHandler(this.button_SaveView_Click);
            // 
            // textBox_CameraViewName
            // 
            this.textBox_CameraViewName.Location = new System.Drawing.Point(21, 570);
            this.textBox_CameraViewName.Name = "textBox_CameraViewName";
            this.textBox_CameraViewName.Size = new System.Drawing.Size(172, 20);
            this.textBox_CameraViewName.TabIndex = 55;
            // 
            // checkBox_ShowNorthSymbol
            // 
            this.checkBox_ShowNorthSymbol.AutoSize = true;
            this.checkBox_ShowNorthSymbol.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBox_ShowNorthSymbol.ForeColor = System.Drawing.Color.White;
            this.checkBox_ShowNorthSymbol.Location = new System.Drawing.Point(21, 283);
            this.checkBox_ShowNorthSymbol.Name = "checkBox_ShowNorthSymbol";
            this.checkBox_ShowNorthSymbol.Size = new System.Drawing.Size(133, 19);
            this.checkBox_ShowNorthSymbol.TabIndex = 56;
            this.checkBox_ShowNorthSymbol.Text = "Show North Symbol";
            this.checkBox_ShowNorthSymbol.UseVisualStyleBackColor = true;
            // 
            // button_ManageViews
            // 
            this.button_ManageViews.BackgroundImage = Properties.Resources.Modify;
            this.button_ManageViews.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button_ManageViews.Location = new System.Drawing.Point(199, 596);
            this.button_ManageViews.Name = "button_ManageViews";
            this.button_ManageViews.Size = new System.Drawing.Size(28, 28);
            this.button_ManageViews.TabIndex = 57;
            this.button_ManageViews.UseVisualStyleBackColor = true;
            this.button_ManageViews.Click += new System.EventHandler(this.button_ManageViews_Click);
            // 
            // GPUCameraCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(75, 145, 173);
            this.Controls.Add(this.button_ManageViews);
            this.Controls.Add(this.checkBox_ShowNorthSymbol);
            this.Controls.Add(this.textBox_CameraViewName);
            this.Controls.Add(this.button_SaveView);
            this.Controls.Add(this.button_RefreshCams);
            this.Controls.Add(this.cmb_Cameras);
            this.Controls.Add(this.button_TopViewCamera);
            this.Controls.Add(this.label_South);
            this.Controls.Add(this.label_North);
            this.Controls.Add(this.label_East);
            this.Controls.Add(this.label_West);
            this.Controls.Add(this.radialSlider_Direction);
            this.Controls.Add(this.button_ResetCamera);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.colorSlider1);
            this.Controls.Add(this.cmb_CameraType);
            this.Name = "GPUCameraCtrl";
            this.Size = new System.Drawing.Size(269, 647);
            this.Load += new System.EventHandler(this.GPUCameraCtrl_Load);
            this.Controls.SetChildIndex(this.label_info2, 0);
            this.Controls.SetChildIndex(this.cmb_CameraType, 0);
            this.Controls.SetChildIndex(this.colorSlider1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.button_ResetCamera, 0);
            this.Controls.SetChildIndex(this.btn_Start, 0);
            this.Controls.SetChildIndex(this.radialSlider_Direction, 0);
            this.Controls.SetChildIndex(this.label_West, 0);
            this.Controls.SetChildIndex(this.label_East, 0);
            this.Controls.SetChildIndex(this.label_North, 0);
            this.Controls.SetChildIndex(this.label_South, 0);
            this.Controls.SetChildIndex(this.button_TopViewCamera, 0);
            this.Controls.SetChildIndex(this.cmb_Cameras, 0);
            this.Controls.SetChildIndex(this.button_RefreshCams, 0);
            this.Controls.SetChildIndex(this.button_SaveView, 0);
            this.Controls.SetChildIndex(this.textBox_CameraViewName, 0);
            this.Controls.SetChildIndex(this.checkBox_ShowNorthSymbol, 0);
            this.Controls.SetChildIndex(this.button_ManageViews, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
