/*
 * Base register dialog with five tabs (Model, Window, Room, Amenity, Facade) whose content comes
 * from virtual factory methods that return null here, so subclasses choose which tabs exist. On
 * Loaded it fills the tabs, hides any left empty, selects the first filled one, and subscribes to
 * static parameter-change events, the reset event, project-settings changes and the Window and
 * Room BLL error events. Unloaded detaches all of these and stops the license-check timer, whose
 * callback closes the dialog by removing its palette set. Parameter-list changes fan out to
 * RefreshParameterList for Window, Room and Amenity.
 */
using static BridaNex.Helper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using ZENVELOR.Controls;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls;
using ZENVELOR.WPFControls.View;
using ZENVELOR.WPFControls.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static ZENVELOR.Controls.ProjectSettingsBaseControl;

namespace ZENVELOR.CommonForms.View
{
    /// <summary>
    /// Interaction logic for RegisterDialogBase.xaml
    /// </summary>
    public partial class RegisterDialogBase : UserControl
    {
        #region Fields

        /// <summary>
        /// Static, so it is shared by every instance; it stays empty until the first Loaded copies
        /// the document path from uiBase.
        /// </summary>
        public static string LinkedDocumentFullPath = string.Empty;

        protected WindowRegisterBll winRgstBll;
        protected RoomRegisterBll roomRgstBll;
        /// <summary>
        /// Assigned in the constructor before Initialize runs, so overrides of Initialize can use
        /// it; Loaded dereferences it without a null check.
        /// </summary>
        protected ZENVELORBase uiBase;
        private UserControl registerByModelControl;
        private UserControl registerWindowControl;
        private UserControl registerRoomControl;
        private UserControl registerAmenityControl;
        private UserControl registerFacadeControl;
        /// <summary>
        /// Starts collapsed and reaches the XAML bindings through the anonymous DataContext built
        /// in the constructor.
        /// </summary>
        public SELLARIOProgressBarViewModel _progressBarVM = new SELLARIOProgressBarViewModel(Visibility.Collapsed);

        /// <summary>
        /// Identifies the palette set that HidePallete removes when the dialog closes.
        /// </summary>
        public readonly Guid PaletteGuid = new Guid("93E3F7C3-C829-4AEB-9564-DC7ECAAF7F22");

        #endregion

        #region Constructor

        public RegisterDialogBase(ZENVELORBase _uiBase)
        {
            // The view must be loaded first so the named tab items exist before Loaded fills them.
            this.LoadViewFromUri("/ZENVELOR;component/commonforms/view/registerdialogbase.xaml");
            this.uiBase = _uiBase;
            // Wrapping the field in an anonymous object lets bindings reach it by the path
            // _progressBarVM.
            this.DataContext = new { _progressBarVM };
            // A virtual call from the constructor, so a derived override runs before the derived
            // constructor body has run.
            this.Initialize();
        }

        protected virtual void Initialize()
        {

        }

        private void CloseDialog()
        {
            // Queued on the control's dispatcher at ContextIdle priority, so the palette is
            // removed after pending higher-priority work instead of inside the timer callback.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                HidePallete();
            }), DispatcherPriority.ContextIdle);
        }

        protected virtual void HidePallete()
        {
            uiBase?.RemovePaletteSet(PaletteGuid);
        }

        #endregion

        #region Event Handling

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Overwritten on every load, so the latest loaded dialog's document path wins.
                LinkedDocumentFullPath = uiBase.EntityBll.DocumentFilePath;

                // By Window
                this.registerWindowControl = this.GetRegisterWindowUserControl();
                tabControlWindow.Content = registerWindowControl;

                // By Room
                registerRoomControl = this.GetRegisterRoomUserControl();
                tabControlRoom.Content = registerRoomControl;

                // By Model
                this.registerByModelControl = this.GetByModelUserControl();
                tabControlModel.Content = this.registerByModelControl;

                // By Amenity
                this.registerAmenityControl = this.GetRegisterAmenityUserControl();
                tabControlAmenity.Content = this.registerAmenityControl;

                // By Facade
                this.registerFacadeControl = GetResiterFacadeUserControl();
                tabControlFacade.Content = registerFacadeControl;

                // These are static events, so the handlers must be removed in Unloaded or the
                // events keep this instance alive.
                SelectKVPsControl.ParameterKVPChangedEvent += this.OnParameterListChangedEvent;
                SelectEntitiesControl.ParameterListChangedEvent += this.OnParameterListChangedEvent;

                Events.RegisterDialogReset += this.Events_RegisterDialogReset;

                // When the license-check timer fires, the dialog closes itself.
                uiBase.SetLicenseCheckTimer((object timerSender, EventArgs eventArgs) =>
                {
                    CloseDialog();
                });

                ProjectSettingsBaseControl.ProjectSettingsChangedEvent += ProjectSettingsChange_Notified;
               
                // Every register tab is in this list, so any empty one is hidden and only a
                // filled one can be chosen as the first selected tab.
                var tabList = new List<TabItem> { tabControlModel, tabControlWindow, tabControlRoom, tabControlAmenity, tabControlFacade };
                // Hide tabs without content
                foreach (var tab in tabList)
                {
                    if (tab.Content == null)
                    {
                        tab.Visibility = Visibility.Hidden;
                    }
                }

                // Tab order in the list decides the default selection: Model, then Window, Room,
                // Amenity, Facade. If every one is hidden, the XAML default selection stays.
                var firstAvailableTab = tabList.Where(t => t.Visibility == Visibility.Visible).FirstOrDefault();
                if (firstAvailableTab != null)
                {
                    firstAvailableTab.IsSelected = true;
                }

                // Attached last, so they are skipped if any earlier step throws; removing them in
                // Unloaded is still harmless because removing an unattached handler does nothing.
                this.uiBase.WindowBll.Events.BLLError += this.OnEvents_BLLError;
                this.uiBase.RoomBll.Events.BLLError += this.OnEvents_BLLError;
            }
            catch (Exception ex)
            {
                // Any failure stops the remaining setup steps and is only reported in a message
                // box.
                SELLARIOMessageBox.ShowError("Register Dialog Error", ex.Message);
            }
        }


        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Exceptions here are swallowed so that unloading never throws.
            try
            {
                SelectKVPsControl.ParameterKVPChangedEvent -= this.OnParameterListChangedEvent;
                SelectEntitiesControl.ParameterListChangedEvent -= this.OnParameterListChangedEvent;

                Events.RegisterDialogReset -= this.Events_RegisterDialogReset;

                uiBase?.UnSetLicenseCheckTimer();

                ProjectSettingsBaseControl.ProjectSettingsChangedEvent -= ProjectSettingsChange_Notified;

                this.uiBase.WindowBll.Events.BLLError -= this.OnEvents_BLLError;
                this.uiBase.RoomBll.Events.BLLError -= this.OnEvents_BLLError;
            }
            catch
            {
               
            }
        }

        private void ProjectSettingsChange_Notified(object sender, string msg)
        {
            // Reapplies the linked-model options whenever project settings change.
            uiBase?.EntityBll.SetLinkedModelOptions();
        }

        private void OnEvents_BLLError(object sender, ErrorInfoArgs args)
        {
            // Writes the BLL error message and details to the log only; nothing is shown to the
            // user.
            Logger.Log("\nError: {0}\nDetails: {1}\n", args.ErrorMessage, args.Details);
        }

        private void OnParameterListChangedEvent(object sender, ParameterMapName parameterMapName)
        {
            // Model and Facade are not in this list, so only these three entity types get
            // refreshed.
            var entityTypeList = new List<EntityType>
            {
                EntityType.Window,
                EntityType.Room,
                EntityType.Amenity
            };

            foreach (var entityType in entityTypeList)
            {
                this.RefreshParameterList(entityType, parameterMapName);
            }
        }



        #endregion

        #region Virtual Functions

        protected virtual UserControl GetByModelUserControl()
        {
            return null;
        }

        protected virtual UserControl GetRegisterWindowUserControl()
        {
            return null;
        }

        protected virtual UserControl GetRegisterRoomUserControl()
        {
            return null;
        }


        protected virtual UserControl GetRegisterAmenityUserControl()
        {
            return null;
        }

        protected virtual UserControl GetResiterFacadeUserControl()
        {
            return null;
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to reload the parameter list for one
        /// entity type.
        /// </summary>
        protected virtual void RefreshParameterList(EntityType entityType, ParameterMapName parameterMapName)
        { }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the RG_ALL group once per model from a single room. It exits early if there is
        /// no model name or the group already exists, creates nothing when GetLucky returns no
        /// room, and only logs exceptions.
        /// </summary>
        protected void CreateRGAllGroup()
        {
            try
            {
                const string groupName = "RG_ALL";

                if (string.IsNullOrWhiteSpace(this.uiBase.EntityBll.ModelName) ||
                    this.uiBase.GroupBll.Exist(groupName))
                {
                    return;
                }

                var room = this.uiBase.RoomBll.GetLucky();
                if (room != null)
                {
                    var idList = new List<ID> { room.Id };
                    this.uiBase.GroupBll.Add(groupName, idList, false);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as CreateRGAllGroup, but it seeds WG_ALL with one window.
        /// </summary>
        protected void CreateWGAllGroup()
        {
             try
            {
                const string groupName = "WG_ALL";

                if (string.IsNullOrWhiteSpace(this.uiBase.EntityBll.ModelName) ||
                    this.uiBase.GroupBll.Exist(groupName))
                {
                    return;
                }

                var window = this.uiBase.WindowBll.GetLucky();
                if (window != null)
                {
                    var idList = new List<ID> { window.Id };
                    this.uiBase.GroupBll.Add(groupName, idList, false);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message);
            }
        }

        /// <summary>
        /// Same pattern again, seeding AG_ALL with one amenity.
        /// </summary>
        protected void CreateAGAllGroup()
        {
            try
            {
                const string groupName = "AG_ALL";

                if (string.IsNullOrWhiteSpace(this.uiBase.EntityBll.ModelName) ||
                    this.uiBase.GroupBll.Exist(groupName))
                {
                    return;
                }

                var amenity = this.uiBase.AmenityBll.GetLucky();
                if (amenity != null)
                {
                    var idList = new List<ID> { amenity.Id };
                    this.uiBase.GroupBll.Add(groupName, idList, false);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message);
            }
        }

        /// <summary>
        /// Hook for the global reset event; it is empty here and subclasses override it to clear
        /// their tabs.
        /// </summary>
        protected virtual void Events_RegisterDialogReset()
        {

        }
        #endregion

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing tabs hides any visible progress bar, so progress from one tab is not shown
            // on another.
            this._progressBarVM.HideProgressBar();
        }
    }
}
