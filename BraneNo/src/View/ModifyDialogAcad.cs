/*
 * Builds the concrete modify dialog. The base class asks for each tab's control through the four
 * Get...UserControl overrides. Each override creates the control with its view model and the
 * shared progress bar view model, and keeps it in a field. Those fields then set grid heights when
 * the dialog is resized, route parameter-list refreshes by entity type, and save the facade state
 * when the palette hides.
 */
using BraneNo.ViewModel;
using BridaNex;
using ZENVELOR.CommonForms.View;
using ZENVELOR.CommonForms.ViewModel;
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BraneNo.View
{
    public class ModifyDialogAcad : ModifyDialogBase
    {
        /// <summary>
        /// Each is set only by its factory override below, so it is null until the base requests
        /// that control; the resize and hide handlers test for that.
        /// </summary>
        private ModifyWindowCtrl modifyWindowControl;
        private ModifyRoomCtrl modifyRoomControl;
        private ModifyAmenityCtrl modifyAmenityControl;
        private ModifyFacadeCtrl modifyFacadeControl;

        public ModifyDialogAcad(ZENVELORBase _uiBase)
            : base(_uiBase)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Hooked after base.Initialize. The handler runs on any size change, not only on a
            // height change.
            this.SizeChanged += new SizeChangedEventHandler(DialogHeightChanged);
        }

        private void DialogHeightChanged(Object sender, EventArgs e)
        {
            if (modifyFacadeControl != null)
                modifyFacadeControl.ChangeGridHeight(this.ActualHeight);

            if (modifyAmenityControl != null)
                modifyAmenityControl.ChangeGridHeight(this.ActualHeight);
            // Window and room grids also take a fixed amount (230 and 390) with the height; facade
            // and amenity grids take the height alone.
            if (modifyWindowControl != null)
                modifyWindowControl.ChangeGridHeight(this.ActualHeight, 230);

            if (modifyRoomControl != null)
                modifyRoomControl.ChangeGridHeight(this.ActualHeight, 390);


        }
        protected override UserControl GetModifyWindowUserControl()
        {
            modifyWindowControl = new ModifyWindowCtrl(uiBase, new ModifyWindowVM(uiBase), _progressBarVM);
            return modifyWindowControl;
        }

        protected override UserControl GetModifyRoomUserControl()
        {
            modifyRoomControl = new ModifyRoomCtrl(uiBase, new ModifyRoomAcadVM(uiBase), _progressBarVM);
            return modifyRoomControl;
        }

        protected override UserControl GetModifyAmenityUserControl()
        {
            modifyAmenityControl = new ModifyAmenityCtrl(uiBase, new ModifyAmenityVM(uiBase), _progressBarVM);

            return modifyAmenityControl;
        }

        protected override UserControl GetModifyFacadeUserControl()
        {
            modifyFacadeControl = new ModifyFacadeCtrl(uiBase);
            // Unlike the other three controls, the facade control gets its view model through
            // LoadVM after construction, and the progress bar view model goes to that view model.
            modifyFacadeControl.LoadVM(new ModifyFacadeVM(uiBase, _progressBarVM));
            return modifyFacadeControl;
        }

        protected override void RefreshParameterList(Helper.EntityType entityType, Helper.ParameterMapName parameterMapName)
        {
            // Facade has no case and falls to default. The three cases use their fields without a
            // null check, so the matching control must already have been created.
            switch (entityType)
            {
                case Helper.EntityType.Window:
                    modifyWindowControl.RefreshParameterList(parameterMapName);
                    break;
                case Helper.EntityType.Room:
                    modifyRoomControl.RefreshParameterList(parameterMapName);
                    break;
                case Helper.EntityType.Amenity:
                    modifyAmenityControl.RefreshParameterList(parameterMapName);
                    break;
                default:
                    break;
            }
        }

        public void PaletteHidden(object sender)
        {
            // Any exception from saving the facade state or from unhighlighting is discarded, so
            // hiding the palette does not raise.
            try
            {
                if (modifyFacadeControl != null)
                    modifyFacadeControl.SaveState();
                uiBase.EntityBll.UnHighLight();
            }
            catch (Exception)
            {
            }
        }
    }
}
