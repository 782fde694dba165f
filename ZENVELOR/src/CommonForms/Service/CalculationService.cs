/*
 * Turns the user's calculation choices into tasks, sends them to the calculation service and
 * writes each finished result back onto the drawing. CreateTaskDetails checks the asset files, the
 * external tools and the stored entity selection, then returns a TaskDetails or null. That
 * selection lives in selectedCalcEntitiesDict, which GetEntitiesFromCommand, SelectSpotWindows and
 * AddEntitiesToDictionary fill. RunTasks takes the list of tasks, converts the model if needed,
 * builds one ServiceDetails per task through PrepareServiceDetails, subscribes to the TaskHelper
 * events and starts the services. The JobDone callback calls WriteResult, which moves onto the
 * thread that owns syncCtrl and records a TaskData. Once every task in tasksList is finished,
 * WriteResult saves the run, exports reports and unsubscribes the handlers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

using BridaNex;
using static BridaNex.Helper;
using DravoVan.Integrator.RadianceInterface;

using SelteVel.Reports;

using ZENVELOR.CommonForms.Data;
using ZENVELOR.GetEntity;
using ZENVELOR.Properties;
using ZENVELOR.WPFControls.View;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELOR.WriteResults;

using ZENVELORHelper;

using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using DrasaVan.Notification;

using SerializationHelper;

using Settings=DrasaVan.BusinessLayer.Settings.Settings;
using Image=System.Drawing.Image;
using Window=DrasaVan.DataAccessLayer.Framework.Window;
using MessageBox=System.Windows.MessageBox;

namespace ZENVELOR.CommonForms.Service
{
  /// <summary>
  /// Keeps the state of one run in fields: tasksList, serviceDetailsList, _taskDatas and
  /// _executedTaskCounter. RunTasks resets them, and the dispatcher callbacks and WriteResult read
  /// them afterwards.
  /// </summary>
  public class CalculationService
  {
#region local
    /// <summary>
    /// Supplies the document folders and model name, plus the Blls used for selection, groups,
    /// messages and screen refresh.
    /// </summary>
    public ZENVELOR.UIBase.ZENVELORBase uiBase;
    /// <summary>
    /// Only CreateTaskDetails assigns this, setting it to true when a SelectedRoomSunlight task is
    /// built from the stored selection; nothing in this class sets it back to false.
    /// </summary>
    public bool isSelectSRoomCmndActive;
    /// <summary>
    /// Raised with true when the whole run ends, when a task is cancelled or when the last row
    /// fails; raised with the bool from the event data when a Notify arrives with a null sender.
    /// </summary>
    public EventHandler<bool> RunButtonEnabledChangedEvent;
    /// <summary>
    /// RunTasks creates a new instance on every run, using the project's neighbour-analysis
    /// setting.
    /// </summary>
    private Client.ConverterClient converterClient;

    #region Constants

    /// <summary>
    /// Model-group name meaning "use the entities stored in selectedCalcEntitiesDict" instead of a
    /// named group; it is also the label returned by GetSelectedEntityCount.
    /// </summary>
    private const string _selectedItem = "Selected Items";
    /// <summary>
    /// These suffixes follow the regulation name to form dictionary keys; for example
    /// Regulations.NONE with _selectedRoomKey gives the key "NONESelectedRoom".
    /// </summary>
    private const string _selectedROLSpotKey = "SelectedROLSpot";
    private const string _selectedRoomKey = "SelectedRoom";
    private const string _selectedWindowKey = "SelectedWindow";
    private const string _selectedAmentityKey = "SelectedAmenity";

    /// <summary>
    /// Status texts written to TaskDetails.Status; SetDataGridImageValue treats success and failure
    /// as finished states.
    /// </summary>
    private const string _successStatus = "Success";
    private const string _errorStatus = "Failed";
    private const string _processingStatus = "Loading";

    #endregion

    #region protected field

    /// <summary>
    /// SelectSpotWindows copies this into the picked room's PropertyType; nothing in this class
    /// assigns a value other than the empty string.
    /// </summary>
    protected string waldImgsDir=String.Empty;
    /// <summary>
    /// Control created on the constructing thread. Its InvokeRequired and Invoke let dispatcher
    /// callbacks run WriteResult, the grid updates and message boxes on that thread.
    /// </summary>
    private Control syncCtrl;
    private ZENVELOR.Client.TaskHelper taskHelper;
    private int tskgridCurrRow;
    /// <summary>
    /// Rebuilt on each RunTasks call; each entry's Id is the index of its task in tasksList.
    /// </summary>
    protected List<ServiceDetails> serviceDetailsList;
    /// <summary>
    /// The list passed to RunTasks. Service Ids index into it, and the run counts as finished only
    /// when every item has IsFinished set.
    /// </summary>
    private List<TaskDetails> tasksList;
    private readonly Image right_Symbol=ZENVELOR.Properties.Resources.PROCESS_RIGHT;
    private readonly Image error_Symbol=ZENVELOR.Properties.Resources.PROCESS_WRONG;
    private readonly Image processing_Symbol=ZENVELOR.Properties.Resources.PROCESS_PROCESSING;
    /// <summary>
    /// A 1x1 white image used as the neutral status icon for tasks that have not started.
    /// </summary>
    private readonly Image white_Symbol=DrasaVan.BusinessLayer.ImageHelper.CreateImage(System.Drawing.Color.White, 1, 1);
    /// <summary>
    /// Passed to TaskHelper.GetInstance and cleared just before RunServices starts dispatching.
    /// </summary>
    private readonly ConcurrentDictionary<int, System.DateTime> serviceDispatchTimeList=new ConcurrentDictionary<int, System.DateTime>();
    /// <summary>
    /// Collects the facade report data for each calculation type as results are written. When the
    /// run finishes, WriteResult turns each entry into a facade report.
    /// </summary>
    private ConcurrentDictionary<CalculationType, List<ServiceDetails>> serviceDetailsForFacadeCsvReport=new ConcurrentDictionary<CalculationType, List<ServiceDetails>>();
    protected string assetDir=String.Empty;
    protected string taskDir=String.Empty;
    protected string drawingName=String.Empty;
    protected string drawingFullPath=String.Empty;
    private ZENVELOR.WPFControls.ViewModel.CalculationAssetVM _assetsVM;
    /// <summary>
    /// Attached to Logger only while RunTasks runs; the finally block removes it again.
    /// </summary>
    readonly ZENVELORHelper.WPFTraceListener _trace=new ZENVELORHelper.WPFTraceListener();

    #endregion
    #region Events
    /// <summary>
    /// Selected entities keyed by regulation name plus a suffix constant. Each new selection
    /// replaces the stored list for that key instead of merging with it.
    /// </summary>
    public Dictionary<string, List<ComputableEntity>> selectedCalcEntitiesDict=new Dictionary<string, List<ComputableEntity>>();
    #endregion

    #region Export report
    /// <summary>
    /// Counts JobDone callbacks in the current run. JobDone uses it as the fallback row when its
    /// event data carries no service Id.
    /// </summary>
    private int _executedTaskCounter;
    /// <summary>
    /// Decides whether UI notifications and report export behave as a script run or a dialog run.
    /// </summary>
    private bool _isScriptCall;

    /// <summary>
    /// One record per written result; SaveTask filters and persists it once all tasks are finished.
    /// </summary>
    private List<ZENVELOR.CommonForms.Data.TaskData> _taskDatas=new List<ZENVELOR.CommonForms.Data.TaskData>();

    #endregion

    #endregion

    #region public fields

    // Set by the calculation dialog to its own bar; a script run has none.
    public SELLARIOProgressBarViewModel progressBarVM;

    #endregion
    #region constructors

    /// <summary>
    /// Throws before any further state is set when the document has never been saved. A long path
    /// produces only a warning, and construction still completes.
    /// </summary>
    public CalculationService(ZENVELOR.UIBase.ZENVELORBase uiBase, bool isScriptCall)
    {
      this.uiBase=uiBase;
      // Creating the control's handle here ties it to the current thread. After that,
      // InvokeRequired can tell that a call comes from a dispatcher thread.
      this.syncCtrl=new Control();
      this.syncCtrl.CreateControl();
      this.taskDir=uiBase.EntityBll.DocumentTasksFolder;
      // CreateDirectory does nothing when the folder already exists, so repeated construction is
      // harmless.
      Directory.CreateDirectory(taskDir);
      this.assetDir=uiBase.EntityBll.DocumentAssetsFolder;
      Directory.CreateDirectory(this.assetDir);
      drawingName=uiBase.EntityBll.ModelName;
      drawingFullPath=uiBase.EntityBll.DocumentFilePath;
      // A drawing without a name, or whose file is not on disk, cannot supply the task and asset
      // folders used below.
      if(string.IsNullOrWhiteSpace(this.drawingName)||!File.Exists(this.drawingFullPath))
      {
        throw new Exception("The active document is not saved. Open a saved document or save the current document.");
      }
      else if(uiBase.EntityBll.DocumentFilePath.Length>190)
      {
        string dialogMessage=$"The document file path is {uiBase.EntityBll.DocumentFilePath.Length} characters long.\n" +
            "This could potentially lead to \"path too long error\" for brirolia images, reports and back up results later.\n " +
            $"The Windows limit for file path is 260 characters.\n\n" +
            $"Please shorten the document file path";
        SELLARIOMessageBox.ShowWarning("Document file path long", dialogMessage);
      }
      // Kept for RunTasks and WriteResult, which skip the notify dialog and pass the flag to
      // report export.
      _isScriptCall=isScriptCall;
    }

    #endregion


    #region Methods

    /// <summary>
    /// Returns null after showing or writing a message whenever a check fails. The checks run in
    /// this order: rendering method, proposed-only group, asset files, the object itself, selection
    /// type, image size, external tools and the stored selection.
    /// </summary>
    public DrasaVan.DataAccessLayer.Framework.TaskDetails CreateTaskDetails(CalculationType calcType, GROUPS renderingGroup, string modelGroup, bool isScriptCall, CalculationInfo calculation, RenderingMethod renderingMethod, bool isFacade, Regulations regulation)
    {
      DrasaVan.DataAccessLayer.Framework.TaskDetails taskDetails=null;
      string messageString;
      try
      {
        // A calculation type the requested method does not support falls back to Standard
        // rendering instead of failing.
        if(!uiBase.GetSupportedCalcTypes(renderingMethod).Contains(calcType))
        {
          renderingMethod=RenderingMethod.Standard;
        }
        // Proposed-only types always run on the proposed group, even when EXISTING or BOTH was
        // requested.
        bool isProposedOnly=CalcTypeIsProposedOnly(calcType, calculation.Regulation, isFacade);
        if(renderingGroup!=GROUPS.PROPOSED&&isProposedOnly)
        {
          renderingGroup=GROUPS.PROPOSED;
        }
        // Radiance octree files are also required only when the type is raytracing-based, the
        // project renders in Standard mode and the configured raytracer is Radiance.
        bool checkRadiance=uiBase.RaytracingBasedCalcTypes.Contains(calcType)&&ProjectDetails.Instance.RenderingMethod==RenderingMethod.Standard
            &&Settings.Instance.ConfigSection.Raytracing.RaytracingMethod==RaytracingMethod.Radiance;
        // Validates the group after it has been forced to PROPOSED, so a proposed-only task needs
        // only the proposed assets.
        if(!CheckRenderGroups(renderingMethod, renderingGroup, isScriptCall, checkRadiance))
        {
          return null;
        }
        // MinValue start and end dates together with the false flags mark a task that has not run
        // yet; RunTasks resets the progress fields again before dispatch.
        taskDetails=new DrasaVan.DataAccessLayer.Framework.TaskDetails()
        {
          AddedDate=System.DateTime.Now,
          EndDate=DateTime.MinValue,
          StartDate=DateTime.MinValue,
          IsComplete=false,
          IsFinished=false,
          IsStarted=false,
          ModelGroup=modelGroup,
          RenderingGroup=renderingGroup,
          CalculationType=calcType,
          RenderingMethod=renderingMethod,
          Regulation=calculation.Regulation,
          RegulationName=calculation.RegulationName,
          RegulationCategory=regulation,
          StatusImage=white_Symbol,
          CalculationName=calculation.CalculationName,
          IsProposedOnly=isProposedOnly,
          IsSupportedForReport=calculation.IsSupportedForReport,
          IsSupportedForGPU=calculation.IsSupportedForGPUCalculation,
          SelectionEntityType=EntityType.NoSelectedEntity
        };

        // Facade wins over every entity type. For DIRSunlight, the window check comes before the
        // room check, so with room sunlight turned off it becomes a window task even though
        // SupportsRoomGroup also lists it.
        if(isFacade)
        {
          taskDetails.SelectionEntityType=EntityType.Facade;
        }
        else if(this.SupportsAmenityGroup(calcType))
        {
          taskDetails.SelectionEntityType=EntityType.Amenity;
        }
        else if(this.SupportsWindowGroup(calcType))
        {
          taskDetails.SelectionEntityType=EntityType.Window;
        }
        else if(this.SupportsRoomGroup(calcType))
        {
          taskDetails.SelectionEntityType=EntityType.Room;
        }
        // ROL and Sunlight images use the ROL size settings; every other type uses the diagram
        // size.
        if(calcType==CalculationType.ROL||calcType==CalculationType.Sunlight)
        {
          taskDetails.Height=Settings.Instance.ConfigSection.Calculation.ROLHeight;
          taskDetails.Width=Settings.Instance.ConfigSection.Calculation.ROLWidth;
        }
        else
        {
          taskDetails.Height=Settings.Instance.ConfigSection.Calculation.DiagramHeight;
          taskDetails.Width=Settings.Instance.ConfigSection.Calculation.DiagramWidth;
        }
        string webpage=BridaNex.Helper.WebsiteUrl+"radiance-install/";
        // GlareProfileImage needs the dcglare program. If it is missing, the download page opens
        // and no task is created.
        if(calcType==CalculationType.GlareProfileImage&&!DravoVan.Integrator.RadianceInterface.RadianceCommand.CommandFileExists(DCGlareCommand.Name))
        {
          System.Windows.Forms.MessageBox.Show("dcglare program doesn't exist on this machine.\nPlease click OK to open the link to download.");
          FileHelper.StartProcess(webpage??"");
          return null;
        }
        // Every raytracing-based type except ConvergenceRankingMap needs epw2wea from the Radiance
        // installation.
        if(calcType!=CalculationType.ConvergenceRankingMap&&uiBase.RaytracingBasedCalcTypes.Contains(calcType)&&!RadianceCommand.CommandFileExists("epw2wea"))
        {
          System.Windows.Forms.MessageBox.Show("epw2wea program doesn't exist on this machine.\nPlease click OK to open the link to download and install Radiance.\nRestart Autocad after the installation and try again.");
          FileHelper.StartProcess(webpage??"");
          return null;
        }
        // Only the "Selected Items" group takes its entities from the dictionary; named groups are
        // resolved later by PrepareEntity inside PrepareServiceDetails.
        if(modelGroup==_selectedItem)
        {
          // Starts true, so when the dictionary has no key for this type the task is still
          // returned, with no selected entities and Count left unchanged.
          bool isValidSelection=true;
          Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
          var selectedCalcEntitiesDictKey=this.GetselectedCalcEntitiesDictKey(calcType, regulation);
          // IdentifyWindowInRoom cannot use a selection. The exception is caught below, and since
          // taskDetails already exists, the "Cannot add the task" message is shown.
          if(calcType==CalculationType.IdentifyWindowInRoom)
          {
            throw new Exception("Group must be created in advance using facade dialog");
          }
          else if(this.SupportsAmenityGroup(calcType))
          {
            if(this.selectedCalcEntitiesDict.ContainsKey(selectedCalcEntitiesDictKey))
            {
              taskDetails.SelectedAmnts=this.selectedCalcEntitiesDict[selectedCalcEntitiesDictKey].Cast<Amenity>().ToList();
              isValidSelection=taskDetails.SelectedAmnts.HasElement();
              if(isValidSelection)
              {
                taskDetails.Count=taskDetails.SelectedAmnts.Count;
              }
            }
          }
          else if(this.SupportsWindowGroup(calcType)||calcType==CalculationType.SelectedRoomSunlight)
          {
            // A spot sunlight task holds a single room with its picked point, so Count is fixed at
            // 1 and the sky is fixed at CIE clear; an empty stored list is not rejected here.
            if(calcType==CalculationType.SelectedRoomSunlight)
            {
              isSelectSRoomCmndActive=true;

              if(this.selectedCalcEntitiesDict.ContainsKey(selectedCalcEntitiesDictKey))
              {
                taskDetails.SelectedRooms=this.selectedCalcEntitiesDict[selectedCalcEntitiesDictKey].Cast<Room>().ToList();
                taskDetails.Count=1;
                taskDetails.RenderingMethod=ProjectDetails.Instance.RenderingMethod;
                taskDetails.SkyDistrib=SkyType.CIE_CLEAR;
              }
            }
            else
            {
              if(this.selectedCalcEntitiesDict.ContainsKey(selectedCalcEntitiesDictKey))
              {
                taskDetails.SelectedWins=this.selectedCalcEntitiesDict[selectedCalcEntitiesDictKey].Cast<Window>().ToList();
                isValidSelection=taskDetails.SelectedWins.HasElement();
                if(isValidSelection)
                {
                  taskDetails.Count=taskDetails.SelectedWins.Count;
                }
              }
            }
          }
          else if(this.SupportsRoomGroup(calcType))
          {
            if(this.selectedCalcEntitiesDict.ContainsKey(selectedCalcEntitiesDictKey))
            {
              taskDetails.SelectedRooms=this.selectedCalcEntitiesDict[selectedCalcEntitiesDictKey].Cast<Room>().ToList();
              isValidSelection=taskDetails.SelectedRooms.HasElement();
              if(isValidSelection)
              {
                taskDetails.Count=taskDetails.SelectedRooms.Count;
              }
            }
          }
          // Reached only when a stored list exists but is empty, for example after a selection
          // command returned no entities.
          if(!isValidSelection)
          {
            messageString=$"No entity is selected for {calcType}.";
            if(isScriptCall)
            {
              this.uiBase.EntityBll.DisplayMessage(messageString);
            }
            else
            {
              ShowWarning(messageString, "Select Entity");
            }
            return null;
          }
        }
        return taskDetails;
      }
      catch(Exception ex)
      {
        // A failure after the task object exists is shown as a dialog for script calls and written
        // to the command line otherwise. A failure before that point always shows a dialog.
        if(taskDetails!=null)
        {
          messageString=$"Cannot add the task for {calcType}{Environment.NewLine}{ex.Message}";
          if(isScriptCall)
          {
            ShowWarning(messageString, "Add task ");
          }
          else
          {
            this.uiBase.EntityBll.DisplayMessage(messageString);
          }
        }
        else
        {
          ShowWarning(ex.Message, "Add task ");
        }

        return null;
      }
    }

    /// <summary>
    /// Checks that assets/content holds a model file for each requested group. For example,
    /// PROPOSED with Standard project rendering needs "PROPOSED.grd", and with Radiance also
    /// "PROPOSED.Radiance". The file format comes from the project setting, not from the
    /// renderingMethod argument. Any other group value adds nothing to the list, so the check
    /// passes.
    /// </summary>
    private bool CheckRenderGroups(RenderingMethod renderingMethod, GROUPS renderingGroup, bool isScriptCall,bool checkRadiance)
    {
      var format=ProjectDetails.Instance.RenderingMethod==RenderingMethod.Standard?AssetsFormat.grd:AssetsFormat.GPU;
      List<GROUPS> renderingGroups=new List<GROUPS>();
      if(renderingGroup==GROUPS.EXISTING||renderingGroup==GROUPS.BOTH)
      {
        renderingGroups.Add(GROUPS.EXISTING);
      }
      if(renderingGroup==GROUPS.PROPOSED||renderingGroup==GROUPS.BOTH)
      {
        renderingGroups.Add(GROUPS.PROPOSED);
      }
      foreach(GROUPS group in renderingGroups)
      {
        string briroliaModelEnv=string.Format("{0}.{1}", group, format);

        string briroliaModelEnvPath=Path.Combine(this.assetDir, "content", briroliaModelEnv);
        string messageString=string.Empty;
        if(!File.Exists(briroliaModelEnvPath))
        {
          if(format==AssetsFormat.GPU)
          {
            messageString=$"No {briroliaModelEnv} exist. Convert to GPU format first on Asset tab";
          }
          else
          {
            messageString=$"No {briroliaModelEnv} exist. Convert first on Asset tab";
          }
        }
        // The Radiance message is appended to the model message, so both missing files are
        // reported at once.
        if(checkRadiance)
        {
          var octreeExtension=AssetsFormat.Radiance;
          string radianceModelOctreeFileName=string.Format("{0}.{1}", group, octreeExtension);
          if(!File.Exists(Path.Combine(this.assetDir, "content", radianceModelOctreeFileName)))
          {
            messageString+="\nNo "+radianceModelOctreeFileName+" exist. Convert to Radiance first on Asset tab";
          }
        }
        // Stops at the first group with a missing file; for BOTH, a missing EXISTING file means
        // PROPOSED is never checked.
        if(messageString!=string.Empty)
        {
          if(isScriptCall)
          {
            this.uiBase.EntityBll.DisplayMessage(messageString);
          }
          else
          {
            ShowMessage(messageString, "");
          }
          return false;
        }
      }
      return true;
    }

    private bool CalcTypeIsProposedOnly(CalculationType calcType, Regulations regulation, bool isFacade)
    {
      // ConvergenceRankingMap is proposed-only only when a regulation is set; with
      // Regulations.NONE it may run on other groups.
      if((calcType==CalculationType.ConvergenceRankingMap&&regulation!=Regulations.NONE)
          ||
          calcType==CalculationType.PeakSun||
          calcType==CalculationType.View_ImgVisualField||
          calcType==CalculationType.LightRedirectionByRoom||
          calcType==CalculationType.GlareProfileImage||
          calcType==CalculationType.EnergyGain||
          calcType==CalculationType.PluginOutput||
          calcType==CalculationType.NaturalVentilation)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Given the tasks in the "Selected Tasks" grid, run the appropriate 
    /// calculations that have been selected.
    /// </summary>
    public virtual void RunTasks(object _taskDetails)
    {
      _executedTaskCounter=0;
      _taskDatas.Clear();
      List<TaskDetails> taskDetailsList=_taskDetails as List<TaskDetails>;

      try
      {
        // The progress bar exists only when a dialog assigned one; script runs skip these updates.
        this.progressBarVM?.UpdateStatusBarLabel("Running calculation(s)...");
        if(taskDetailsList.HasNoElement())
        {
          throw new Exception("No tasks on the list");
        }
        this.tasksList=taskDetailsList;
        // Radiance checks apply only when every task is raytracing-based. With three tasks of
        // which two are raytracing-based, the count is 2, which is not 3, so checkRadiance becomes
        // false.
        int raytracingBasedCalcTypes=0;
        bool checkRadiance=Settings.Instance.ConfigSection.Raytracing.RaytracingMethod==RaytracingMethod.Radiance&&ProjectDetails.Instance.RenderingMethod==RenderingMethod.Standard;
        taskDetailsList.ForEach(task => { if(this.uiBase.RaytracingBasedCalcTypes.Contains(task.CalculationType)) { raytracingBasedCalcTypes++; } });
        checkRadiance=checkRadiance&&raytracingBasedCalcTypes==taskDetailsList.Count;
        Point3D translationPt=uiBase.EntityBll.DocumentUserData.LastTranslationPoint;
        // The converter client's per-group settings decide below whether the model is converted
        // before dispatch.
        converterClient=new Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
        // Clears the Convert flag on every group before the auto-conversion checks below.
        converterClient.ConvertDetailsList.ForEach(cd => cd.Convert=false);
        // If the NONE group is not set to convert automatically but the proposed or surrounding
        // group is, the NONE group is switched to auto and saved as well.
        ConvertDetails convertDetails=converterClient.ConvertDetailsList.Where(cd => cd.Group==GROUPS.NONE).FirstOrDefault();
        if(convertDetails!=null)
        {
          if(!convertDetails.Auto)
          {
            ConvertDetails otherGroupDetails=converterClient.ConvertDetailsList
                .Where(cd => cd.Auto&&(cd.Group==GROUPS.PROPOSED||cd.Group==GROUPS.SURROUNDING)).FirstOrDefault();
            if(otherGroupDetails!=null)
            {
              convertDetails.Auto=convertDetails.SaveToFile = true;
            }
          }
        }
        // Converts the model only when at least one group is set to auto; the trace listener
        // receives the converter's log output during that step.
        if(converterClient.ConvertDetailsList.Any(cd1=>cd1.Auto))
        {
          AddTraceHandler();
          Logger.AddListener(_trace);
          bool isGPUFormat=ProjectDetails.Instance.IsConvertToGPU;
          // Radiance output is produced only when at least one task needs raytracing and the
          // project enables Radiance conversion.
          bool isRadianceFormat=raytracingBasedCalcTypes>0&&ProjectDetails.Instance.IsConvertToRadianceFormat;
          var modelDetailsList=converterClient.ConvertModel(isRadianceFormat, isGPUFormat, translationPt);
          if(Settings.Instance.ConfigSection.Calculation.CreateModelPlanviewImage)
          {
            // The plan-view image runs on the thread pool and is not awaited, so RunTasks
            // continues while it is created.
            Task.Run(() => converterClient.PlanViewImage(modelDetailsList, isRadianceFormat));
          }
        }
        serviceDetailsList=new List<ServiceDetails>();
        Dictionary<GROUPS, ModelDetails> modelDetailsDict=new Dictionary<GROUPS, ModelDetails>();
        // Reset for each task, so if every task fails, the exception thrown below carries the last
        // task's error text.
        string errorMessage="No computable entities found! ";

        // Get the task and model details and prepare the service
        for(short counter=0; counter<taskDetailsList.Count; counter++)
        {
          // Clears progress, status, finished flags and previous entity errors, because a task
          // list can be run again.
          TaskDetails taskDetails=taskDetailsList[counter];
          taskDetails.CalcElapsedtime=0;
          taskDetails.Progress=0;
          taskDetails.Status=_processingStatus;
          taskDetails.IsComplete=false;
          taskDetails.IsFinished=false;
          taskDetails.EntityErrorList.Clear();
          ServiceDetails serviceDetails=null;
          errorMessage="No computable entities found! ";
          try
          {
            // A preparation exception marks only this task as failed and does not stop the other
            // tasks.
            serviceDetails=this.PrepareServiceDetails(taskDetails, drawingName, translationPt);
          }
          catch(Exception err)
          {
            errorMessage+=err.Message;
            Logger.Log(err.Message);
          }

          if(serviceDetails!=null)
          {
            taskDetails.StatusImage=white_Symbol;
            // PrepareServiceDetails sets Count from PrepareEntity. A count of zero, or an empty
            // room, window or amenity list, fails the task before dispatch, and the task counts as
            // finished.
            if(taskDetails.Count==0||
                (serviceDetails.Windows!=null&&serviceDetails.Windows.Count==0)||
                (serviceDetails.Rooms!=null&&serviceDetails.Rooms.Count==0)||
                (serviceDetails.Amenities!=null&&serviceDetails.Amenities.Count==0))
            {
              taskDetails.StatusImage=error_Symbol;
              taskDetails.StatusImageToolTip="No computable entities found!";
              taskDetails.Status="Failed";
              taskDetails.IsFinished=true;
            }
            else
            {
              // The Id equals the task's position in tasksList. JobDone and WriteResult use it to
              // find the row again.
              serviceDetails.Id=counter;
              serviceDetails.OutputPath=taskDir;
              serviceDetails.AddedDate=taskDetails.AddedDate=DateTime.Now;
              serviceDetails.IsStarted=serviceDetails.IsComplete=false;
              serviceDetails.MachineName=Environment.MachineName;
              serviceDetailsList.Add(serviceDetails);
              // Model details are loaded once per group and shared by every service that renders
              // that group.
              foreach(GROUPS groupname in serviceDetails.RenderingGroups)
              {
                if(!modelDetailsDict.ContainsKey(groupname))
                {
                  var aggregateModelDetails=converterClient.LoadModelDetails(groupname, true);
                  if(aggregateModelDetails!=null)
                  {
                    if(checkRadiance)
                    {
                      if(aggregateModelDetails.GroupName==GROUPS.SURROUNDING||aggregateModelDetails.GroupName==GROUPS.PROPOSED)
                      {
                        // The octree path is the aggregate file path with its extension text
                        // replaced. An invalid octree throws out of RunTasks, so no service is
                        // started.
                        if(!DrasaVan.Converter.Converter.IsValidRadianceOctree(aggregateModelDetails.AggregateFilePath.Replace(aggregateModelDetails.AggregateExtension.ToString(), AssetsFormat.Radiance.ToString())))
                        {
                          throw new Exception($"Please convert {aggregateModelDetails.GroupName} model to Radiance format. The octree file dependencies are not valid.");
                        }
                      }
                    }
                    modelDetailsDict.Add(groupname, aggregateModelDetails);
                  }
                }
              }
            }
          }
          else
          {
            taskDetails.StatusImage=error_Symbol;
            taskDetails.StatusImageToolTip=errorMessage;
            taskDetails.Status="Failed";
            taskDetails.IsFinished=true;
          }
        }

        // terminate if there are no tasks to run.
        if(serviceDetailsList.Count==0)
        {
          // At this point every task failed in preparation; errorMessage holds the text from the
          // last task.
          throw new Exception(errorMessage);
        }


        // Add log message on how many windows are not in the computable groups 
        CalculationType calcType=CalculationType.None;
        // A run made of a single Combination task shortens the missing-window warning.
        if(serviceDetailsList.Count==1&&serviceDetailsList[0].Calc_Type==CalculationType.Combination)
        {
          calcType=CalculationType.Combination; // combination report has many sub calculations done internally
        }
        // Runs before dispatch. If the user cancels that warning, a DummyException leaves RunTasks
        // without starting any service.
        this.CheckIfWindowsExistInGroups(calcType);
        this.CheckWindowsGlazingArea();

        // Log what material labels were used
        if(raytracingBasedCalcTypes>0)
        {
          // For raytracing runs, logs each layer with its material string, or "Unknown" when the
          // material ID is not in the library.
          List<string> MatInformation=new List<string>();
          string usingMaterialMapString=MaterialLibrary.Instance.UseUserMaterialsMap ? "Yes" : "No";
          MatInformation.Add($"Materials\nUsing Materials Map: {usingMaterialMapString}.\n");
          MatInformation.Add($"Layer Name, Material");
          foreach(LayerMaterial layerMat in MaterialLibrary.Instance.MaterialSection.Map)
          {
            MaterialDetails matDetails=MaterialLibrary.Instance.Library.Where(md => md.ID==layerMat.MaterialID).FirstOrDefault();
            string matName="Unknown";
            if(matDetails!=null)
            {
              matName=matDetails.MaterialString;
            }
            MatInformation.Add($"{layerMat.Layername}, {matName}");
          }
          Logger.Log(string.Join("\n", MatInformation.ToArray()));
        }

        // prepare and start the raytracing task
        this.taskHelper=Client.TaskHelper.GetInstance(ServiceNode.Home, null, this.serviceDispatchTimeList, taskDetailsList);
        this.taskHelper.Events.JobDone+=TaskEvents_JobDone;
        this.taskHelper.Events.ReportProgress+=TaskEvents_ReportProgress;
        this.taskHelper.Events.Notify+=TaskEvents_Notify;

        // When every task is a Radiance task, the model-data preparation step is skipped and the
        // services use the octrees checked above.
        if(!checkRadiance)
        {
          this.taskHelper.PrepareModelData(this.serviceDetailsList, modelDetailsDict);
        }
        // Both collections are emptied before dispatch, so callbacks from this run only ever add
        // new entries.
        this.serviceDispatchTimeList.Clear();
        this.serviceDetailsForFacadeCsvReport.Clear();
        this.taskHelper.RunServices(this.serviceDetailsList, modelDetailsDict);
        // Dialog runs raise the notify event after dispatch starts; script runs do not.
        if(!_isScriptCall)
        {
          uiBase.EntityBll.Events.OnNotifyDialog();
        }
      }
      catch(Exception ex)
      {
        throw ex;
      }
      finally
      {
        // Removing the listener runs even when conversion never added it.
        if(_trace!=null)
        {
          Logger.RemoveListener(_trace);
        }
      }
    }

    /// <summary>
    /// Copies the task's settings into a new ServiceDetails. NONE is added to the rendering groups
    /// first when that group exists, followed by EXISTING and/or PROPOSED. PrepareEntity receives
    /// "select" for the selected-items group, or else the group name, and returns the entity count
    /// stored in tskRow.Count.
    /// </summary>
    private ServiceDetails PrepareServiceDetails(TaskDetails tskRow, string dwgName, Point3D translationP)
    {
      var taskDetails=new ServiceDetails()
      {
        IsDataEdited=false,
        EnableLight=true,
        AcadModelName=dwgName,
        IsModelMoved=uiBase.EntityBll.IsPointInLargeCoordinate(translationP),
        MovingOffset=translationP,
        Height=tskRow.Height,
        Width=tskRow.Width,
        BriroliaDir=uiBase.WindowBll.DocumentJobFolder,
        RenderingMethod=tskRow.RenderingMethod,
        ModelGroup=tskRow.ModelGroup,
        Calc_Type=tskRow.CalculationType,
        SunLocation=ProjectDetails.Instance.TALDETECLocationInfo.Location,
        RenderingGroups=new List<GROUPS>(),
        Regulation=tskRow.Regulation,
        RaytracingMethod=Settings.Instance.ConfigSection.Raytracing.RaytracingMethod,
        LocalTime=ProjectDetails.Instance.LocalDateTime,
        IsSupportedForReport=tskRow.IsSupportedForReport,
        SelectionEntityType=tskRow.SelectionEntityType
      };
      if(uiBase.GroupBll.Exist(GROUPS.NONE))
      {
        taskDetails.RenderingGroups.Add(GROUPS.NONE);
      }
      if(tskRow.RenderingGroup==GROUPS.EXISTING||tskRow.RenderingGroup==GROUPS.BOTH)
      {
        taskDetails.RenderingGroups.Add(GROUPS.EXISTING);
      }
      if(tskRow.RenderingGroup==GROUPS.PROPOSED||tskRow.RenderingGroup==GROUPS.BOTH)
      {
        taskDetails.RenderingGroups.Add(GROUPS.PROPOSED);
      }
      var modelEntity=GetEntityBase.GetInstance(tskRow.CalculationType);
      // The room-mesh event feeds the progress bar only while PrepareEntity runs; the handler is
      // removed straight afterwards.
      if(this.progressBarVM!=null) modelEntity.CreateRoomMeshEvent+=this.progressBarVM.StatusMessageChange_Notified;
      // The selected entity lists are passed through before PrepareEntity, so the selected-items
      // path can use them.
      taskDetails.Rooms=tskRow.SelectedRooms;
      taskDetails.Windows=tskRow.SelectedWins;
      taskDetails.Amenities=tskRow.SelectedAmnts;
      tskRow.Count=modelEntity.PrepareEntity(tskRow.ModelGroup==_selectedItem? "select" : tskRow.ModelGroup, taskDetails);
      if(this.progressBarVM!=null) modelEntity.CreateRoomMeshEvent-=this.progressBarVM.StatusMessageChange_Notified;

      return taskDetails;
    }

    protected virtual void CheckWindowForOffsets(List<Window> windows, CalculationType calcType)
    {
    }

    /// <summary>
    /// Empty in this class; RunTasks calls it right after the group check, so an override runs
    /// before dispatch.
    /// </summary>
    protected virtual void CheckWindowsGlazingArea()
    {
    }

    // Take user input and check if all windows are in computble group
    private void CheckIfWindowsExistInGroups(CalculationType windowGroupCheckCalcType)
    {
      // Windows are keyed by UniqueId, so a window shared by two rooms or two tasks is counted
      // once.
      Dictionary<string, Window> windowsInModel = new Dictionary<string, Window>();
      foreach(var serviceDetails in this.serviceDetailsList){
        if(serviceDetails.Rooms !=null) {
          foreach(Room room in serviceDetails.Rooms)
          {
            if(!room.Windows.HasNoElement())
            {
              foreach(Window window in room.Windows)
              {
                windowsInModel[window.UniqueId]=window;
              }
            }
          }
        }
      }
      if(windowsInModel.HasElement())
      {
        // Windows count as grouped when they are in the proposed group, or in the surrounding
        // group when that group exists.
        List<GROUPS> groupDetails=new List<GROUPS> { GROUPS.PROPOSED };
        if(uiBase.GroupBll.Exist(GROUPS.SURROUNDING))
        {
          groupDetails.Add(GROUPS.SURROUNDING);
        }
        // Any positive count asks the user whether to continue; a count of zero passes silently.
        int missingcount=uiBase.GroupBll.GetMissingWindowsCount(groupDetails, windowsInModel);
        if(missingcount>0)
        {
          string messageString=string.Format("{0} windows are not in Proposed or Surrounding group.\n", missingcount);
          Logger.Log(messageString);
          // For a Combination run the message only states the count and leaves out the
          // incorrect-result and log-file lines.
          if(windowGroupCheckCalcType!=CalculationType.Combination)
          {
            messageString+="The result may be incorrect for rooms with those windows.\n";
            messageString+="Check Log file for detail.";
          }
          if(!SELLARIOMessageBox.ShowYesNo("Windows Not In Group Warning!", messageString, "Ignore and Continue", "Cancel"))
          {
            // Choosing Cancel throws, which stops RunTasks before any service is dispatched.
            throw new DummyException("Please check and add the windows to the relevent group, reconvert the model and run the calculation again.");
          }
        }
      }
    }

    public bool SupportsAmenityGroup(CalculationType calcType)
    {
      return calcType == CalculationType.AMENITY;
    }

    /// <summary>
    /// DIRSunlight and APSH run per window only when room sunlight is turned off in the report
    /// settings (GetAPSH reads the same flag).
    /// </summary>
    public bool SupportsWindowGroup(CalculationType calcType)
    {
      // VSC, ViewinRoom and ViewAssesment are always per window, whatever the report settings.
      if(calcType == CalculationType.ViewinRoom || calcType == CalculationType.ViewAssesment || calcType == CalculationType.VSC ||
          ((calcType == CalculationType.DIRSunlight || calcType == CalculationType.APSH) && ReportSettings.Instance.CalcRoomSunlights==false))
      {
        return true;
      }

      return false;
    }

    public bool SupportsRoomGroup(CalculationType calcType)
    {
      // DIRSunlight is listed here without the report-setting condition, but CreateTaskDetails
      // checks SupportsWindowGroup first, so with room sunlight off it is still handled as a
      // window task.
      if(calcType == CalculationType.ROLHorizontal || calcType == CalculationType.ROLVertical || calcType == CalculationType.SkylightCalculation ||
          calcType == CalculationType.ConvergenceRankingMap || calcType == CalculationType.PeakSun || calcType == CalculationType.LightRedirectionByRoom ||
          calcType == CalculationType.EnergyGain || calcType == CalculationType.DIRSunlight || calcType == CalculationType.DawnDusk ||
          calcType == CalculationType.View_ImgVisualField ||
          calcType == CalculationType.GlareProfileImage || calcType == CalculationType.NaturalVentilation ||
          calcType == CalculationType.Combination || calcType == CalculationType.PluginOutput ||
          // The types whose preparation (GetEntity) reads the rooms it is sent.
          (calcType == CalculationType.APSH && ReportSettings.Instance.CalcRoomSunlights) ||
          calcType == CalculationType.ADF || calcType == CalculationType.DF || calcType == CalculationType.ROLDF ||
          calcType == CalculationType.SDA || calcType == CalculationType.ASE || calcType == CalculationType.UDI || calcType == CalculationType.DI ||
          calcType == CalculationType.SE || calcType == CalculationType.SGA || calcType == CalculationType.View || calcType == CalculationType.ROL ||
          calcType == CalculationType.DD)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// The following events and handling of those events are specific
    /// to this library's depedency on the 
    /// DrasaVan.DataAccessLayer.Dispatcher task service program 
    /// </summary>

    #region Dispatcher Events

    private void TaskEvents_Notify(object sender, JobArgs args)
    {
      // A null sender means the event data is the run button's new enabled state; a non-bool
      // payload would make the cast throw.
      if(sender==null)
      {
        RunButtonEnabledChangedEvent?.Invoke(sender, (bool)args.Data);
        return;
      }
      var notifyOperation=(string)sender;
      if(notifyOperation=="gridcell")
      {
        object[] cellData=(object[])args.Data;
        int rowNo=(int)cellData[0];
        string cell_name=(string)cellData[1];
        string msg=(string)cellData[2];
        return;
      }
    }

    /// <summary>
    /// colors the Status column of the datagrid based on the class values
    /// for calculation progress tracking which is sent via task service
    /// </summary>
    private void TaskEvents_ReportProgress(object sender, ReportArgs args)
    {
      // The sender string selects the icon and status; any other string leaves the row unchanged.
      var status=(string)sender;
      if(status=="right")
      {
        this.SetTaskGridImageValue(args.CurrentJob, "imgStatus", this.right_Symbol, args.Message,_successStatus);
      }
      else if(status=="wrong")
      {
        this.SetTaskGridImageValue(args.CurrentJob, "imgStatus", this.error_Symbol, args.Message,_errorStatus);
      }
      else if(status=="process")
      {
        this.SetTaskGridImageValue(args.CurrentJob, "imgStatus", this.processing_Symbol, args.Message, _processingStatus);
      }
    }

    /// <summary>
    /// When service is complete, this event will be fired
    /// </summary>
    private void TaskEvents_JobDone(object sender, JobArgs args)
    {
      // Starts from the callback count before it is incremented, and is replaced by the service Id
      // when the payload is a ServiceDetails.
      int taskRow=_executedTaskCounter;

      try
      {
        _executedTaskCounter++;
        if(args.Data is ServiceDetails taskDetails)
        {
          taskRow=taskDetails.Id;
          // A cancelled service marks its row as failed with the service's Tag text and re-enables
          // the run button; an Id outside the grid only shows a message box.
          if(taskDetails.IsCanceled)
          {
            int rownumber=this.GetTaskGridRowsCount();
            if(rownumber>0&&taskDetails.Id>-1&&taskDetails.Id<rownumber)
            {
              string errorMessage=taskDetails.Tag;
              string msg="Error occurred on Calculation service side. ";
              this.SetTaskGridImageValue(taskDetails.Id, "imgStatus", error_Symbol, msg+errorMessage,_errorStatus);
            }
            else
            {
              this.ShowMessage($"Error occurred when calculating {taskDetails.Calc_Type}", "Task Error");
            }
            RunButtonEnabledChangedEvent?.Invoke(sender, true);
          }
          else if(taskDetails.IsComplete)
          {
            this.WriteResult(taskDetails);
          }
        }
        else
        {
          string errorMessage=(args.Data as ServiceDetails)?.AcadModelName;
          if(!string.IsNullOrWhiteSpace(errorMessage))
          {
            this.ShowMessage(errorMessage, "Task Error");
          }
        }
      }
      catch(Exception ex)
      {
        // Any exception from writing marks the row as failed; if that row is the last one, the run
        // button is enabled again.
        try
        {
          int rownumber=this.GetTaskGridRowsCount();
          if(taskRow>-1&&taskRow<rownumber)
          {
            this.SetTaskGridImageValue(taskRow, "imgStatus", this.error_Symbol, "BeginOnTaskCompleted ex: "+ex.Message,_errorStatus);
            if(taskRow==rownumber-1)
            {
              RunButtonEnabledChangedEvent?.Invoke(sender, true);
            }
          }
        }
        catch(Exception ex1)
        {
          // Used if reading the row count or updating the row throws again.
          this.SetTaskGridImageValue(taskRow, "imgStatus", this.error_Symbol, "BeginOnTaskCompleted ex1: "+ex1.Message,_errorStatus);
        }
      }
    }
    #endregion

    /// <summary>
    /// Save task file after a calculation is done and export report
    /// </summary>
    private void SaveTask()
    {
      try
      {
        if(_taskDatas.HasNoElement())
        {
          return;
        }
        var fullName=Path.Combine(uiBase.EntityBll.DocumentSettingsFolder, "LastCalculation.UIN");
        ZENVELOR.CommonForms.Data.CalculationData lastTask=null;
        if(File.Exists(fullName))
        {
          lastTask=ProtoBufHelper.DeSerialize<ZENVELOR.CommonForms.Data.CalculationData>(fullName);
        }

        if(lastTask==null)
        {
          lastTask=new ZENVELOR.CommonForms.Data.CalculationData();
        }

        // keep only report supported tasks
        this._taskDatas=this._taskDatas.Where(x => x.IsSupportedForReport && x.Calculation!=CalculationType.PluginOutput).ToList();
        lastTask.Tasks=this._taskDatas;
       
        // Creates the settings folder in case the document has never stored settings before.
        Directory.CreateDirectory(Path.GetDirectoryName(fullName));
        ProtoBufHelper.Serialize(lastTask, fullName);

        // The file is written before export because report generation reads the saved file.
        if(Settings.Instance.ConfigSection.Calculation.ExportReport)
        {
          this.ExportReport(this._taskDatas);
        }
      }
      catch(Exception ex)
      {
        Logger.Log(ex.Message);
      }
    }

    private void ExportReport(List<TaskData> tasks)
    {
      if(tasks.HasElement())
      {
        ReportExportService reportService=new ReportExportService(this.uiBase, progressBarVM);
        // One calculation per type, regulation and group, as the export dialog lists a run's tasks (the export takes one per type).
        var filteredInfo=reportService.SetEntitiesFromScript(tasks).GroupBy(c => new { c.CalculationType, c.Regulation, c.GroupName }).Select(g => g.First()).ToList();
        // The CSV and self-test flags come from the current report and project settings at export
        // time.
        var isCSVReport=ReportSettings.Instance.CsvReport;
        var selfTest=ProjectDetails.Instance.SelfTest;

        reportService.ExportReport(_isScriptCall, isCSVReport, selfTest, filteredInfo);
      }
    }

    /// <summary>
    /// writes the result of a finished service on the drawing and updates
    /// the calculation status of the task in Calculation tab. 
    /// </summary>
    protected virtual void WriteResult(ServiceDetails serviceDetails)
    {
      // Dispatcher callbacks arrive on another thread; Invoke reruns this method on syncCtrl's
      // thread and blocks until it returns.
      if(this.syncCtrl.InvokeRequired)
      {
        this.syncCtrl.Invoke(new Action<ServiceDetails>(this.WriteResult), new object[] { serviceDetails });
        return;
      }

      // The service's Blls stay bound to the drawing it was opened on; a new one reads the active drawing.
      var activeJobFolder=new DrasaVan.BusinessLayer.EntityBll(true).DocumentJobFolder;
      // If the active drawing is no longer the one the service ran for, nothing is written. The
      // row is marked failed, and both folders are logged.
      if(serviceDetails.BriroliaDir!=activeJobFolder)
      {
        this.SetTaskGridImageValue(serviceDetails.Id, "imgStatus", this.error_Symbol, "",_errorStatus);
        string resultFolder=$"\nResults are saved in {serviceDetails.OutputPath} folder";
        string msg=$"Cannot write the result. Wrong active document. {resultFolder} \nCheck log file for details";
        Logger.Log(msg);
        Logger.Log($"Active document folder: {activeJobFolder} \nResult document folder: {serviceDetails.BriroliaDir}");
        ShowWriteResultError(msg);
        return;
      }

      int rownumber=this.GetTaskGridRowsCount();
      // The Id must be a valid row in tasksList; otherwise only the drawing is updated, without
      // touching the grid.
      if(rownumber>0&&serviceDetails.Id>-1&&serviceDetails.Id<rownumber)
      {
        var taskdetailsRow=this.tasksList[serviceDetails.Id];
        // For a VSC task, for example, the group is named "VSC_CalculationErrors".
        var errorEntitiesGroup=$"{taskdetailsRow.CalculationType}_CalculationErrors";
        // The error group is rebuilt from the errors of this run's tasks of the calculation type,
        // so an earlier run's are dropped and an earlier task's of this run are kept.
        uiBase.GroupBll.Delete(errorEntitiesGroup);
        if(serviceDetails.EntityErrorList.HasElement())
        {
          taskdetailsRow.EntityErrorList.AddRange(serviceDetails.EntityErrorList);
          // Builds the status from the accumulated error count and the lower-cased type name of
          // the first error. For example, three errors whose type is named Room give "3 room
          // error(s). Please see the VSC_CalculationErrors group and log file for details."
          taskdetailsRow.Status = taskdetailsRow.StatusImageToolTip= $@"{(taskdetailsRow.EntityErrorList.Count)} {
              (taskdetailsRow.EntityErrorList[0]).GetType().Name.ToLower()} error(s). Please see the {
                  errorEntitiesGroup} group and log file for details.";
          serviceDetails.EntityErrorList.ForEach(e =>
              Logger.Log($"Calculation error: {e.UniqueId}"));
        }
        // Runs even without new errors, so the group is rebuilt from all tasks of this type and
        // disappears when none has errors.
        CreateErrorEntitiesGroup(taskdetailsRow, errorEntitiesGroup);
      }
      
      // Legend settings are reloaded before every write, so changes made during the run are picked
      // up.
      LegendSettings.Load();
      
      // The writer is chosen by calculation type, and the same writer later updates or clears
      // labels and solids.
      ZENVELOR.WriteResults.WriteResultsBase writeResult=ZENVELOR.WriteResults.WriteResultsFactory.CreateInstance(serviceDetails.Calc_Type);

      if(writeResult.ResultsState != null)
      {
        // Services without meshes are room results and use the room text setting; services with
        // meshes use the facade setting.
        bool isTextDisplayed = serviceDetails.Meshes==null?
            Settings.Instance.ConfigSection.Calculation.DisplayRoomResultTexts : Settings.Instance.ConfigSection.Calculation.DisplayFacadeResultTexts;
        writeResult.ResultsState.CreateResultText=isTextDisplayed;
      }

      this.progressBarVM?.UpdateStatusBarLabel($"Writing {serviceDetails.Calc_Type} results");
      writeResult.WriteResults(serviceDetails);
      this.UpdateLabelsAndSolids(writeResult, this.tasksList, serviceDetails);
      // Records what was run, so SaveTask can store it and report export can rebuild the
      // selection.
      this._taskDatas.Add(new TaskData() {
        Calculation=serviceDetails.Calc_Type,
        Regulation=serviceDetails.Regulation,
        Group=serviceDetails.ModelGroup,
        SelectedRooms=serviceDetails.Rooms,
        SelectedWindows=serviceDetails.Windows,
        SelectedAmenities=serviceDetails.Amenities,
        IsSupportedForReport=serviceDetails.IsSupportedForReport,
        SelectionEntityType=serviceDetails.SelectionEntityType
      });

      // Only facade runs that produced report meshes are added to the facade CSV collection,
      // grouped by calculation type.
      if(serviceDetails.Meshes!=null&&writeResult.writeFacade.ServiceDetailForReport!=null&&writeResult.writeFacade.ServiceDetailForReport.Meshes!=null)
      {
        if(!this.serviceDetailsForFacadeCsvReport.ContainsKey(writeResult.writeFacade.ServiceDetailForReport.Calc_Type))
        {
          this.serviceDetailsForFacadeCsvReport[writeResult.writeFacade.ServiceDetailForReport.Calc_Type]=new List<ServiceDetails> { writeResult.writeFacade.ServiceDetailForReport };
        }
        else
        {
          this.serviceDetailsForFacadeCsvReport[writeResult.writeFacade.ServiceDetailForReport.Calc_Type].Add(writeResult.writeFacade.ServiceDetailForReport);
        }
      }

      if(rownumber>0&&serviceDetails.Id>-1&&serviceDetails.Id<rownumber)
      {
        // UpdateTaskFormDataGrid reports whether the row was saved; only a saved row without
        // entity errors is marked as success.
        var isSaved=this.taskHelper.UpdateTaskFormDataGrid(rownumber, serviceDetails);

        //datagrid progress calculation
        var currentTaskDetails=this.tasksList[serviceDetails.Id];
        // Entity errors override success; the error status also marks the task finished.
        if(currentTaskDetails.EntityErrorList.Count!=0)
        {
          var errorMsg=$"{currentTaskDetails.EntityErrorList.Count} {currentTaskDetails.EntityErrorList[0].GetType()?.Name} error(s). Please see the log file for details.";
          this.SetTaskGridImageValue(serviceDetails.Id, "imgStatus", this.error_Symbol, errorMsg,_errorStatus);
        }
        else if(isSaved)
        {
          currentTaskDetails.Status=_successStatus;
        }
        this.progressBarVM?.UpdateStatusBarLabel("");
        // Tasks that failed in RunTasks were already marked finished there, so the run ends once
        // the last dispatched task is written.
        if(this.tasksList.Count(t => t.IsFinished)==this.tasksList.Count)
        {
          

          // Save task after calculation done before exporting report because report generatation uses the saved file
          SaveTask();

          if(this.serviceDetailsForFacadeCsvReport.HasElement())
          {
            // One facade report is written to the job's Reports folder for each collected
            // calculation type.
            var report=ReportsFactory.CreateInstance("default", true);
            report.ReportFolder=System.IO.Path.Combine(uiBase.EntityBll.DocumentJobFolder, "Reports");
            report.ModelName=this.uiBase.EntityBll.ModelName;
            foreach(var kvp in this.serviceDetailsForFacadeCsvReport)
            {
              report.CreateFacadeReport(kvp.Key, kvp.Value);
            }

          }

          RunButtonEnabledChangedEvent?.Invoke(null, true);

          // Auto preview receives the first saved task, and only when the run had a single task.
          if(this.tasksList.Count==1 && ReportSettings.Instance.IsAutoPreviewUpdate)
          {
            uiBase.EntityBll.Events.OnRunCalculationFinished(this._taskDatas.FirstOrDefault());
          }
          uiBase.EntityBll.Events.OnNotifyDialog();
          // Unsubscribing here keeps a later run from receiving duplicate callbacks through the
          // same events.
          taskHelper.Events.JobDone-=TaskEvents_JobDone;
          taskHelper.Events.Notify-=TaskEvents_Notify;
          taskHelper.Events.ReportProgress-=TaskEvents_ReportProgress;
        }
      }

      // Refreshes the screen after every written result, not only the last one.
      this.uiBase.EntityBll.RefreshScreen();
    }

    private void CreateErrorEntitiesGroup(TaskDetails taskDetail, string errorEntitiesGroup)
    {
      // Collects the face IDs of all errors across every task of the same calculation type in this
      // run, then reloads them against the current drawing before adding the group.
      List<ID> mappedEntityID=this.tasksList.Where(t => t.CalculationType==taskDetail.CalculationType).SelectMany(t => t.EntityErrorList).Select(ce => ce.Face.Id).ToList();
      mappedEntityID=uiBase.EntityBll.ReloadId(mappedEntityID);
      uiBase.GroupBll.Add(errorEntitiesGroup, mappedEntityID, false);
    }

    private void UpdateLabelsAndSolids(ZENVELOR.WriteResults.WriteResultsBase writeResults, List<TaskDetails> tasksDetailsList, ServiceDetails serviceDetails)
    {
      // Each setting either refreshes or clears the labels and solids of the written result,
      // independently of the other.
      if(Settings.Instance.ConfigSection.Calculation.AutomaticUpdateLabels)
      {
        writeResults.UpdateLabels(serviceDetails);
      }
      else
      {
        writeResults.ClearLabels(serviceDetails);
      }

      if(Settings.Instance.ConfigSection.Calculation.AutomaticUpdateSolids)
      {
        writeResults.UpdateSolids(serviceDetails);
      }
      else
      {
        writeResults.ClearSolids(serviceDetails);
      }
    }

    private void SetTaskGridImageValue(int rowNo, string cellName, Image img, string msg, string status)
    {
      // Grid updates never show a message box; they only change the task's icon, tooltip and
      // status.
      SetDataGridImageValue(null, rowNo, cellName, img, msg, false, status);
    }

    private void SetDataGridImageValue(DataGridView dgv, int rowNo, string cellName, Image img, string msg, bool showMessage,string status)
    {
      // Invoke moves the call onto syncCtrl's thread, so tasksList, which the grid displays, is
      // only changed there.
      if(this.syncCtrl.InvokeRequired)
      {
        this.syncCtrl.Invoke(new Action<DataGridView, int, string, Image, string, bool,string>(this.SetDataGridImageValue), new object[] { dgv, rowNo, cellName, img, msg, showMessage,status });
        return;
      }

      // Only a row inside tasksList is updated; for a higher row number, only the optional message
      // is written to the command line.
      if(rowNo < this.tasksList.Count)
      {
        this.tasksList[rowNo].StatusImage = img;
        this.tasksList[rowNo].StatusImageToolTip = msg;
        this.tasksList[rowNo].Status = status;
        // A success or error status marks the task finished; "Loading" does not, so it cannot end
        // the run.
        if (status == _successStatus || status == _errorStatus)
        {
          this.tasksList[rowNo].IsFinished = true;
        }

        if(showMessage&&!string.IsNullOrWhiteSpace(msg))
        {
          System.Windows.Forms.MessageBox.Show(msg);
        }
      }
      else
      {
        if(showMessage&&!string.IsNullOrWhiteSpace(msg))
        {
          this.uiBase.EntityBll.DisplayMessage(msg);
        }
      }
    }

    private int GetTaskGridRowsCount()
    {
      if(this.syncCtrl.InvokeRequired)
      {
        // Marshalled like the setters, so the count is read on the same thread that changes the
        // list.
        return (int)this.syncCtrl.Invoke(new Func<int>(this.GetTaskGridRowsCount));
      }

      return this.tasksList.Count;
    }

    // The WPF message boxes are named only in these methods, so WriteResult and CreateTaskDetails
    // compile where WPF is missing.
    private static void ShowWriteResultError(string msg)
    {
      System.Windows.MessageBox.Show(msg, "Write Result", MessageBoxButton.OK, MessageBoxImage.Error);
    }

    private static void ShowWarning(string text, string caption)
    {
      MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
    }

    private void ShowMessage(string text, string caption)
    {
      // Called from dispatcher callbacks, so the message box is always shown on syncCtrl's thread.
      if(this.syncCtrl.InvokeRequired)
      {
        this.syncCtrl.Invoke(new Action<string, string>(this.ShowMessage), new object[] { text, caption });
        return;
      }
      System.Windows.MessageBox.Show(text, caption);
    }

    /// <summary>
    /// Stores the user's picked rooms, windows or amenities under the regulation's key and returns
    /// how many were picked. Any entityType other than "room" or "window", in any letter case, is
    /// treated as amenities. A null result removes the stored key and returns 0.
    /// </summary>
    public int GetEntitiesFromCommand(string entityType, Regulations regulation)
    {
      Helper.SetFocus(this.uiBase.EntityBll.MainWindowHandlePtr);
      if(entityType.ToLower()=="room")
      {
        List<ComputableEntity> ceList = uiBase.RoomBll.GetFromCommand("\nSelect rooms", true, false).ToComputableEntity();
        if(ceList!=null)
        {
          // For example, rooms picked under Regulations.NONE are stored under "NONESelectedRoom",
          // replacing any earlier list.
          return this.AddEntitiesToDictionary(regulation.ToString()+ _selectedRoomKey, ceList);
        }
        else
        {
          this.RemoveEntitiesFromDictionary(regulation.ToString()+ _selectedRoomKey);
        }
      }
      else if(entityType.ToLower()=="window")
      {
        List<ComputableEntity> ceList = uiBase.WindowBll.GetFromCommand("\nSelect windows...", false).ToComputableEntity();
        if(ceList!=null)
        {
          return this.AddEntitiesToDictionary(regulation.ToString() + _selectedWindowKey, ceList);
        }
        else
        {
          this.RemoveEntitiesFromDictionary(regulation.ToString() + _selectedWindowKey);
        }
      }
      else
      {
        List<ComputableEntity> ceList = uiBase.AmenityBll.GetFromCommand("\nSelect amenities...", false).ToComputableEntity();
        if(ceList!=null)
        {
          return this.AddEntitiesToDictionary(regulation.ToString() + _selectedAmentityKey, ceList);
        }
        else
        {
          this.RemoveEntitiesFromDictionary(regulation.ToString()+_selectedAmentityKey);
        }
      }
      return 0;
    }

    /// <summary>
    /// Maps a calculation type to the key its selection is stored under. For example, APSH with
    /// room sunlight on gives "&lt;regulation&gt;SelectedRoom", and with it off
    /// "&lt;regulation&gt;SelectedWindow". Types not listed use the room key.
    /// </summary>
    private string GetselectedCalcEntitiesDictKey(CalculationType calculation, Regulations regulation)
    {
      string key;
      // filters the AutoCAD user select entity for each calculation differently
      switch(calculation)
      {
        // if single spot calculation filter last point
        case CalculationType.SelectedRoomSunlight:
          key=regulation.ToString()+_selectedROLSpotKey;
          break;

        case CalculationType.AMENITY:
          key=regulation.ToString()+_selectedAmentityKey;
          break;

        case CalculationType.ViewAssesment:
        case CalculationType.ViewinRoom:
        case CalculationType.VSC:
          key=regulation.ToString()+_selectedWindowKey;
          break;

        case CalculationType.DIRSunlight:
        case CalculationType.APSH:
          if(ReportSettings.Instance.CalcRoomSunlights)
            key=regulation.ToString()+_selectedRoomKey;
          else
            key=regulation.ToString()+_selectedWindowKey;
          break;

        default:
          key=regulation.ToString()+_selectedRoomKey;
          break;
      }

      return key;
    }

    public Tuple<int, string> GetSelectedEntityCount(CalculationType calculation, Regulations regulation)
    {
      var key=this.GetselectedCalcEntitiesDictKey(calculation, regulation);
      if(this.selectedCalcEntitiesDict.ContainsKey(key))
      {
        // Returns 0 both when no key exists and when the stored value is null; the label is always
        // "Selected Items".
        return Tuple.Create(this.selectedCalcEntitiesDict[key]==null ? 0 : this.selectedCalcEntitiesDict[key].Count, _selectedItem);
      }
      return Tuple.Create(0, _selectedItem);
    }

    public List<ComputableEntity> GetSelectedEntity(CalculationType calculation, Regulations regulation)
    {
      var key=this.GetselectedCalcEntitiesDictKey(calculation, regulation);
      if(this.selectedCalcEntitiesDict.ContainsKey(key))
      {
        // Returns the stored list itself, so changes made by the caller also change the stored
        // selection.
        return this.selectedCalcEntitiesDict[key];
      }
      return null;
    }

    /// <summary>
    /// Builds a spot selection. The user picks one room and one view point, and a new Window
    /// holding only that point is added to the room's own Windows list. The room is stored under
    /// the regulation plus "SelectedROLSpot", the key used by SelectedRoomSunlight. A missing room
    /// or point is logged, nothing is stored, and the method returns 0.
    /// </summary>
    public int SelectSpotWindows(Regulations regulation)
    {
      try
      {
        Helper.SetFocus(this.uiBase.EntityBll.MainWindowHandlePtr);
        var room = this.uiBase.RoomBll.GetSingleFromCommand("\nSelect a room", false, false);
        if(room==null)
        {
          throw new Exception("No room is selected for Spot Calculation");
        }
        var pt = uiBase.EntityBll.GetPointFromCommand("\nPick a view point");
        if(pt==null)
        {
          throw new Exception("No point is selected for Spot Calculation.");
        }
        Window window = new DrasaVan.DataAccessLayer.Framework.Window { CalcPoint=pt };
        uiBase.EntityBll.DisplayMessage("Point Added\n");
        // This changes the picked room object, so the extra window stays in its Windows list after
        // the spot calculation.
        room.Windows.Add(window);
        room.PropertyType=this.waldImgsDir;
        var addedRooms = new List<ComputableEntity> { room };

        if(room!=null)
        {

          return this.AddEntitiesToDictionary(regulation.ToString()+ _selectedROLSpotKey, addedRooms);
        }
      }
      catch(Exception ex)
      {
        Logger.Log(ex.Message);
      }
      return 0;
    }

    /// <summary>
    /// Replaces any list already stored under the key and returns the new list's count; a null list
    /// would make the count throw.
    /// </summary>
    public int AddEntitiesToDictionary(string key, List<ComputableEntity> entites)
    {
      if(this.selectedCalcEntitiesDict.ContainsKey(key))
      {
        this.selectedCalcEntitiesDict[key]=entites;
      }
      else
      {
        this.selectedCalcEntitiesDict.Add(key, entites);
      }
      return entites.Count;
    }

    /// <summary>
    /// Removing a key that does not exist does nothing.
    /// </summary>
    public void RemoveEntitiesFromDictionary(string key)
    {
      if(this.selectedCalcEntitiesDict.ContainsKey(key))
      {
        this.selectedCalcEntitiesDict.Remove(key);
      }
    }
    #endregion
    // WPF's weak event manager is named only here, so RunTasks compiles where WPF is missing.
    private void AddTraceHandler()
    {
      // The weak event manager keeps the trace listener from holding a strong reference to this
      // service through the handler.
      WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(_trace, "PropertyChanged", traceOnPropertyChanged);
    }

    /// <summary>
    /// Subscribed through AddTraceHandler; the handler does nothing with the trace's property
    /// changes.
    /// </summary>
    private void traceOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }
  }
}
