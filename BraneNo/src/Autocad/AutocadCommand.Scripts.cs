/*
 * Registers AutoCAD commands that build, save and run calculation and report-export scripts,
 * convert the model group by group, draw data tables for one report provider, pass on the names of
 * finished queued commands, and repair window extension dictionaries and window-room links. The
 * two script commands follow the same path: set up the UI base, load project parameters, ask for a
 * local, shared or new script, resolve a ".in" file under a folder, and run it. The path of an
 * existing script is remembered in settings only when its run reports success. A new script is
 * built through prompts, saved, then run from the in-memory model rather than read back from the
 * file.
 */
using BridaNex;
using ZENVELOR.UIBase;
using DrasaVan.DataAccessLayer.Framework;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Exception = System.Exception;

namespace BraneNo.Autocad
{
  public partial class AutocadCommand
  {
    [CommandMethod("CalculationScript")]
    public void CalculationScript()
    {
      // Any exception from the prompts, settings or run ends the command here and is shown in the
      // editor and logged; this is the only command in the class that also logs.
      try
      {
        // Stays empty until one branch sets it to the shared or the local folder, before the
        // script name is resolved against it.
        var taskLogPath = string.Empty;
        // The same folder resolves local scripts and is where new scripts are saved.
        var localTasksFolder = System.IO.Path.Combine(Helper.GetTempFolder(), "SavedTasks");
        var UIBase = InitializeUIBase();
        LoadProjectParameters(UIBase);
        var option = UIBase.EntityBll.GetUserOptions("\nChoose Option", new string[] { "Local Script", "Shared Script", "New Script" });
        option = option.Trim();
        // The answer is tested by its lowercase first letter: "l" and "s" share the run path
        // below, "n" builds a new script, and any other answer does nothing.
        if (option.StartsWith("l") || option.StartsWith("s"))
        {
          if (option.StartsWith("s"))
          {
            // Reset to the word shown later in the prompt, as in "from shared folder".
            option = "shared";
            // Defaults to "set" so that a configured folder that does not exist sends the user
            // straight to typing a new path, without the use/set question.
            var setNew = "set";

            var sharedFolder = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.ScriptsSharedFolder;
            if (System.IO.Directory.Exists(sharedFolder))
            {
              setNew = UIBase.EntityBll.GetUserOptions(string.Format("\nShared Folder<{0}>",sharedFolder), new string[] { "Use Current Folder", "Set New Folder" });
              setNew = setNew.Trim();
            }
            if (setNew.StartsWith("set"))
            {
              // If the typed folder does not exist, sharedFolder becomes empty, and the script
              // name is later combined with no folder at all, giving a bare relative file name.
              sharedFolder = UIBase.EntityBll.GetUserOptions(string.Format("\nSet Shared folder path<{0}>:\n(If path contains spaces, put path inside double quotes)", sharedFolder), null);
              if (!System.IO.Directory.Exists(sharedFolder))
              {
                sharedFolder = string.Empty;
                UIBase.EntityBll.DisplayMessage("\nShared folder path is not valid. Try again.");
              }
              else
              {
                // Only an existing folder is stored; it is written to disk only when
                // Settings.Update runs after a successful run.
                DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.ScriptsSharedFolder = sharedFolder;
              }
            }
            taskLogPath = sharedFolder;
          }
          else
          {
            taskLogPath = localTasksFolder;
            option = "local";
          }
          var userInput = "Type script name to run. (Path and extension is not needed)";
          var filePath = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.LastTaskSettingsFilePath;
          // The last script is offered as the default only if it still exists and sits directly in
          // the chosen folder. For example, a last path "C:\T\SavedTasks\a.in" with local folder
          // "C:\T\SavedTasks" combines back to the same path, ignoring case, so ENTER reruns a.in,
          // while a script from the shared folder is not offered in local mode.
          if (System.IO.File.Exists(filePath) && System.IO.Path.Combine(taskLogPath, System.IO.Path.GetFileName(filePath)).Equals(filePath, StringComparison.OrdinalIgnoreCase))
          {
            userInput = String.Format("\nJust ENTER to run <{0}> from {1} folder.Or {2}:", System.IO.Path.GetFileName(filePath), option, userInput);
          }
          else
          {
            // Cleared, so a blank answer passes an empty path to RunTasks.
            filePath = string.Empty;
          }
          userInput = UIBase.EntityBll.GetUserOptions(userInput, null);
          if (!string.IsNullOrWhiteSpace(userInput))
          {
            // The check is case-sensitive, so "a.IN" becomes "a.IN.in".
            if (!userInput.EndsWith(".in"))
            {
              userInput += ".in";
            }
            filePath = System.IO.Path.Combine(taskLogPath, userInput);
          }

          // The chosen path is remembered only when RunTasks returns true.
          if(RunTasks(filePath, UIBase))
          {
            DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.LastTaskSettingsFilePath = filePath;
            DrasaVan.BusinessLayer.Settings.Settings.Update();
          }
        }
        else if (option.StartsWith("n"))
        {
          var scriptModel = CreateRunScript(UIBase);
          // Nothing is saved or run unless the built model passes HasElement.
          if (scriptModel.HasElement())
          {
            // Any non-blank result from saving becomes the remembered path before the run below
            // has even started.
            var result = SaveRunScript(localTasksFolder, UIBase, scriptModel);
            if (!string.IsNullOrWhiteSpace(result))
            {
              DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.LastTaskSettingsFilePath = result;
              DrasaVan.BusinessLayer.Settings.Settings.Update();
            }

            // Runs the in-memory model with an empty path, so the run does not depend on the save
            // succeeding.
            RunTasks(string.Empty, UIBase, scriptModel);
          }
        }
      }
      catch (Exception ex)
      {
        acCurEd.WriteMessage(ex.Message);
        Helper.Logger.Log(ex, "Error occurred on calculation script", LogCategory.Error);
      }
    }

    
    /// <summary>
    /// Gathers report tasks in a loop, asking each time for a regulation, a calculation and an
    /// entity source, and adds one TaskData before asking whether to add another or export. A blank
    /// regulation answer ends the loop and returns the tasks gathered so far, which may be none. An
    /// invalid regulation, calculation or group goes back to the regulation prompt without adding a
    /// task. Any exception is shown and gives null, which the caller treats as nothing to save or
    /// export.
    /// </summary>
    private ZENVELOR.CommonForms.Data.ReportScript CreateReportScript(ZENVELORBase uiBase)
    {
      try
      {
        List<Room> selectedRooms = null;
        List<Window> selectedWindows = null;
        List<Amenity> selectedAmenities = null;
        var reportExportClient = new ZENVELOR.CommonForms.Service.ReportExportService(uiBase);
        var regulationInfos = uiBase.SupportedReportRegulationInfos(false);
        // Each underscore in an enum name is shown as a hyphen and turned back before the
        // case-insensitive parse below.
        var regulations = regulationInfos.Select(r => r.Regulation.ToString().Replace("_", "-")).ToArray();
        List<ZENVELOR.CommonForms.Data.TaskData> tasks = new List<ZENVELOR.CommonForms.Data.TaskData>();
        while (true)
        {
          BridaNex.Helper.Regulations SelectedRegulation;
          var option = uiBase.EntityBll.GetUserOptions("\nSelect Regulation:", regulations);
          if (string.IsNullOrWhiteSpace(option))
          {
            break;
          }
          if (!Enum.TryParse(option.Replace("-", "_"), true, out SelectedRegulation))
          {
            uiBase.EntityBll.DisplayMessage("\nPlease select a valid regulation.");
            continue;
          }
          // The calculation choices come from the chosen regulation's info entry and are parsed
          // back by enum name, ignoring case.
          var calculations = regulationInfos.FirstOrDefault(x => x.Regulation == SelectedRegulation).Calculations.Select(r => r.CalculationName).ToArray();
          BridaNex.Helper.CalculationType SelectedCalculationType;
          if (!Enum.TryParse(uiBase.EntityBll.GetUserOptions("\nSelect Calculation:", calculations), true, out SelectedCalculationType))
          {
            uiBase.EntityBll.DisplayMessage("\nPlease select a valid calculation type.");
            continue;
          }
          BridaNex.Helper.EntityType SelectionEntityType = BridaNex.Helper.EntityType.Room;
          string Group;
          option = uiBase.EntityBll.GetUserOptions("Select entity by", new string[] { "Group", "Select" });
          // With a named group, the name is upper-cased and must exist; no entity lists are filled
          // on this path.
          if (option.StartsWith("g"))
          {
            var groupName  = uiBase.EntityBll.GetUserOptions("Group Name: ",new string[0]).ToUpper();
            if (!uiBase.GroupBll.Exist(groupName))
            {
              uiBase.EntityBll.DisplayMessage(string.Format("Group {0} does not exists",groupName));
              continue;
            }
            Group = groupName;
          }
          else
          {
            // On the select path, the group is the service's SelectedItem and the key is built
            // before entities are picked; an entity list is filled only if the pick leaves that
            // key in selectedCalcEntitiesDict.
            Group = reportExportClient.SelectedItem;
            var key = reportExportClient.GetKey(SelectedCalculationType, SelectedRegulation, Group);
            // VSC and APSH act on windows and AMENITY acts on amenities; every other calculation type
            // selects rooms.
            if (SelectedCalculationType == BridaNex.Helper.CalculationType.VSC || SelectedCalculationType == BridaNex.Helper.CalculationType.APSH)
            {
              reportExportClient.GetEntitiesFromCommand("window", SelectedRegulation);
              if (reportExportClient.selectedCalcEntitiesDict.ContainsKey(key))
              {
                SelectionEntityType = BridaNex.Helper.EntityType.Window;
                selectedWindows = reportExportClient.selectedCalcEntitiesDict[key].Cast<Window>().ToList();
              }
            }
            else if (SelectedCalculationType == BridaNex.Helper.CalculationType.AMENITY)
            {
              reportExportClient.GetEntitiesFromCommand("amenity", SelectedRegulation);
              if (reportExportClient.selectedCalcEntitiesDict.ContainsKey(key))
              {
                SelectionEntityType = BridaNex.Helper.EntityType.Amenity;
                selectedAmenities = reportExportClient.selectedCalcEntitiesDict[key].Cast<Amenity>().ToList();
              }
            }
            else
            {
              reportExportClient.GetEntitiesFromCommand("room", SelectedRegulation);
              if (reportExportClient.selectedCalcEntitiesDict.ContainsKey(key))
              {
                SelectionEntityType = BridaNex.Helper.EntityType.Room;
                selectedRooms = reportExportClient.selectedCalcEntitiesDict[key].Cast<Room>().ToList();
              }
            }
          }
          tasks.Add(new ZENVELOR.CommonForms.Data.TaskData
          {
            Calculation = SelectedCalculationType,
            Regulation = SelectedRegulation,
            Group = Group,
            SelectedRooms = selectedRooms,
            SelectedWindows = selectedWindows,
            SelectedAmenities = selectedAmenities,
            SelectionEntityType = SelectionEntityType
          });
          // An answer starting with "e" ends the loop; any other answer starts the next task.
          var nextOption = uiBase.EntityBll.GetUserOptions("", new string[] { "Next Test", "Export" });
          if (nextOption.StartsWith("e"))
            break;
        }
        // SelfTest is copied from the project details when the script is built.
        return new ZENVELOR.CommonForms.Data.ReportScript { SelfTest = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.SelfTest, Tasks = tasks };
      }
      catch (Exception ex)
      {
        uiBase.EntityBll.DisplayMessage(ex.Message);
        return null;
      }
    }
    /// <summary>
    /// Uses the given script, or when none is given, reads one from the file with the protobuf
    /// helper. A missing file or a null read throws, so the message is shown and false is returned.
    /// True is returned even when the script yields no calculation infos, in which case nothing is
    /// exported.
    /// </summary>
    private bool ExportReport(string scriptFullPath, ZENVELORBase uiBase, ZENVELOR.CommonForms.Data.ReportScript reportScript = null)
    {
      try
      {
        if (reportScript == null)
        {
          if(System.IO.File.Exists(scriptFullPath))
          {
            reportScript = SerializationHelper.ProtoBufHelper.DeSerialize<ZENVELOR.CommonForms.Data.ReportScript>(scriptFullPath);
          }
          else
          {
            throw new Exception("Script path is not valid. " + scriptFullPath);
          }
        }
        if (reportScript != null)
        {
          var reportExportClient = new ZENVELOR.CommonForms.Service.ReportExportService(uiBase);
          var calculationInfos = reportExportClient.SetEntitiesFromScript(reportScript.Tasks);
          if (calculationInfos.Count > 0)
          {
            uiBase.EntityBll.DisplayMessage("\nExporting report...\n");
            // The CsvReport setting is passed as the user-submit flag of the export.
            var isUserSubmitReport = DrasaVan.BusinessLayer.Settings.ReportSettings.Instance.CsvReport;
            var selfTest = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.SelfTest;
            reportExportClient.ExportReport(true, isUserSubmitReport, selfTest, calculationInfos);
          }
          return true;
        }
        else
        {
          throw new Exception("File is not a valid report script. ");
        }
      }
      catch (Exception ex)
      {
        uiBase.EntityBll.DisplayMessage(ex.Message);
        return false;
      }
    }
    /// <summary>
    /// Asks for a name, adds ".in" unless it already ends with it in any case, creates the folder
    /// if needed and writes the script there with the protobuf helper. Only the file name is
    /// returned, not the full path, which is why the last-report setting is later combined with the
    /// local folder. A blank name or a failed write shows the message and returns an empty string,
    /// so the caller leaves the setting unchanged.
    /// </summary>
    private string SaveReportScript(string localReportsFolder, ZENVELOR.CommonForms.Data.ReportScript scriptData, ZENVELORBase uiBase)
    {
      try
      {
        var userInput = uiBase.EntityBll.GetUserOptions($"Script name to save. (Path and extension is not needed)",null);
        if (!string.IsNullOrWhiteSpace(userInput))
        {
          if (!userInput.ToLower().EndsWith(".in"))
          {
            userInput += ".in";
          }
        }
        else
        {
          throw new Exception("\nPlease enter a valid name for the script.");
        }
        System.IO.Directory.CreateDirectory(localReportsFolder);
        var fullPath = System.IO.Path.Combine(localReportsFolder, userInput);
        SerializationHelper.ProtoBufHelper.Serialize(scriptData, fullPath);
        return userInput;
      }
      catch (Exception ex)
      {
        uiBase.EntityBll.DisplayMessage(ex.Message);
        return string.Empty;
      }
    }
    /// <summary>
    /// Offers only a local or a new report script; there is no shared folder for reports.
    /// </summary>
    [CommandMethod("ExportScript")]
    public void ReportExportScript()
    {
      try
      {
        var localReportsFolder = System.IO.Path.Combine(Helper.GetTempFolder(), "SavedReports");
        var UIBase = InitializeUIBase();
        LoadProjectParameters(UIBase);
        var option = UIBase.EntityBll.GetUserOptions("\nChoose Option", new string[] { "Local Script", "New Script" });
        option = option.Trim();
        if (option.StartsWith("l"))
        {
          var userInput = "Type script name to run. (Path and extension is not needed)";
          var settingsFileName = DrasaVan.BusinessLayer.Settings.ReportSettings.Instance.LastReportSettingsFilePath;
          // The setting holds a file name only, so it is always resolved inside the local reports
          // folder.
          var fullPath = System.IO.Path.Combine(localReportsFolder, settingsFileName);
          // When the remembered file is missing, the default is not offered, but fullPath keeps
          // that path; a blank answer then fails in ExportReport with an invalid-path message.
          if (System.IO.File.Exists(fullPath))
          {
            userInput = String.Format("\nJust ENTER to run <{0}> from  local script folder. Or {1}:", settingsFileName, userInput);
          }
          userInput = UIBase.EntityBll.GetUserOptions(userInput, null);
          if (!string.IsNullOrWhiteSpace(userInput))
          {
            // Unlike SaveReportScript, this check is case-sensitive.
            if(!userInput.EndsWith(".in"))
            {
              userInput += ".in";
            }
            settingsFileName = userInput;
            fullPath = System.IO.Path.Combine(localReportsFolder, userInput);
          }

          // The name is remembered only when ExportReport returns true.
          if (ExportReport(fullPath, UIBase))
          {
            DrasaVan.BusinessLayer.Settings.ReportSettings.Instance.LastReportSettingsFilePath = settingsFileName;
            DrasaVan.BusinessLayer.Settings.ReportSettings.Update();
          }
        }
        else if (option.StartsWith("n"))
        {
          var reportScript = CreateReportScript(UIBase);
          if (reportScript != null)
          {
            var result = SaveReportScript(localReportsFolder, reportScript, UIBase);
            if (!string.IsNullOrWhiteSpace(result))
            {
              DrasaVan.BusinessLayer.Settings.ReportSettings.Instance.LastReportSettingsFilePath = result;
              DrasaVan.BusinessLayer.Settings.ReportSettings.Update();
            }
            // The in-memory script is exported whether or not saving it succeeded.
            ExportReport(string.Empty, UIBase, reportScript);
          }
        }
      }
      catch (Exception ex)
      {
        acCurEd.WriteMessage(ex.Message);
      }
    }
    /// <summary>
    /// Lets the user convert all groups or the one group named by the answer, then converts the
    /// model with the project's Radiance and GPU flags and saves the details of each converted
    /// model.
    /// </summary>
    [CommandMethod("SELLARIOConvert")]
    public void SELLARIOConvertScript()
    {
      try
      {
        ZENVELORBase objCmd = InitializeUIBase();
        LoadProjectParameters(objCmd);
        // Taken before any conversion and passed to ConvertModel.
        var translationPoint = objCmd.GetTranslationPoint();
        var converterClient = new ZENVELOR.Client.ConverterClient(DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.NeighbourAnalysis);
        List<string> optionList = new List<string>(new string[] { "All" });
        foreach (ConvertDetails entry in converterClient.ConvertDetailsList)
        {
          // Every entry starts unset, so only the groups chosen below are converted.
          entry.Auto = entry.Convert = false;
          optionList.Add(entry.Group.ToString());
        }
        var option = objCmd.EntityBll.GetUserOptions("\n", optionList.ToArray());
        // Lowercased so that "all" and the group prefixes match whatever case the answer has.
        option = option.ToLower();
        if (option == "all")
        {
          converterClient.ConvertDetailsList.ForEach(cd => cd.Convert = true);
          objCmd.EntityBll.DisplayMessage("\nConverting All groups.");
        }
        else
        {
          // A chosen group is matched by its first two letters, and the SURROUNDING group is also
          // converted when "ex" or "pr" is picked. An answer shorter than two characters throws
          // here and is caught below.
          option = option.Substring(0, 2);
          foreach (ConvertDetails entry in converterClient.ConvertDetailsList)
          {
            if (entry.Group.ToString().ToLower().StartsWith(option) || (entry.Group == BridaNex.Helper.GROUPS.SURROUNDING && (option == "ex" || option == "pr")))
            {
              entry.Convert = true;
              if (entry.Group == BridaNex.Helper.GROUPS.SURROUNDING)
              {
                // Only the SURROUNDING group is written to file, which lets later conversions reuse
                // it, as the "Reusing" message reports.
                entry.SaveToFile = true;
              }
              // On the "All" path no per-group message is shown.
              objCmd.EntityBll.DisplayMessage(string.Format("{0} {1} group.\n", System.IO.File.Exists(entry.Filename) ? "Reusing" : "Converting", entry.Group));
            }
          }
        }
        objCmd.EntityBll.DisplayMessage("\nPlease wait...");
        var isConvertToGPU = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.IsConvertToGPU;
        var convertToRadiance = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.IsConvertToRadianceFormat;
        var mds = converterClient.ConvertModel(convertToRadiance, isConvertToGPU, translationPoint);
        foreach (var md in mds)
        {
          // Each model record is stamped with the local time just before it is saved.
          md.ConversionDate = DateTime.Now.ToString("dd/MM/yyyy h:mm tt");
          converterClient.SaveModelDetails(md);
        }
        objCmd.EntityBll.DisplayMessage("\nConversion done.");
        if (DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.CreateModelPlanviewImage)
        {
          // Plan view images are made on a thread-pool task that is not awaited, so the command
          // returns before they are done.
          System.Threading.Tasks.Task.Run(() => converterClient.PlanViewImage(mds, convertToRadiance));
        }
      }
      catch (Exception ex)
      {
        acCurEd.WriteMessage(ex.Message);
      }
    }
    #region Belrilin data table

    /// <summary>
    /// Each of the three commands draws a table for one calculation type: ROL, DD or AMENITY.
    /// </summary>
    [CommandMethod("ctbl")]
    public void MakeRolTable()
    {
      MakeDataTable(BridaNex.Helper.CalculationType.ROL);
    }
    [CommandMethod("dctbl")]
    public void MakeDdTable()
    {
      MakeDataTable(BridaNex.Helper.CalculationType.DD);
    }
    [CommandMethod("actbl")]
    public void MakeAmnTable()
    {
      MakeDataTable(BridaNex.Helper.CalculationType.AMENITY);
    }
    /// <summary>
    /// The report provider is checked by its full type name before any project parameters are
    /// loaded or items are picked; any other provider stops with a message. An empty or cancelled
    /// pick ends the command without drawing.
    /// </summary>
    private void MakeDataTable(BridaNex.Helper.CalculationType calcType)
    {
      var ubase = InitializeUIBase();
      var report = SelteVel.Reports.ReportsFactory.CreateInstance(DrasaVan.BusinessLayer.Settings.ReportSettings.Instance.CurrentReportProvider.Name, false);
      if (report == null || report.GetType().ToString() != "SelteVel.Reports.BelrilinReport")
      {
        ubase.EntityBll.DisplayMessage("Invalid report provider");
        return;
      }
      LoadProjectParameters(ubase);
      List<Room> rooms = new List<Room>();
      if (calcType == BridaNex.Helper.CalculationType.AMENITY)
      {
        var amenityBll = new DrasaVan.BusinessLayer.AmenityBll(true);
        var amenities = amenityBll.GetFromCommand("\nSelect amenities", true);
        // Amenities are added to a room list, so amenities are accepted wherever rooms are
        // expected here.
        // A cancelled pick gives null; the empty room list then ends the command below.
        if (amenities.HasElement())
          rooms.AddRange(amenities);
      }
      else
      {
        rooms = ubase.RoomBll.GetFromCommand("\nSelect rooms", true);
      }

      if (!rooms.HasElement())
      {
        return;
      }

      var option = ubase.EntityBll.GetUserOptions("\nSort by picked items order?", new string[] { "No", "Yes" });
      if (option.StartsWith("n"))
      {
        // Rooms are sorted only when the user declines pick order; otherwise they keep the order
        // they were selected in.
        // Amenities compare by the amenity names, which only the amenity sort loads.
        if (calcType == BridaNex.Helper.CalculationType.AMENITY)
          ubase.AmenityBll.PrepareSortParameters();
        // Sorted in place, so the table is drawn in the sorted order.
        ubase.RoomBll.Sort(rooms, 0);
      }
      report.DrawDataTable(calcType, rooms);
    }
    /// <summary>
    /// Unlike the table commands, this does nothing, with no message, when the provider is a
    /// different one.
    /// </summary>
    [CommandMethod("rh")]
    public void RemoveHatch()
    {
      var report = SelteVel.Reports.ReportsFactory.CreateInstance(DrasaVan.BusinessLayer.Settings.ReportSettings.Instance.CurrentReportProvider.Name, false);
      if (report != null && report.GetType().ToString() == "SelteVel.Reports.BelrilinReport")
      {
        report.RemoveHatch();
      }
    }
    /// <summary>
    /// The EFZ form opens as a modal AutoCAD dialog, and only for the same provider.
    /// </summary>
    [CommandMethod("cefz")]
    public void MakeEFZ()
    {
      var report = SelteVel.Reports.ReportsFactory.CreateInstance(DrasaVan.BusinessLayer.Settings.ReportSettings.Instance.CurrentReportProvider.Name, false);
      if (report != null && report.GetType().ToString() == "SelteVel.Reports.BelrilinReport")
      {
        var efzFrm = new BraneNo.Controls.EFZFrm();
        Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(efzFrm);
      }
    }

    #endregion

    #region Register Command
    /// <summary>
    /// Reads a command name from the command line and hands it on. "extractroomsurfaces" goes to
    /// step 2 of the surface extraction, names starting with "register_" go to the WPF handler when
    /// one is set, and every other name, including "register_" names when no WPF handler is set,
    /// goes to RegisterModelEvent when that is set. A cancelled or blank input does nothing.
    /// </summary>
    [CommandMethod("syncCommandComplete")]
    public void SyncCommandComplete()
    {
      PromptResult promptResult = acCurEd.GetString("");
      string command = promptResult.StringResult;
      if (promptResult.Status == PromptStatus.OK && !string.IsNullOrWhiteSpace(command))
      {
        if (command == "extractroomsurfaces")
        {
          ExtractRoomSurfacesStep2(true);
          return;
        }
        if (command.StartsWith("register_") && WPFRegisterModelEvent != null)
        {
          WPFRegisterModelEvent.OnJobDone(command, null);
          return;
        }
        if (RegisterModelEvent != null)
          RegisterModelEvent.OnJobDone(command, null);

      }

    }
    #endregion

    #region Extension dictionary for Window
    /// <summary>
    /// Adds an extension dictionary to each selected window object that lacks one, inside a single
    /// transaction.
    /// </summary>
    [CommandMethod("CExtDic")]
    public void CExtDic()
    {
      PromptSelectionResult prTmp = acCurEd.GetSelection();
      if (prTmp.Status != PromptStatus.OK)
      {
        return;
      }
      ObjectId[] objectIds = prTmp.Value.GetObjectIds();
      if (!objectIds.HasElement())
      {
        return;
      }
      using (Transaction objTran = acCurDb.TransactionManager.StartTransaction())
      {
        foreach (ObjectId objId in objectIds)
        {
          // Every selected object is opened for write, whether or not it turns out to be a window.
          DBObject objDbObj = objTran.GetObject(objId, OpenMode.ForWrite);
          if (objDbObj.XData != null)
          {
            using (var resbuf = objDbObj.XData)
            {
              if (resbuf == null)
              {
                acCurEd.WriteMessage("\nEntity does not have XData attached.");
                continue;
              }
              //Get the XData values
              var arrRb = objDbObj.XData.AsArray();
              // Only objects whose XData starts with the "BRIROLIA" app name followed by "WINDOW"
              // are treated as windows. XData with fewer than two values would throw and end the
              // command without committing.
              if (arrRb[0].Value.ToString().ToUpper() == "BRIROLIA" && arrRb[1].Value.ToString().ToUpper() == "WINDOW")
              {
                // An existing, valid dictionary is left as it is; one is created only when it is
                // missing, invalid or erased.
                if (objDbObj.ExtensionDictionary.IsNull || !objDbObj.ExtensionDictionary.IsValid || objDbObj.ExtensionDictionary.IsErased)
                {
                  objDbObj.CreateExtensionDictionary();
                }
              }
            }
          }
        }
        // One commit covers every object changed in the loop.
        objTran.Commit();
      }
    }
    /// <summary>
    /// Relinks the selected windows to their rooms, then groups them by room and writes each
    /// affected room back once with the windows added.
    /// </summary>
    [CommandMethod("CopyLinkW2R")]
    public void CopyLinkFromWindowToRoom()
    {
      try
      {
        ZENVELORBase ubase = InitializeUIBase();
        var roomRegisterBll = DrasaVan.BusinessLayer.RegisterBlls.RoomRegisterBll.GetInstance();
        var wndows = ubase.WindowBll.GetFromCommand("\nSelect windows to fix room window link", false);
        // A cancelled pick returns null and ends the command silently.
        if (wndows == null)
        { return; }
        foreach (Window w in wndows)
        {
          if (w != null)
          {
            ubase.WindowBll.SetRoom(ubase.RoomBll, w);
          }
        }
        // This checks only for an empty selection; windows that get no room from SetRoom are
        // skipped in the count below.
        if (wndows.Count == 0)
        {
          ubase.EntityBll.DisplayMessage("No Window with valid link to Room found\n");
          return;
        }
        int win_cnt = 0;
        List<Room> roomToReset = new List<Room>();
        foreach (var win in wndows)
        {
          if (win.Room != null)
          {
            // Rooms are matched by UniqueId, not by reference.
            Room roomToReset0 = roomToReset.Where(r => r.UniqueId == win.Room.UniqueId).FirstOrDefault();
            if (roomToReset0 != null)
            {
              roomToReset0.Windows.Add(win);
            }
            else
            {
              // Only the first window for a room is added through win.Room, after the windows the
              // room already lists (as Attach Window loads them), so the update keeps them; later
              // windows for the same room go to the copy already in the list, since each window may
              // hold a different Room instance.
              ubase.RoomBll.GetWindows(win.Room);
              win.Room.Windows.Add(win);
              roomToReset.Add(win.Room);
            }
            win_cnt = win_cnt + 1;
          }
        }
        // The count covers only windows for which SetRoom found a room.
        ubase.EntityBll.DisplayMessage(win_cnt.ToString() + " Window(s) with valid link to Room found \n");
        foreach (var roomTmp in roomToReset)
        {
          // Rooms are written back only after all windows are linked, so each update carries the
          // room's windows with all its selected ones.
          roomRegisterBll.Update(roomTmp);
        }
        ubase.EntityBll.DisplayMessage(roomToReset.Count.ToString() + " Room(s) have been fixed \n");
      }
      catch (Exception ex)
      {
        acCurEd.WriteMessage(ex.Message);
      }

    }
    #endregion
  }
}
