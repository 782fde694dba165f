/*
 * A form that exports the current model's selected analysis results as JSON files and its chosen
 * geometry groups as OBJ files into a per-model export folder. Load fills the group and result
 * check lists and the group combos, and reads the model's translation point into the shift state.
 * Shown enables Export only when the license has the export feature. The Export click runs the
 * checked result exports first, collecting the handle IDs of every window they touch. It then
 * passes that set to each group export and writes a project info file last, while the status strip
 * tracks progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZENVELOR.GetEntity;
using ZENVELOR.WriteResults;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using SelteVel.Reports.JSON;
using BridaNex;
using static BridaNex.Helper;
using SerializationHelper;
using DrasaVan.DataAccessLayer;
using SDA_Results = DrasaVan.DataAccessLayer.Framework.Room;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using LanraNo.Client;
using LanraNo;

namespace BraneNo.Autocad
{
	public partial class AlroNexExportFrm : Form
	{
		/// <summary>
		/// Shown in the form title and passed into the project info file, so exported data records
		/// which exporter version produced it.
		/// </summary>
		private readonly System.Version exporterVersion = new Version(1, 7);
		/// <summary>
		/// Export target folder, built once in the constructor as
		/// "&lt;ModelName&gt;-AlroNexExports" beside the drawing; every JSON and OBJ file is
		/// written here.
		/// </summary>
		private string alroNexFolder;
		private ZENVELORBase uiBase;
		/// <summary>
		/// Translation of the model read in Load; it stays Zero until then and is passed unchanged
		/// to every result and group export.
		/// </summary>
		private Point3D shiftCoordinate = Point3D.Zero;
		/// <summary>
		/// True when the translation point differs from Zero; controls whether the main scenario
		/// button and label are shown and whether a main scenario pick is applied.
		/// </summary>
		private bool shifted;
		/// <summary>
		/// Full path of the drawing picked as main scenario; set only by the Select Main Scenario
		/// button.
		/// </summary>
		private string mainScenarioForShiftCoordinate;
		
		#region Constructor
		/// <summary>
		/// Needs a base object whose EntityBll already knows the document folder and model name,
		/// since the export folder path is built from both here.
		/// </summary>
		public AlroNexExportFrm(ZENVELORBase _uiBase)
		{
			InitializeComponent();
			this.uiBase = _uiBase;
			this.alroNexFolder = System.IO.Path.Combine(uiBase.EntityBll.DocumentFolderPath, uiBase.EntityBll.ModelName + "-AlroNexExports");
			// CreateDirectory does nothing when the folder already exists, so reopening the form
			// keeps earlier exports.
			System.IO.Directory.CreateDirectory(this.alroNexFolder);
		}
		#endregion Constructor
		
		#region Load
		private void AlroNexExportFrm_Load(object sender, EventArgs e)
		{
			this.Text = $"SELLARIO AlroNex Export {exporterVersion}";
			
			// In self-test mode the NeighborOrPossible group is dropped, leaving only Designer and
			// InjunctableWindows; all listed groups start ticked.
			List<Helper.GROUPS> groupList = new List<GROUPS>() { GROUPS.NeighborOrPossible, GROUPS.Designer, GROUPS.InjunctableWindows };
			if (ProjectDetails.Instance.SelfTest) groupList.Remove(GROUPS.NeighborOrPossible);

			//Add checkbox to export
			foreach (GROUPS g in groupList)
			{
				this.checkedListBox_Groups.Items.Add(g, true);
			}

			//TALDETEC Results
			List<Helper.CalculationType> reportList = new List<Helper.CalculationType>()
			{
				Helper.CalculationType.Visualisation,
				Helper.CalculationType.APSH,
				Helper.CalculationType.Depravity
			};
			foreach (var s in reportList)
			{
				// TALDETEC and ROL results start ticked only when neighbour analysis is on. Internal
				// results always start ticked.
				this.checkedListBox_TALDETECResults.Items.Add(s, ProjectDetails.Instance.NeighbourAnalysis);
			}

			//ROL Results
			List<Helper.CalculationType> rolReportList = new List<Helper.CalculationType>()
			{
				Helper.CalculationType.ROL
			};
			foreach (var s in rolReportList)
			{
				this.checkedListBox_ROLResults.Items.Add(s, ProjectDetails.Instance.NeighbourAnalysis);
			}

			//Internal Results
			List<Helper.CalculationType> internalReportList = new List<Helper.CalculationType>()
			{
				Helper.CalculationType.SDA,
				Helper.CalculationType.SE
			};
			foreach (var s in internalReportList)
			{
				this.checkedListBox_InternalResults.Items.Add(s, true);
			}

			//Load rooms and window groups
			List<string> nonRoomGroupGroupNames = new List<string> { "RG_INJUNCTABLE" };
			// Window groups are matched by the "WG_" substring and room groups by "RG_", with the
			// "RG_INJUNCTABLE" group left out of the room groups.
			List<string> wRoomGroupNames = uiBase.GroupBll.GetNamesContain("WG_");
			List<string> rRoomGroupNames = uiBase.GroupBll.GetNamesContain("RG_")?.Except(nonRoomGroupGroupNames).ToList();
			List<string> newWRoomGroupNames = rRoomGroupNames?.ToList();
			List<string> newRRoomGroupNames = rRoomGroupNames?.ToList();
			List<string> newRoomGroupNames = new List<string>();
			newRoomGroupNames.AddRange(rRoomGroupNames);
			newRoomGroupNames.AddRange(wRoomGroupNames);
			// The TALDETEC combo lists room groups first, then window groups. The ROL and internal
			// combos get separate copies of the room groups only, so each combo keeps its own
			// selection.
			this.comboBox_WindowGroups.DataSource = newRoomGroupNames;
			this.comboBox_ROLRoomGroups.DataSource = newWRoomGroupNames;
			this.comboBox_InternalRoomGroups.DataSource = newRRoomGroupNames;
			ZENVELORHelper.UIHelper.SetMaxDropdownWidth(comboBox_WindowGroups);
			// Default scenario name; if the user clears it, the export falls back to the model
			// name again.
			textBox_ScenarioName.Text = uiBase.EntityBll.ModelName;

			//Check whether to shift coordinates
			shiftCoordinate = uiBase.GetTranslationPoint();
			// For example a translation point of (0,0,0) leaves shifted false and hides the main
			// scenario controls; any non-zero point shows them.
			shifted = !shiftCoordinate.Equal(Point3D.Zero);

			button_SelectMainScenario.Visible = label_MainScenarioFileName.Visible = shifted;
		}
		#endregion Load

		#region Show
		private void AlroNexExportFrm_Shown(object sender, EventArgs e) 
		{
			// Passing true allows one license reactivation attempt before giving up.
			bool licenseFeatureEnable = EnableExportButton(true);			
			button_ExportObj.Enabled = licenseFeatureEnable;
			// Keeps the form at least 670 pixels wide so the fourth group box is not clipped.
			if (this.Width < 670) this.Width = 670; //Wider to show controls
			if (!licenseFeatureEnable) System.Windows.Forms.MessageBox.Show("Please contact support@daylight-tools.example to enable the AlroNex Export feature.");
		}

		/// <summary>
		/// Check license validation results and enable export button
		/// If the feature is missing then re-activate the license once and check again
		/// </summary>
		/// <returns></returns>
		private bool EnableExportButton(bool reactivateIfDisabled)
        {
            // Reloads license settings from storage, validates the license file against hardware
            // ID and key, and tests for the "ALRONEXEXPORT" feature.
            try
            {
				LicenseSettings.Load();
				string hardwareId = LicenseSettings.Instance.HardwareId;
				string key = LicenseSettings.Instance.LicenseKey;
				LicenseDetail validateResult = LicenseValidationHelper.ValidateLicenseFile(hardwareId, key);
				bool hasAlroNexExportFeature = validateResult.HasFeature("ALRONEXEXPORT");
				if (hasAlroNexExportFeature) return true;
				else if (reactivateIfDisabled)
                {
					//Re-activate and check again.
					LicenseValidationHelper.ActivateLicenseOnServer(LicenseSettings.Instance);
					// Recursion depth is bounded: the second call passes false, so a still-missing
					// feature after reactivation returns false instead of retrying.
					return EnableExportButton(false);
				}
            }
            catch { }
			// Reached when the feature is missing after reactivation, or when loading, validation
			// or activation throws, since the empty catch turns any exception into a disabled
			// Export button.
			return false;
		}
		#endregion

		#region OBJ Export
		private void button_ExportObj_Click(object sender, EventArgs e)
        {
			try
            {
				// Only the three known group values are copied across; any other checked value
				// would be ignored by the switch.
				List<GROUPS> exportGroupList = new List<GROUPS>();
				foreach (GROUPS group in checkedListBox_Groups.CheckedItems)
				{
					switch (group)
					{
						case GROUPS.InjunctableWindows:
							exportGroupList.Add(GROUPS.InjunctableWindows);
							break;
						case GROUPS.NeighborOrPossible:
							exportGroupList.Add(GROUPS.NeighborOrPossible);
							break;
						case GROUPS.Designer:
							exportGroupList.Add(GROUPS.Designer);
							break;
					}
				}

				// Results from all three lists are merged into one list; each export below checks
				// membership, so the order of exports is fixed by the code, not by the list order.
				List<Helper.CalculationType> exportResultList = new List<Helper.CalculationType>();
				foreach (Helper.CalculationType cType in checkedListBox_TALDETECResults.CheckedItems)
				{
					exportResultList.Add(cType);
				}
				foreach (Helper.CalculationType cType in checkedListBox_ROLResults.CheckedItems)
				{
					exportResultList.Add(cType);
				}
				foreach (Helper.CalculationType cType in checkedListBox_InternalResults.CheckedItems)
				{
					exportResultList.Add(cType);
				}

				//Set up progress bar
				this.toolStripProgressBar1.Value = 0;
				this.toolStripProgressBar1.Step = 10;
				// Ten units per checked result and group plus two spare steps; for example 3
				// results and 2 groups give (3+2+2)*10 = 70 as the maximum.
				int totalProgressBarValue = (exportResultList.Count + exportGroupList.Count + 2) * this.toolStripProgressBar1.Step;
				this.toolStripProgressBar1.Maximum = totalProgressBarValue;

				// Reloaded here because the user can change project settings while the form is
				// open; the neighbour flag and project info use these fresh values.
				ProjectDetails.Load(); //Setting can be changed by user. Must refresh before export
				LegendSettings.Load(); // the project info's legend colours are the drawing's, not another drawing's left loaded
				JsonResultHelper.SetTriangleBll(); //Gives issue otherwise

				//Export JSON Result Files
				string VSC_RoomOrWindowGroup = comboBox_WindowGroups.Text;
				string ROL_RoomOrWindowGroup = comboBox_ROLRoomGroups.Text;
				string SDA_RoomOrWindowGroup = comboBox_InternalRoomGroups.Text;
				// Collects the handle IDs of every window used by the result exports; it must be
				// filled before the group exports run, which receive it.
				HashSet<string> windowHandleIds = new HashSet<string>();
				if (exportResultList.Contains(Helper.CalculationType.Visualisation))
                {
					if (!string.IsNullOrWhiteSpace(VSC_RoomOrWindowGroup))
					{
						SetStatusAndProgress("Exporting VSC results...", false);
						// Windows are fetched with the current shift so their coordinates match
						// the other exported files.
						List<Window> windows = GetEntityBase.GetInstance(Helper.CalculationType.Visualisation).GetWindows(VSC_RoomOrWindowGroup, Helper.CalculationType.Visualisation, shiftCoordinate, shifted, false);
						uiBase.WindowBll.Sort(windows, 0);
						if (windows.HasElement())
						{
							windows.ForEach(w => windowHandleIds.Add(w.Id.HandleId));

							//Get related room
							uiBase.WindowBll.SetRoom(uiBase.RoomBll, windows);

							// Each export helper catches its own errors and shows a message, so a
							// failing result type does not stop the next ones.
							AlroNexExportVSCResultsToJSON(windows, shiftCoordinate);
							SetStatusAndProgress("VSC results exported.");
						}
						else
						{
							uiBase.EntityBll.DisplayMessage("No registered windows selected.");
							SetStatusAndProgress("No registered windows selected.");
						}
					}
				}

				if (exportResultList.Contains(Helper.CalculationType.APSH))
				{
					if (!string.IsNullOrWhiteSpace(VSC_RoomOrWindowGroup))
					{
						SetStatusAndProgress("Exporting APSH results...", false);
						List<Window> windows = GetEntityBase.GetInstance(Helper.CalculationType.APSH).GetWindows(VSC_RoomOrWindowGroup, Helper.CalculationType.APSH, shiftCoordinate, shifted, false);
						uiBase.WindowBll.Sort(windows, 0);
						if (windows.HasElement())
						{
							windows.ForEach(w => windowHandleIds.Add(w.Id.HandleId));

							//Get related room
							uiBase.WindowBll.SetRoom(uiBase.RoomBll, windows);

							AlroNexExportAPSHResultsToJSON(windows, shiftCoordinate);
							SetStatusAndProgress("APSH results exported.");
						}
						else
						{
							uiBase.EntityBll.DisplayMessage("No registered windows selected.");
							SetStatusAndProgress("No registered windows selected.");
						}
					}
				}

				// ROL uses its own room group combo, unlike VSC, APSH and DD which share the
				// TALDETEC combo.
				if (exportResultList.Contains(Helper.CalculationType.ROL))
				{
					if (!string.IsNullOrWhiteSpace(ROL_RoomOrWindowGroup))
					{
						SetStatusAndProgress("Exporting ROL results...", false);
						List<Room> rooms = GetEntityBase.GetInstance(Helper.CalculationType.ROL).GetRooms(ROL_RoomOrWindowGroup, Helper.CalculationType.ROL, shiftCoordinate, shifted, false);
						uiBase.RoomBll.Sort(rooms, 0);
						foreach (Room r in rooms) uiBase.WindowBll.Sort(r.Windows, 0);
						// Report types always include Designer and add NeighborOrPossible only
						// when neighbour analysis is on; the list is attached as the Tag of the
						// first room only.
						var reportType = new List<GROUPS>() { GROUPS.Designer };
						if (ProjectDetails.Instance.NeighbourAnalysis)
						{
							reportType.Add(GROUPS.NeighborOrPossible);
						}

						if (rooms.HasElement())
						{
							rooms[0].Tag = reportType;
							rooms.ForEach(r => r.Windows?.ForEach(w => windowHandleIds.Add(w.Id.HandleId)));
							AlroNexExportRolResultsToJSON(rooms, shiftCoordinate);
							SetStatusAndProgress("ROL results exported.");
						}
						else
						{
							uiBase.EntityBll.DisplayMessage("No registered rooms selected.");
							SetStatusAndProgress("No registered rooms selected.");
						}
					}
				}

				if (exportResultList.Contains(Helper.CalculationType.Depravity))
				{
					SetStatusAndProgress("Exporting DD results...", false);
					// DD reuses the TALDETEC combo but needs a room group. A window group only produces
					// a prompt here.
					if (VSC_RoomOrWindowGroup.StartsWith("RG_"))
					{
						List<Room> rooms = GetEntityBase.GetInstance(Helper.CalculationType.Depravity).GetRooms(VSC_RoomOrWindowGroup, Helper.CalculationType.Depravity, shiftCoordinate, shifted, false);
						uiBase.RoomBll.Sort(rooms, 0);
						foreach (Room r in rooms) uiBase.WindowBll.Sort(r.Windows, 0);
						var reportType = new List<GROUPS>() { GROUPS.Designer };
						if (ProjectDetails.Instance.NeighbourAnalysis)
						{
							reportType.Add(GROUPS.NeighborOrPossible);
						}

						if (rooms.HasElement())
						{
							rooms[0].Tag = reportType;
							rooms.ForEach(r => r.Windows?.ForEach(w => windowHandleIds.Add(w.Id.HandleId)));
							AlroNexExportDDResultsToJSON(rooms, shiftCoordinate);
							SetStatusAndProgress("DD results exported.");
						}
						else
						{
							uiBase.EntityBll.DisplayMessage("No registered rooms selected.");
							SetStatusAndProgress("No registered rooms selected.");
						}
					}
					else
					{
						MessageBox.Show("Please select a room group for DD.");
					}
				}

				if (exportResultList.Contains(Helper.CalculationType.SDA))
                {
					// Stays false only when the chosen group is not a room group or no matching
					// output file was read; every other path sets it true to avoid a second
					// message.
					bool sdaAvailable = false;
					if (SDA_RoomOrWindowGroup.StartsWith("RG_"))
					{
						List<Room> room = uiBase.RoomBll.GetBy(SDA_RoomOrWindowGroup);
						room.ForEach(r => r.Windows?.ForEach(w => windowHandleIds.Add(w.Id.HandleId)));
						string taskFolder = uiBase.EntityBll.DocumentTasksFolder;
						if (room.First().CalculationsInfo.ContainsKey(Helper.CalculationType.SDA))
						{
							// The first entry stored for SDA on the first room is used as the
							// calculation date, and only an output file carrying the same date is
							// accepted.
							string calculationDate = room.First().CalculationsInfo[Helper.CalculationType.SDA][0];

							// Looks in the document tasks folder for any "SDA_*.out" file;
							// GetSDAResultFromFile filters them by group and date.
							var sdaSelectfiles = System.IO.Directory.GetFiles(taskFolder, "SDA_*.out");
							sdaAvailable = GetSDAResultFromFile(sdaSelectfiles, SDA_RoomOrWindowGroup, calculationDate, shiftCoordinate);

							if (!sdaAvailable)
							{
								if (System.Windows.Forms.MessageBox.Show("SDA output file not found. Would you like to select out file manually?",
									"Alronex Export", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
								{
									Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
									{
										CheckFileExists = true,
										CheckPathExists = true,
										DefaultExt = "SELLARIO Daylight Calculation Output File|*.OUT",
										Filter = "SELLARIO Daylight Calculation Output File|SDA_" + SDA_RoomOrWindowGroup + "_*.OUT",
										InitialDirectory = taskFolder,
										Multiselect = false,
										Title = "Open calculation output files"
									};
									if (dlg.ShowDialog() == true)
									{
										sdaAvailable = GetSDAResultFromFile(dlg.FileNames, SDA_RoomOrWindowGroup, calculationDate, shiftCoordinate);
									}
								}
								else
								{
									// Declining the manual pick counts as handled, so no "result
									// not found" message follows.
									sdaAvailable = true; //Prevent error message
								}
							}
						}
						else
						{
							MessageBox.Show("SDA result not found in model. Please run calculation before exporting.");
							sdaAvailable = true; //Prevent error message
						}
					}

					if (!sdaAvailable)
					{
						MessageBox.Show("SDA result not found in model. Please run calculation before exporting.");
					}
				}

				if (exportResultList.Contains(Helper.CalculationType.SE))
				{
					// SE reads rooms from the internal combo's group, loads their windows and
					// sorts rooms and windows before export; unlike SDA it has no "RG_" check and
					// no progress step.
					List<Room> rooms = uiBase.RoomBll.GetBy(SDA_RoomOrWindowGroup);
					uiBase.RoomBll.GetWindows(rooms);
					uiBase.RoomBll.Sort(rooms, 0);
					foreach (Room r in rooms) uiBase.WindowBll.Sort(r.Windows, 0);
					rooms.ForEach(r => r.Windows?.ForEach(w => windowHandleIds.Add(w.Id.HandleId)));
					AlroNexExportSEResultsToJSON(rooms, shiftCoordinate);
				}

				//Export OBJ groups
				foreach (GROUPS group in exportGroupList)
				{
					SetStatusAndProgress($"Exporting {group} group...", false);
					AlroNexExportGroupToObj(group, windowHandleIds, shiftCoordinate);
					SetStatusAndProgress($"{group} group exported.");
				}

				//Export ProjectInfo
				string scenarioName = textBox_ScenarioName.Text.Trim();
				if (string.IsNullOrWhiteSpace(scenarioName))
					scenarioName = uiBase.EntityBll.ModelName;
				// Written last as "<ModelName>_ProjectInfo.json", combining project settings,
				// legend settings, the shift, the scenario name and the exporter version.
				var projectInfoJsonFile = System.IO.Path.Combine(alroNexFolder, $"{uiBase.EntityBll.ModelName}_ProjectInfo.json");
				ProjectInfoJSON.CreateProjectInfo(ProjectDetails.Instance, LegendSettings.Instance, shiftCoordinate, scenarioName, exporterVersion, projectInfoJsonFile);

				//Done. Update Status Label and Progress Bar.
				SetStatusAndProgress("Export Complete. Click Open Export Folder to view the files.");
				// Forces the bar to full, since the number of steps performed varies with which
				// exports ran or were skipped.
				this.toolStripProgressBar1.Value = totalProgressBarValue;
			}
			catch (Exception ex)
            {
				// Any error not caught by a helper ends the whole export here; it is logged and
				// the user sees one generic message.
				MessageBox.Show("Something went wrong when exporting the data.", "Alronex export", MessageBoxButtons.OK, MessageBoxIcon.Error);
				Logger.Log(ex, "Alronex export");
			}
		}

		//Results and Group Exporter
		private void AlroNexExportRolResultsToJSON(List<Room> rooms, Point3D shiftCoordinate) {
			try
			{
				// File names follow "<ModelName>_<type>.json"; for example a model named Tower
				// writes Tower_ROL.json.
				var outputJsonFile = System.IO.Path.Combine(alroNexFolder, $"{uiBase.EntityBll.ModelName}_ROL.json");
				ROLResultJSON.CreateROL(rooms, shiftCoordinate, outputJsonFile);
			}
			catch (Exception ex)
			{ 
				MessageBox.Show("Error occurred when exporting rol results " + ex.Message);
			}
		}
		private void AlroNexExportVSCResultsToJSON(List<Window> windows, Point3D shiftCoordinate)
		{
			try
			{
				var outputJsonFile = System.IO.Path.Combine(alroNexFolder, $"{uiBase.EntityBll.ModelName}_VSC.json");
				VSCResultJSON.CreateVSC(windows, shiftCoordinate, outputJsonFile);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error occurred when exporting VSC results " + ex.Message);
			}
		}
		private void AlroNexExportAPSHResultsToJSON(List<Window> windows, Point3D shiftCoordinate)
		{
			try
			{
				var outputJsonFile = System.IO.Path.Combine(alroNexFolder, $"{uiBase.EntityBll.ModelName}_APSH.json");
				APSHResultJSON.CreateAPSH(windows, shiftCoordinate, outputJsonFile);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error occurred when exporting APSH results " + ex.Message);
			}
		}
		private void AlroNexExportDDResultsToJSON(List<Room> rooms, Point3D shiftCoordinate)
		{
			try
			{
				var outputJsonFile = System.IO.Path.Combine(alroNexFolder, $"{uiBase.EntityBll.ModelName}_DD.json");
				DDResultJSON.CreateDD(rooms, shiftCoordinate, outputJsonFile);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error occurred when exporting dd results " + ex.Message);
			}
		}
		private void AlroNexExportSDAResultsToJSON(List<Room> rooms, Point3D shiftCoordinate)
		{
			try
			{
				var outputJsonFile = System.IO.Path.Combine(alroNexFolder, $"{uiBase.EntityBll.ModelName}_SDA.json");
				SDAResultJSON.CreateSDA(rooms, shiftCoordinate, outputJsonFile);

			}
			catch (Exception ex)
			{
				MessageBox.Show("Error occurred when exporting sda results " + ex.Message);
			}
		}
		private void AlroNexExportSEResultsToJSON(List<Room> rooms, Point3D shiftCoordinate)
		{
			try
			{
				var outputJsonFile = System.IO.Path.Combine(alroNexFolder, $"{uiBase.EntityBll.ModelName}_SE.json");
				SEResultJSON.CreateSE(rooms, shiftCoordinate, outputJsonFile);

			}
			catch (Exception ex)
			{
				MessageBox.Show("Error occurred when exporting SE results " + ex.Message);
			}
		}

        /// <summary>
        /// Opens the export folder through FileHelper; the folder is always set by the constructor.
        /// </summary>
        private void button_OpenFolder_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrWhiteSpace(alroNexFolder))
				FileHelper.StartProcess(alroNexFolder);
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Pass false for a "starting" message so only the matching "done" message advances the bar
		/// one step.
		/// </summary>
		private void SetStatusAndProgress(string msg, bool progressChanged = true)
		{
			this.toolStripStatusLabel1.Text = msg;
			if (progressChanged) this.toolStripProgressBar1.PerformStep();
			// The export runs on the UI thread, so DoEvents lets the label and bar repaint between
			// steps.
			System.Windows.Forms.Application.DoEvents();
		}

		/// <summary>
		/// Reloads the SDA result from the output file matching the room group and calculation date,
		/// rebuilds the room results and grid point meshes, and exports the rooms.
		/// </summary>
		/// <returns>True if a matching output file was found and exported.</returns>
		private bool GetSDAResultFromFile(string[] sdaFiles, string RoomGrpup, string calculationDate, Point3D shiftCoordinate)
		{
			// An empty file list returns false at once, which leads the caller to offer a manual
			// file pick.
			if (sdaFiles.Count() == 0) return false;

			RoomRegisterBll roomRegisterBll = RoomRegisterBll.GetInstance();
			WriteResultsBase writer = WriteResultsFactory.CreateInstance(Helper.CalculationType.SDA);
			int roundingPrecision = Settings.Instance.ConfigSection.Calculation.RoundingPrecision;

			int index = 0;
			// Files are tried in the order given; the first one whose model group and SDA
			// calculation date match is exported and the rest are skipped.
			foreach (var sdaFile in sdaFiles)
			{
				// Each output file is read with protobuf into service details holding the rooms
				// and the settings used by the calculation.
				ServiceDetails serviceDetails = ProtoBufHelper.DeSerialize<ServiceDetails>(sdaFile);
				if (serviceDetails != null && serviceDetails.ModelGroup == RoomGrpup &&
					!serviceDetails.Rooms.HasNoElement() &&
					serviceDetails.Rooms.First().CalculationsInfo.ContainsKey(Helper.CalculationType.SDA) &&
					serviceDetails.Rooms.First().CalculationsInfo[Helper.CalculationType.SDA][0] == calculationDate)
				{
					// Calculation state is rebuilt from the file's own settings so results are
					// processed exactly as they were calculated; index is always 0.
					writer.ResultsState.InitCalcState(serviceDetails, GROUPS.Designer, uiBase.EntityBll.DocumentJobFolder, index);
					CalculationBll bll = CalculationFactory.CreateCalculation(serviceDetails.RenderingMethod, serviceDetails.Calc_Type, serviceDetails.Regulation, 
						serviceDetails.Width, serviceDetails.Height, serviceDetails.RaytracingMethod, false, false, serviceDetails.LocationInfo, 
						serviceDetails.LocalTime,serviceDetails.GlareViewDivs);
					foreach (Room room in serviceDetails.Rooms)
					{								
						bll.ProcessResult(room, GROUPS.Designer, writer.ResultsState.State.Options); //Rebuild Room.calcRoomResult

						//Recreate GridPoints from Mesh and coordinates within Room.
						List<Mesh> meshList =
							roomRegisterBll.DeserializeMesh(room.UniqueId, writer.ResultsState.State.IsHighMap, serviceDetails.GridpointMinDistFromRoomPerimeter, 
							serviceDetails.UseUniformGridPointsForRoom);
						// The stored mesh is rebuilt from the room when none exists or its quad
						// count no longer equals the room's grid point count, keeping one quad per
						// grid point.
						if (meshList == null || meshList[0].Quads.Count != room.AreaGridPoints.Count)
                        {
							double triangleAreaLength = serviceDetails.GridpointMinDistFromRoomPerimeter;
							if (writer.ResultsState.State.IsHighMap && serviceDetails.GridpointMinDistFromRoomPerimeter == 0) triangleAreaLength = 0.015;
							meshList = roomRegisterBll.CreateMeshFromRoom(room, null, Point3D.Zero, triangleAreaLength, serviceDetails.UseUniformGridPointsForRoom);
						}

						//Convert results back to percentage.
						foreach (GridPoint gp in room.AreaGridPoints)
						{
							// Only the first result value of each grid point is scaled, for
							// example 0.4567 with rounding precision 1 becomes 45.7; other values
							// are written back unchanged.
							for (int i = 0; i < gp.Results.Length; i++)
							{
								double value = gp.Results[i];
								if (i == 0) value = Helper.Round(value * 100.0, roundingPrecision);
								gp.Results[i] = value;
							}
						}

						//Create offset Face for room;
						var bound = meshList[0].Boundary ?? room.Face;
						room.OffsetFace = bound;
					}
					// Rooms are sorted before export so the JSON lists them in the same order as
					// the other room exports.
					uiBase.RoomBll.Sort(serviceDetails.Rooms, 0);
					AlroNexExportSDAResultsToJSON(serviceDetails.Rooms, shiftCoordinate);
					return true;
				}
			}
			return false;
		}
		#endregion
		/// <summary>
		/// Runs on every close; any error is swallowed so it can never stop the form from closing.
		/// </summary>
		private void AlroNexExportFrm_FormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
				//The report provider's AlroNex framework can leave an xref in the model on refresh. Remove the xref before exiting.
				if (ReportSettings.Instance.CurrentReportProvider.StartsWith("Qualavik"))
				{
					uiBase.EntityBll.DisplayMessage("Calling AH_AlroNexRemoveXref method...\n");
					uiBase.EntityBll.SendCommand(new string[] { "AH_AlroNexRemoveXref " });
				}
			}
			catch { }
		}
        private void button_SelectMainScenario_Click(object sender, EventArgs e)
        {
			try
			{
				// Lets the user pick a drawing from the document folder to act as the main
				// scenario.
				Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
				{
					CheckFileExists = true,
					CheckPathExists = true,
					DefaultExt = "dwg",
					Filter = "Autocad drawing|*.dwg",
					InitialDirectory = uiBase.EntityBll.DocumentFolderPath,
					Multiselect = false,
					Title = "Open calculation output files"
				};
				if (dlg.ShowDialog() == true)
				{
					mainScenarioForShiftCoordinate = dlg.FileName;
					label_MainScenarioFileName.Text = System.IO.Path.GetFileNameWithoutExtension(mainScenarioForShiftCoordinate);
					// The shift is taken from the chosen main scenario only when this model is
					// shifted.
					if (shifted)
					{
						SetShiftCoordinateFromMainScenario();
					}
				}
			}
			catch (Exception)
            {
				MessageBox.Show("Error Occurred when select the main scenario for shift coordinate.");
            }
        }
    }
}
