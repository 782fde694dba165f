/*
 * Hosts the calculation window, with a run tab showing a CalculationTask control and a convert tab
 * showing a CalculationAsset control, both built in the constructor around the shared uiBase.
 * Static project and user settings events are subscribed on Loaded and removed on Closed, and each
 * change is compared with cached flags so only real transitions adjust the task and asset view
 * models. The selected tab and regulation index are read from a per-document protobuf file on load
 * and written back on close. The window also launches an update check when it opens, and it saves
 * and loads task lists as script files through menu callbacks handed to RunCalculationVM.
 */
#region Using Directives

using BridaNex;
using ZENVELOR.Client;
using ZENVELOR.CommonForms.Data;
using ZENVELOR.CommonForms.Service;
using ZENVELOR.CommonForms.ViewModel;
using ZENVELOR.Controls;
using ZENVELOR.UIBase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ZENVELOR.WPFControls.ViewModel;
using Microsoft.Win32;
using ZENVELORHelper.WPFCustomControls;
using DrasaVan.BusinessLayer;
using Settings = DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using Window = System.Windows.Window;

#endregion

namespace ZENVELOR.CommonForms.View
{
	public partial class RunCalculationDialog : Window
	{
		private readonly ZENVELORBase uiBase;
		/// <summary>
		/// Cached copies of the settings flags, used to detect transitions when a settings-changed
		/// event arrives; each handler updates its own copy after comparing.
		/// </summary>
		private bool lastAnalysisWasNeighbour;
		private bool lastCalcRoomSunlights;

		/// <summary>
		/// Per-document file holding the last selected tab and regulation index; it is read on load
		/// and rewritten on close.
		/// </summary>
		private readonly string _runDialogSettingsFilepath;

		public CalculationTask Task { get; set; }
		public CalculationAsset Asset { get; set; }

		public RunCalculationDialog(ZENVELORBase _uiBase, RunCalculationVM runCalculationVM, CalculationService calculationService, CalculationAssetVM calculationAssetVM)
		{
			InitializeComponent();

			uiBase = _uiBase;

			Asset = new CalculationAsset(uiBase, calculationAssetVM);
			Task = new CalculationTask(uiBase, calculationService);
			
			tabRun.Content = Task;
			tabConvert.Content = Asset;

			// The VM only receives the save and load callbacks, so menu clicks run the file
			// dialogs in this window's code.
			runCalculationVM.GenerateMenu(SaveTaskScript, LoadTaskScript);
			DataContext = runCalculationVM;

			lastAnalysisWasNeighbour = Settings.ProjectDetails.Instance.NeighbourAnalysis;
			lastCalcRoomSunlights = Settings.ReportSettings.Instance.CalcRoomSunlights;

			_runDialogSettingsFilepath = Path.Combine(uiBase.EntityBll.DocumentSettingsFolder,
				"LastCalculation.UIN");

			Loaded += RunCalculationDialog_Loaded;
			Closed += RunCalculationDialog_Closed;
			calculationAssetVM.RenderingMethodChanged += RenderingMethodChange;
			SetFormTitle();
			// Points the service's progress at the dialog's own progress VM, so the status bar
			// bound to DataContext shows calculation progress.
			calculationService.progressBarVM = ((RunCalculationVM) DataContext).Progress;
		}

		private void RunCalculationDialog_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				ProjectSettingsBaseControl.ProjectSettingsChangedEvent += ProjectSettingsChange_Notified;
				UserSettingsBaseControl.SettingsChangedEvent += SettingsChange_Notified;

				// When the licence check timer fires, the dialog is closed through CloseDialog
				// instead of being closed directly.
				uiBase.SetLicenseCheckTimer((timerSender, eventArgs) =>
				{
					CloseDialog();
				});

				uiBase.EntityBll.Events.NotifyDialog += Events_NotifyDialog;

				CalculationAssetVM calculationAssetVM = (CalculationAssetVM) Asset.DataContext;
				// The asset VM's conversion flags are copied from project settings here and again
				// on every project settings change.
				calculationAssetVM.IsConvertToGPU = Settings.ProjectDetails.Instance.IsConvertToGPU;
				calculationAssetVM.IsConvertRadiance = Settings.ProjectDetails.Instance.IsConvertToRadianceFormat;
				CalculationTaskVM viewModel = (CalculationTaskVM) Task.DataContext;
				// A missing file or a null deserialisation result leaves the default tab and
				// regulation selection unchanged.
				if (File.Exists(_runDialogSettingsFilepath))
				{
					var calculationData =
						SerializationHelper.ProtoBufHelper.DeSerialize<CalculationData>(_runDialogSettingsFilepath);
					if (calculationData != null)
					{
						mainTab.SelectedIndex = calculationData.SelectedTab;
						viewModel.SelectedRegulationIndex = calculationData.SelectedRegulationTab;
					}
				}

				((RunCalculationVM) DataContext).GetSetTranslationPoint();
				CheckForLatestVersion();
			}
			catch (Exception exception)
			{
				// Any failure in loading is shown and logged, and the rest of the Loaded steps
				// after the failing one are skipped.
				MessageBox.Show(exception.Message, "Calculation Dialog Error");
				Helper.Logger.Log(exception.Message);
			}
		}
		private void RunCalculationDialog_Closed(object sender, EventArgs args)
		{
			try
			{
					// This unsubscribes before the InitializationError early return, so a failed
					// initialisation never leaves the static event holding this window. The
					// settings-changed handler is removed here as well.
					ProjectSettingsBaseControl.ProjectSettingsChangedEvent -= ProjectSettingsChange_Notified;
					UserSettingsBaseControl.SettingsChangedEvent -= SettingsChange_Notified;
					if (uiBase.InitializationError)
					{
						return;
					}

					// The licence timer and NotifyDialog handler are only removed past the
					// InitializationError check; the finally block still clears the highlight in
					// either case.
					uiBase?.UnSetLicenseCheckTimer();

					uiBase.EntityBll.Events.NotifyDialog -= Events_NotifyDialog;

					CalculationTaskVM calculationTaskVM = (CalculationTaskVM) Task.DataContext;

					CalculationData settings = null;

					// The existing file is read first so any other fields it holds are kept; only
					// the two selection values are overwritten.
					if (File.Exists(_runDialogSettingsFilepath))
					{
						settings =
							SerializationHelper.ProtoBufHelper.DeSerialize<CalculationData>(_runDialogSettingsFilepath);
					}

					if (settings == null)
					{
						settings = new CalculationData();
					}

					settings.SelectedTab = mainTab.SelectedIndex;
					settings.SelectedRegulationTab = calculationTaskVM.SelectedRegulationIndex;
                    
					// CreateDirectory does nothing if the folder already exists, and it lets the
					// first save in a fresh document settings folder succeed.
					Directory.CreateDirectory(Path.GetDirectoryName(_runDialogSettingsFilepath));
					SerializationHelper.ProtoBufHelper.Serialize(settings, _runDialogSettingsFilepath);
				}
			catch (Exception exception)
			{
				Helper.Logger.Log(exception.Message);
			}
			finally
			{
				uiBase.EntityBll.UnHighLight();
			}
		}

		private void Events_NotifyDialog()
		{
			Focus();
		}

		private void CloseDialog()
		{
			// The close is queued on the window's dispatcher at ContextIdle, so it runs on the UI
			// thread after work of higher priority that is already pending.
			Dispatcher.BeginInvoke(new Action(() => Close()), DispatcherPriority.ContextIdle);
		}

		private void CheckForLatestVersion()
		{
			var newInstallationChecker = Path.Combine(Helper.GetConfigGlobalFolder(), "Temp Files",
				"newMBSDaylightInstallation.txt");

			// The marker file makes the first launch after installation open the updater in
			// "checkupdate" mode and then skip the automatic check; if any step throws, the error
			// is shown and the automatic check still runs.
			if (File.Exists(newInstallationChecker))
			{
				try
				{
					string title = "MBS Daylight For " +
					               Helper.GetProductNameString() + " Software Update";

					MessageBox.Show(
						"You are running the software for the first time after the installation\n" +
						"Please update to the latest version using the Updater dialog which will open now\n",
						title);

					Helper.RunUpdater("checkupdate", uiBase.EntityBll.ProductVersion);
					File.Delete(newInstallationChecker);
					return;
				}
				catch (Exception exception)
				{
					MessageBox.Show(exception.Message);
				}
			}

			if (!Settings.Settings.Instance.ConfigSection.Calculation.AutomaticUpdateChecking)
			{
				return;
			}

			try
			{
				var updaterNotificationFilePath = Path.Combine(Helper.GetConfigFolder(), "Temp Files",
					"TempDlls", "telbeviar.txt");

				// A notification file left from an earlier run is deleted before the updater
				// starts, so only a message written by this run can be shown.
				if(File.Exists(updaterNotificationFilePath))
				{ 
					File.Delete(updaterNotificationFilePath);
				}

				Helper.RunUpdater("checklatest", uiBase.EntityBll.ProductVersion);

				// The background task only queues ShowUpdaterMessage; its work runs on the
				// dispatcher.
				System.Threading.Tasks.Task.Run(() =>
				{
					ShowUpdaterMessage(updaterNotificationFilePath);
				});
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message);
			}
		}

		private void ShowUpdaterMessage(string updaterNotificationFilePath)
		{
			// The two second wait runs inside the dispatched action, so the file is checked once,
			// two seconds after the action starts; if the updater has not written it by then, no
			// message appears.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				System.Threading.Thread.Sleep(2000);
				if (File.Exists(updaterNotificationFilePath))
				{
					try
					{
						var message = File.ReadAllText(updaterNotificationFilePath);
						// Newlines become spaces so a multi-line updater message fits the single
						// status line.
						message = message.Replace("\n", " ");
						((RunCalculationVM)DataContext).Progress.StatusMessage = message;
					}
					catch (IOException exception)
					{
						Helper.Logger.Log(exception.Message);
					}
				}
			}), DispatcherPriority.ContextIdle);
		}

		/// <summary>
		/// Switching tabs clears any status text, including an updater message.
		/// </summary>
		private void mainTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			((RunCalculationVM) DataContext).Progress.StatusMessage = "";
		}


		private void LoadTaskScript(bool sharedFolder)
		{
			var scriptFolderPath = Path.Combine(Helper.GetTempFolder(), "SavedTasks");

			// The shared folder is used only if it exists; otherwise loading starts in the local
			// SavedTasks folder.
			if (sharedFolder && Directory.Exists(Settings.Settings.Instance.ConfigSection.Calculation.ScriptsSharedFolder))
			{
				scriptFolderPath = Settings.Settings.Instance.ConfigSection.Calculation.ScriptsSharedFolder;
			}

			Directory.CreateDirectory(scriptFolderPath);

			var dialog = new OpenFileDialog
			{
				InitialDirectory = scriptFolderPath,
				CheckFileExists = true,
				CheckPathExists = true,
				DefaultExt = "MBS Brirolia Script File|*.IN",
				Filter = "MBS Brirolia Script File|*.IN",
				Multiselect = true,
				Title = sharedFolder ? "Load Script files from a Shared folder" : "Load Script files from Local folder"
			};

			var response = dialog.ShowDialog() ?? false;
			if (!response)
			{
				return;
			}

			RunCalculationVM runCalculationVM = (RunCalculationVM) DataContext;
			ObservableCollection<TaskDetails> tasksDetailsList = new ObservableCollection<TaskDetails>();

			// Tasks from all selected files are appended in the order the dialog returns the
			// names; a file that fails to read is reported and skipped, and one that reads as null
			// is skipped silently.
			foreach (var taskFile in dialog.FileNames)
			{
				if (string.IsNullOrWhiteSpace(taskFile)) continue;
				try
				{
					List<TaskDetails> tasksDetails = SerializationHelper.ProtoBufHelper.DeSerialize<List<TaskDetails>>(taskFile);

					if (tasksDetails == null)
					{
						continue;
					}

					tasksDetails.ForEach(task =>
					{
						// Every loaded task gets its status image reset to the white symbol.
						task.StatusImage = runCalculationVM.white_Symbol;
						tasksDetailsList.Add(task);
					});
				}
				catch (Exception exception)
				{
					MessageBox.Show(exception.Message);
					Helper.Logger.Log(exception);
				}
			}
			
			// The loaded collection replaces the task list rather than adding to it, so if every
			// selected file is skipped the list becomes empty.
			CalculationTaskVM calculationTaskVM = (CalculationTaskVM) Task.DataContext;
			calculationTaskVM.TaskList = tasksDetailsList;
			calculationTaskVM.CheckCalculation(tasksDetailsList.ToList());
		}

		private void SaveTaskScript(bool sharedFolder)
		{
			CalculationTaskVM calculationTaskVM = (CalculationTaskVM) Task.DataContext;
			if (calculationTaskVM?.TaskList == null || calculationTaskVM.TaskList.Count == 0)
			{
				MessageBox.Show("Task list is empty. Add some tasks and Try again.");
				return;
			}

			try
			{
				// The tasks are copied before the dialog opens, so the list written is the one
				// present when Save was chosen.
				var tasks = calculationTaskVM.TaskList.ToList();

				var scriptFolderPath = Path.Combine(Helper.GetTempFolder(), "SavedTasks");

				if (sharedFolder && Directory.Exists(Settings.Settings.Instance.ConfigSection.Calculation.ScriptsSharedFolder))
				{
					scriptFolderPath = Settings.Settings.Instance.ConfigSection.Calculation.ScriptsSharedFolder;
				}

				Directory.CreateDirectory(scriptFolderPath);

				var dialog = new SaveFileDialog
				{
					AddExtension = true,
					CheckPathExists = true,
					DefaultExt = ".IN",
					Filter = "MBS Brirolia Script File |*.IN",
					InitialDirectory = scriptFolderPath,
					OverwritePrompt = true,
					RestoreDirectory = false,
					Title = $"Save Script File in a {(sharedFolder ? "Shared" : "Local")} Folder"
				};

				var response = dialog.ShowDialog() ?? false;
				if (!response)
				{
					return;
				}

				var scriptFilepath = dialog.FileName.Trim();

				if (!string.IsNullOrWhiteSpace(scriptFilepath))
				{
					string selectedFileName = Path.GetFileName(scriptFilepath);

					// In shared mode the folder the user picked becomes the new shared folder
					// setting, so the next shared load or save starts there.
					if (sharedFolder)
					{
						Settings.Settings.Instance.ConfigSection.Calculation.ScriptsSharedFolder = 
													scriptFolderPath = Path.GetDirectoryName(scriptFilepath);
					}
					else
					{
						// In local mode only the file name is kept: picking another folder\a.IN
						// still saves to SavedTasks\a.IN.
						scriptFilepath = Path.Combine(scriptFolderPath, selectedFileName);
					}

					Directory.CreateDirectory(scriptFolderPath);
					SerializationHelper.ProtoBufHelper.Serialize(tasks, scriptFilepath);

					// The saved path is recorded as the last task settings file, then
					// Settings.Update is called.
					Settings.Settings.Instance.ConfigSection.Calculation.LastTaskSettingsFilePath = scriptFilepath;
					Settings.Settings.Update();

					MessageBox.Show($"{selectedFileName} is saved to folder \n{scriptFolderPath}", "Run Calculation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message);
				Helper.Logger.Log(exception);
			}
		}

		private void RenderingMethodChange(object sender, RenderArgs e)
		{
			// Null event args are ignored; otherwise the rendering method chosen in the convert
			// tab is copied to the run tab's VM.
			if (e == null) return;
			((CalculationTaskVM) Task.DataContext).SelectedRenderingMethod = e.RenderingMethod;
		}

		private void ProjectSettingsChange_Notified(object sender, string message)
		{
			// The settings events are static, so this guard ignores notifications that arrive
			// while the window is not loaded.
			if (!IsLoaded)
			{
				return;
			}

			CalculationTaskVM calculationTaskVM = (CalculationTaskVM) Task.DataContext;

			// The previous group is captured before RenderingGroups is replaced, so the checks
			// below compare against what the user had selected.
			Helper.GROUPS groups = calculationTaskVM.SelectedRenderingGroup;

			calculationTaskVM.RenderingGroups = uiBase.GetRenderingGroups(Settings.ProjectDetails.Instance.NeighbourAnalysis);
			
			// Turning neighbour analysis on forces the BOTH group; leaving it while SelfTest is
			// set forces PROPOSED.
			if (!lastAnalysisWasNeighbour && Settings.ProjectDetails.Instance.NeighbourAnalysis && 
				groups != Helper.GROUPS.BOTH)
			{
				calculationTaskVM.SelectedRenderingGroup = Helper.GROUPS.BOTH;
			}

			if (lastAnalysisWasNeighbour && Settings.ProjectDetails.Instance.SelfTest && groups != Helper.GROUPS.PROPOSED)
			{
				calculationTaskVM.SelectedRenderingGroup = Helper.GROUPS.PROPOSED;
			}

			if (lastAnalysisWasNeighbour != Settings.ProjectDetails.Instance.NeighbourAnalysis)
			{
				calculationTaskVM.ShowHideROLRegulationInfo(Settings.ProjectDetails.Instance.NeighbourAnalysis);
			}

			if (calculationTaskVM.SelectedRenderingMethod != Settings.ProjectDetails.Instance.RenderingMethod)
			{
				calculationTaskVM.SelectedRenderingMethod = Settings.ProjectDetails.Instance.RenderingMethod;
			}

			// The cached flag is updated only after all the comparisons above, which need its
			// previous value.
			lastAnalysisWasNeighbour = Settings.ProjectDetails.Instance.NeighbourAnalysis;

			CalculationAssetVM calculationAssetVM = (CalculationAssetVM) Asset.DataContext;
			calculationAssetVM.ReloadConversionDetailList(Settings.ProjectDetails.Instance.NeighbourAnalysis);
			
			calculationAssetVM.IsConvertToGPU = Settings.ProjectDetails.Instance.IsConvertToGPU;
			calculationAssetVM.IsConvertRadiance = Settings.ProjectDetails.Instance.IsConvertToRadianceFormat;

			SetFormTitle();
			uiBase.EntityBll.SetLinkedModelOptions();
		}

		private void SettingsChange_Notified(object sender, string message)
		{
			try
			{
				if (!IsLoaded)
				{
					return;
				}
				CalculationTaskVM calculationTaskVM = (CalculationTaskVM) Task.DataContext;
				// Only a real change of CalcRoomSunlights triggers the VM update; other user
				// settings changes do nothing here.
				if (lastCalcRoomSunlights != Settings.ReportSettings.Instance.CalcRoomSunlights)
				{
					calculationTaskVM.OnUpdateCalcRoomSunlights();
					lastCalcRoomSunlights = Settings.ReportSettings.Instance.CalcRoomSunlights;
				}
			}
			catch (Exception e)
			{
				// Errors are shown as a generic message, and only the exception message is logged.
				MessageBox.Show("Something went wrong. Please check log.", "Run Calculation", MessageBoxButton.OK, MessageBoxImage.Error);
				Helper.Logger.Log(e.Message);
			}
		}

		private void SetFormTitle()
		{
			// For example, a linked model named Tower with neighbour analysis on gives
			// "Calculations | Model: Tower | Neighbour Analysis".
			var modelString = uiBase.LinkedModelName == string.Empty ? "No Document" : "Model: " + uiBase.LinkedModelName;
			var studyType = Settings.ProjectDetails.Instance.NeighbourAnalysis
				? "Neighbour Analysis"
				: "Proposed Scheme Analysis";
			Title = $"Calculations | {modelString} | {studyType}";
		}

		private void Button_CalculationDialogHelp_Click(object sender, RoutedEventArgs e)
		{
			Helper.OpenKnowledgeBase(Helper.HelpSections.Calculation);
		}
	}
}
