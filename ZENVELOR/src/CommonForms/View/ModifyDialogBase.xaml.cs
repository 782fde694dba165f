/*
 * Hosts the modify dialog as a tabbed view whose Window, Room, Amenity and Facade tabs are filled
 * by virtual factory methods that subclasses override. The constructor sets the progress bar view
 * model as data context and then calls Initialize. On Loaded it records the document path, fills
 * the tabs, subscribes to static events and starts a license check timer that removes the palette
 * set when it fires. Unloaded undoes those subscriptions and stops the timer. The static events
 * are shared by all instances, so code elsewhere (such as ModifyAmenityVM) can push status text or
 * parameter map changes into every loaded dialog.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static BridaNex.Helper;
using ZENVELOR.Controls;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls;
using DrasaVan.BusinessLayer.RegisterBlls;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELOR.WPFControls.View;

#endregion

namespace ZENVELOR.CommonForms.View
{
    public partial class ModifyDialogBase : UserControl
    {
        #region Constructors and Destructors

        /// <summary>
        /// Starts collapsed and serves, through the proxy, as the data context; status messages and
        /// the report events of the entity, room, window and amenity logic layers are routed into
        /// it.
        /// </summary>
        public SELLARIOProgressBarViewModel _progressBarVM = new SELLARIOProgressBarViewModel(Visibility.Collapsed);
        /// <summary>
        /// HidePallete passes this Guid to RemovePaletteSet, so closing removes whatever palette
        /// set is registered under it.
        /// </summary>
        public readonly Guid PaletteGuid = new Guid("42524482-2757-4322-9091-e25eb2263856");

        public ModifyDialogBase(ZENVELORBase _uiBase)
        {
            this.LoadViewFromUri("/ZENVELOR;component/commonforms/view/ModifyDialogBase.xaml");
            this.uiBase = _uiBase;
            this.DataContext = new ViewModelProxy<SELLARIOProgressBarViewModel>(_progressBarVM);
            // Initialize runs last, after uiBase and the data context are set, so subclass
            // overrides can use both.
            this.Initialize();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Static, so all instances share one value; each Loaded overwrites it with the current
        /// document's path.
        /// </summary>
        public static string LinkedDocumentFullPath = string.Empty;

        #endregion

        #region Fields

        protected WindowRegisterBll winRgstBll;
        protected RoomRegisterBll roomRgstBll;
        protected ZENVELORBase uiBase;

        #endregion
        #region Fields

        /// <summary>
        /// Hold what the factory methods returned; a null control leaves its tab empty, and Loaded
        /// then collapses that tab.
        /// </summary>
        private UserControl modifyWindowControl;
        private UserControl modifyRoomControl;
        private UserControl modifyAmenityControl;
        private UserControl modifyFacadeControl;

        #endregion

        #region Events Handling

        /// <summary>
        /// Static events: any code can raise them, and the handler of each dialog that has run
        /// Loaded is called.
        /// </summary>
        public static EventHandler<bool> ToggleUIBaseEvent;
        public static EventHandler<string> StatusMessageChangedEvent;

        #endregion

        #region Methods

        /// <summary>
        /// Hook for subclasses, called at the end of the constructor; the base does nothing.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        private void CloseDialog()
        {
            // Queued on the control's dispatcher, so HidePallete runs on the UI thread at
            // ContextIdle priority, after higher-priority work, whatever thread the timer callback
            // arrives on.
            this.Dispatcher?.BeginInvoke(new Action(() =>
            {
                HidePallete();
            }), DispatcherPriority.ContextIdle);
        }

        protected virtual void HidePallete()
        {
            // A null uiBase makes this a no-op.
            this.uiBase?.RemovePaletteSet(PaletteGuid);
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // uiBase is dereferenced here without a null check, so a null uiBase lands in the
                // catch below before any tab is filled.
                LinkedDocumentFullPath = this.uiBase.EntityBll.DocumentFilePath;

                // Each factory result is both kept in a field and set as the tab's content; the
                // base versions return null.
                this.modifyWindowControl = GetModifyWindowUserControl();
                this.tabControlWindow.Content = modifyWindowControl;

                this.modifyRoomControl = GetModifyRoomUserControl();
                this.tabControlRoom.Content = modifyRoomControl;

                this.modifyAmenityControl = GetModifyAmenityUserControl();
                this.tabControlAmenity.Content = modifyAmenityControl;

                this.modifyFacadeControl = GetModifyFacadeUserControl();
                this.tabControlFacade.Content = modifyFacadeControl;

                // Each subscription here is removed in UserControl_Unloaded; the events are
                // static, so a missing removal would keep this instance reachable and still
                // handling events.
                ModifyDialogBase.ToggleUIBaseEvent += this.OnToggleUIBaseEvent;
                ModifyDialogBase.StatusMessageChangedEvent += OnStatusMessageChangedEvent;
                SelectKVPsControl.ParameterKVPChangedEvent += OnParameterListChangedEvent;
                SelectEntitiesControl.ParameterListChangedEvent += OnParameterListChangedEvent;

                // The timer callback ignores its arguments and only closes the dialog.
                this.uiBase.SetLicenseCheckTimer(new Action<object, EventArgs>((timerSender, eventArgs) =>
                {
                    CloseDialog();
                }));

                ProjectSettingsBaseControl.ProjectSettingsChangedEvent += ProjectSettingsChange_Notified;
                // Every tab is in this list, so any tab whose control is null is hidden and never
                // picked as the start tab.
                List<TabItem> tabItems = new List<TabItem>() { this.tabControlWindow, this.tabControlRoom, this.tabControlAmenity, this.tabControlFacade };
                foreach (TabItem tabItem in tabItems.Where(tabItem => tabItem.Content == null))
                {
                    tabItem.Visibility = Visibility.Collapsed;
                }
                // Example: if GetModifyRoomUserControl returns null, tabControlRoom is collapsed,
                // the first query finds nothing, and the fallback picks the first visible tab in
                // list order: Window if present, else Amenity, else Facade. If every tab is
                // collapsed, nothing is selected.
                const string startUpTabName = "tabControlRoom";

                var tabItemSelected = tabItems
                    .Where(t => t.Name == startUpTabName && t.Visibility == Visibility.Visible)
                    .FirstOrDefault();

                if (tabItemSelected == null)
                {
                    tabItemSelected = tabItems
                        .Where(t => t.Visibility == Visibility.Visible)
                        .FirstOrDefault();
                }
                if (tabItemSelected != null)
                {
                    tabItemSelected.IsSelected = true;
                }
            }
            catch (Exception exception)
            {
                // Any failure shows an error box, and the steps after the one that threw are
                // skipped, such as the event subscriptions or tab selection.
                SELLARIOMessageBox.ShowError("Modify Dialog Error", exception.Message);
            }
        }

        private void ProjectSettingsChange_Notified(object sender, string msg)
        {
            // Re-applies the linked model options whenever project settings are reported as
            // changed.
            this.uiBase?.EntityBll.SetLinkedModelOptions();
        }

        private void OnStatusMessageChangedEvent(object sender, string message)
        {
            this._progressBarVM.StatusMessage = message;
        }

        private void OnToggleUIBaseEvent(object sender, bool isSubscribe)
        {
            // True attaches the progress bar to the event sources of the four logic layers, false
            // detaches it; callers should pair the two so reports are not received twice.
            this._progressBarVM.ToggleReportEvents(this.uiBase.EntityBll.Events, isSubscribe);
            this._progressBarVM.ToggleReportEvents(this.uiBase.RoomBll.Events, isSubscribe);
            this._progressBarVM.ToggleReportEvents(this.uiBase.WindowBll.Events, isSubscribe);
            this._progressBarVM.ToggleReportEvents(this.uiBase.AmenityBll.Events, isSubscribe);
        }

        private void OnParameterListChangedEvent(object sender, ParameterMapName parameterMapName)
        {
            // A parameter map change from either selector refreshes the window, room and amenity
            // lists, whichever list the change came from.
            List<EntityType> entityTypes = new List<EntityType>();
            entityTypes.Add(EntityType.Window);
            entityTypes.Add(EntityType.Room);
            entityTypes.Add(EntityType.Amenity);

            foreach (EntityType entityType in entityTypes)
            {
                this.RefreshParameterList(entityType, parameterMapName);
            }
        }

        /// <summary>
        /// Subclasses return the tab's control; returning null hides the tab.
        /// </summary>
        protected virtual UserControl GetModifyWindowUserControl()
        {
            return null;
        }

        protected virtual UserControl GetModifyRoomUserControl()
        {
            return null;
        }

        protected virtual UserControl GetModifyAmenityUserControl()
        {
            return null;
        }
        protected virtual UserControl GetModifyOptionsUserControl()
        {
            return null;
        }

        protected virtual UserControl GetModifyFacadeUserControl()
        {
            return null;
        }
        /// <summary>
        /// Called once each for Window, Room and Amenity on every parameter map change; the base
        /// does nothing.
        /// </summary>
        protected virtual void RefreshParameterList(EntityType entityType, ParameterMapName parameterMapName)
        {
        }

        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Mirrors the subscriptions made in Loaded. Errors are swallowed so unloading
                // never throws, and stopping the timer prevents a later callback from removing the
                // palette.
                ModifyDialogBase.ToggleUIBaseEvent -= this.OnToggleUIBaseEvent;
                ModifyDialogBase.StatusMessageChangedEvent -= OnStatusMessageChangedEvent;
                SelectKVPsControl.ParameterKVPChangedEvent -= OnParameterListChangedEvent;
                SelectEntitiesControl.ParameterListChangedEvent -= OnParameterListChangedEvent;
                this.uiBase?.UnSetLicenseCheckTimer();
                ProjectSettingsBaseControl.ProjectSettingsChangedEvent -= ProjectSettingsChange_Notified;
            }
            catch
            {

            }
        }
        #endregion

    }
}
