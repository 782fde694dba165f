using BridaNex;
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ZENVELOR.Controls.GPUControls
{
	/// <seealso cref="ZENVELOR.Controls.GPUControls.GPUMainPanelCtrl" />
	public partial class GPUMainButtonsCtrl : GPUMainPanelCtrl
	{
		/// <summary>
		/// Empty string when the General panel has no format yet, so callers never get null.
		/// </summary>
		public string ImageFormat => ((GPUGeneralCtrl)ctrls[GPUDlgFuncs.General]).ImageFormat ?? "";

		private Dictionary<GPUDlgFuncs, Control> ctrls = new Dictionary<GPUDlgFuncs, Control>();
		/// <summary>
		/// Static, so all instances share and reset the same snapshot counter.
		/// </summary>
		protected static int counter = 0;

		/// <summary>
		/// Initializes a new instance of the <see cref="GPUMainButtonsCtrl"/> class.
		/// </summary>
		public GPUMainButtonsCtrl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GPUMainButtonsCtrl"/> class.
		/// </summary>
		/// <param name="gpuObj">The gpu object.</param>
		/// <param name="uibase">The uibase.</param>
		public GPUMainButtonsCtrl(RenderWrapper gpuObj, ZENVELORBase uibase) : base(gpuObj, uibase)
		{
			InitializeComponent();

			try
			{
				var matConfig = MaterialLibrary.Instance.GetMaterialSection(MaterialIdSection.Section0);
				var hasMap = MaterialLibrary.Instance.UseUserMaterialsMap && matConfig != null && matConfig.Map != null && matConfig.Map.Count > 0;
				label_info.Visible = !hasMap;

				foreach (GPUDlgFuncs value in Enum.GetValues(typeof(GPUDlgFuncs)))
				{
					// Builds the type name "ZENVELOR.Controls.GPUControls.GPU{value}Ctrl" for each
					// enum value, so a sub-panel class must follow that exact name and namespace
					// to be found; values with no such class get no panel and no button setup.
					var t = Type.GetType(string.Format("{0}.Controls.GPUControls.GPU{1}Ctrl", nameof(ZENVELOR), value));
					if (t != null)
					{
						var ctrl = Activator.CreateInstance(t, new object[] { gpuObj, uibase }) as GPUMainPanelCtrl;
						if (ctrl != null)
						{
							ctrl.Dock = DockStyle.Fill;
							ctrls[value] = ctrl;
						}

						// Find(...)[0] throws when no button named "btn_{value}" exists, which
						// aborts the rest of the constructor into the catch below.
						var btn = Controls.Find(string.Format("btn_{0}", value), false)[0];
						// Without a non-empty user materials map these three sub-panels are
						// disabled; label_info explains why to the user.
						if (!hasMap)
						{
							switch (value)
							{
								case GPUDlgFuncs.Material:
								case GPUDlgFuncs.Falsecolor:
								case GPUDlgFuncs.Layer:
									btn.Enabled = false;
									break;
							}
						}

						// The Tag carries the enum value so one shared click handler can open the
						// matching sub-panel.
						btn.Tag = value;
					}
				}

				imageDetails = new ImageDetails("", "image", ImageFormat, gpuApp.ImageMode, false, false, 1, false, 1, false);
				imageDetails.OpenImage = false;
				var folder = Path.Combine(uibase.EntityBll.DocumentImageFolder, "image");
				Directory.CreateDirectory(folder);
				// Resumes numbering after the highest existing "imageN" or "N-..." file, e.g. image3
				// and 12-group--camera present gives counter 12, so the next snapshot is 13.
				counter = 0;
				foreach (var file in Directory.EnumerateFiles(folder))
				{
					int v;
					// Names whose leading part (before the first '-', "image" removed) is not an integer are ignored.
					if (int.TryParse(Path.GetFileNameWithoutExtension(file).Replace("image", "").Split('-')[0], out v))
					{
						counter = Math.Max(counter, v);
					}
				}

				btn_Start.Visible = false;
			}
			catch (Exception exc)
			{
				MessageBox.Show("GPUMainButtonsCtrl: " + exc.Message);
			}
		}

		public bool IsResolutionChangeChecked()
		{
			return checkBox_SetResolutionToDialogSize.Checked;
		}

		public void SetResolution(double width, double height)
		{
			textBox_Resolution.Text = $"{width}, {height}";
		}

		public Tuple<int, int> GetResolution()
		{
			var list = textBox_Resolution.Text.Split(',');
			var x = 0;
			var y = 0;
			// Falls back to 1200 by 800 per axis when the text does not parse.
			if (!int.TryParse(list[0], out x))
			{
				x = 1200;
			}

			// Guards a missing second part; the first part always exists because Split returns at
			// least one element.
			if (list.Length < 2 || !int.TryParse(list[1], out y))
			{
				y = 800;
			}

			return Tuple.Create(x, y);
		}

		public List<Control> GetAllChildControls()
		{
			return ctrls.Values.ToList();
		}

		public override int ApplyNewUpdates()
		{
			var res = -1;
			if (selectedControl != null)
			{
				res = selectedControl.ApplyNewUpdates();
				// A result of 1 means the selected panel replaced its render object, which is then
				// pushed to this panel and every sub-panel so they stay in sync.
				if (res == 1)
				{
					gpuApp = selectedControl.gpuApp;
					foreach (KeyValuePair<GPUDlgFuncs, Control> kvp in ctrls)
					{
						((GPUMainPanelCtrl)kvp.Value).gpuApp = gpuApp;
					}
				}
			}

			return res;
		}

		public override ImageDetails ImageDetails
		{
			get
			{
				ImageDetails res = null;
				// Still-image mode always uses this panel's own details; other modes defer to the
				// selected sub-panel and fall back here if it has none.
				if (gpuApp.ImageMode == Helper.ImageMode.StillImageMode)
				{
					res = imageDetails;
				}
				else if (selectedControl != null)
				{
					res = selectedControl.ImageDetails;
				}

				if (res == null)
				{
					res = imageDetails;
				}

				return res;
			}
		}

		public override string ShowProgress(ToolStripProgressBar progressBar, ref bool showProgress)
		{
			if (selectedControl != null)
			{
				return selectedControl.ShowProgress(progressBar, ref showProgress);
			}
			return "";
		}

		public override void DrawLegend(Bitmap bmp)
		{
			if (selectedControl != null)
			{
				selectedControl.DrawLegend(bmp);
			}
		}

		public override Bitmap DrawHeader(Bitmap bmp)
		{
			if (selectedControl != null)
			{
				return selectedControl.DrawHeader(bmp);
			}
			return bmp;
		}

		/// <summary>
		/// Adds the control.
		/// </summary>
		/// <param name="type">The type.</param>
		private void AddControl(GPUDlgFuncs type)
		{
			var gpuCtrl = (GPUMainPanelCtrl)ctrls[type];
			gpuCtrl.SetBackButtonVisibility(true);
			gpuCtrl.PlayButtonVisibility();
			if (runningControl == null)
			{
				gpuCtrl.SetInfo2Text("");
			}

			// The sub-panel is stacked into the parent and the parent's first child is hidden, so
			// the sub-panel shows in its place.
			Parent.Controls.Add(gpuCtrl);
			Parent.Controls[0].Hide();
			selectedControl = gpuCtrl;
		}

		/// <summary>
		/// Handles the Click event of the button Camera control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void btn_Camera_Click(object sender, EventArgs e)
		{
			AddControl((GPUDlgFuncs)((Control)sender).Tag);
		}

		/// <summary>
		/// Plays the button.
		/// </summary>
		/// <param name="buttonPressed">if set to <c>true</c> [button pressed].</param>
		/// <returns></returns>
		public override int PlayButton(bool buttonPressed)
		{
			if (selectedControl != null)
			{
				// Refreshes the extension because the format can change in the General panel after
				// construction.
				imageDetails.Extension = ImageFormat;
				return selectedControl.PlayButton(buttonPressed);
			}
			return 0;
		}

		/// <summary>
		/// Handles the Click event of the button_Snapshot control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void button_SaveSnapshot_Click(object sender, EventArgs e)
		{
			SnapshotRequest = true;
			if (ImageDetails.Imagemode == Helper.ImageMode.StillImageMode)
			{
				var name = ((GPUCameraCtrl)ctrls[GPUDlgFuncs.Camera]).CurrentCameraName;
				if (!string.IsNullOrWhiteSpace(name))
				{
					name = "-" + name;
				}

				// Pre-increment keeps snapshot numbers rising from the highest found at startup,
				// e.g. "13-{group}--{camera}".
				imageDetails.Name = $"{++counter}-{selectedGroup}-{name}";
			}
			ImageDetails.OpenImage = ((GPUGeneralCtrl)ctrls[GPUDlgFuncs.General]).OpenSnapShotImage;
		}

		/// <summary>
		/// Buttons the resize.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void button_Resize_Click(object sender, EventArgs e)
		{
			try
			{
				var list = textBox_Resolution.Text.Split(',');
				var x = 0;
				var y = 0;
				if (!int.TryParse(list[0], out x))
				{
					throw new Exception(textBox_Resolution.Text + " is not a valid resolution.");
				}

				// Unlike GetResolution there is no fallback here: text without a comma makes
				// list[1] throw, which is caught below and reported like a parse failure.
				if (!int.TryParse(list[1], out y))
				{
					throw new Exception(textBox_Resolution.Text + " is not a valid resolution.");
				}
				var args = new DrasaVan.Notification.JobArgs { Data = new object[] { GPUDlgFuncs.Resolution, x, y } };
				notificationEvents.OnNotify(this, args);
			}
			catch (Exception exc)
			{
				var msg = "Error Occurred when parsing the resolution. Its must be comma separated e.g. 800, 600";
				MessageBox.Show(msg);
				Helper.Logger.Log(exc, msg);
			}
		}

		/// <summary>
		/// Handles the CheckedChanged event of the checkBox_SetResolutionToDialogSize control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void checkBox_SetResolutionToDialogSize_CheckedChanged(object sender, EventArgs e)
		{
			// Toggling the checkbox re-sends the current text resolution through the same
			// notification.
			button_Resize_Click(sender, e);
		}
	}
}
