/*
 * Supplies the Revit-specific modify dialog on top of ModifyDialogBase. The four Get...UserControl
 * overrides each build an editor control for windows, rooms, amenities or facades, pass it a Revit
 * view model, share the inherited _progressBarVM, and keep the control in a field. Resize,
 * parameter refresh and palette-hidden handling then reach the controls through those fields. The
 * null-conditional calls skip any control whose override has not yet run.
 */
using System;
using ZENVELOR.CommonForms.ViewModel;
using ZENVELOR.CommonForms.View;
using ZENVELOR.UIBase;
using ZENVELOR.CommonForms;
using static BridaNex.Helper;
using Autodesk.Revit.UI;
using SelreVel.Revit;
using System.Windows.Controls;
using SelreVel.ViewModel;
using System.Windows;

namespace SelreVel.View
{
    public class ModifyDialogRevit : ModifyDialogBase
    {
        /// <summary>
        /// Each field is assigned only inside its matching Get...UserControl override and stays
        /// null until that override runs.
        /// </summary>
        private ModifyWindowCtrl modifyWindowControl;
        private ModifyRoomCtrl modifyRoomControl;
        private ModifyAmenityCtrl modifyAmenityControl;
        private ModifyFacadeCtrl modifyFacadeControl;


        public ModifyDialogRevit(ZENVELORBase _uiBase) : base(_uiBase)
        {

        }

        protected override void Initialize()
        {
            base.Initialize();
            // Subscribed after base.Initialize() so that every later resize forwards the new
            // ActualHeight to the editor controls.
            SizeChanged += new System.Windows.SizeChangedEventHandler(DialogHeightChanged);
        }
        protected override void HidePallete()
        {
            RevitCommand.HideDockPane(false, true);
        }
        /// <summary>
        /// Resize control on dialog height change
        /// </summary>
        private void DialogHeightChanged(object sender, EventArgs e)
        {
            modifyFacadeControl?.ChangeGridHeight(ActualHeight);
            modifyAmenityControl?.ChangeGridHeight(ActualHeight);
            // Window and room grids also take a second value, 300 and 500 respectively, besides
            // the dialog height.
            modifyWindowControl?.ChangeGridHeight(ActualHeight, 300d);
            modifyRoomControl?.ChangeGridHeight(ActualHeight, 500d);
        }
        protected override UserControl GetModifyWindowUserControl()
        {
            modifyWindowControl = new ModifyWindowCtrl(uiBase, new ModifyWindowRevitVM(uiBase), _progressBarVM);
            return modifyWindowControl;
        }
        protected override UserControl GetModifyRoomUserControl()
        {
            modifyRoomControl = new ModifyRoomCtrl(uiBase, new ModifyRoomRevitVM(uiBase), _progressBarVM);
            return modifyRoomControl;
        }
        protected override UserControl GetModifyAmenityUserControl()
        {
            modifyAmenityControl = new ModifyAmenityCtrl(uiBase, new ModifyAmenityRevitVM(uiBase), _progressBarVM);
            return modifyAmenityControl;
        }
        protected override UserControl GetModifyFacadeUserControl()
        {
            // Unlike the other three, the facade control is built without a view model; its view
            // model, which takes the progress bar view model, is attached afterwards through
            // LoadVM.
            modifyFacadeControl = new ModifyFacadeCtrl(uiBase);
            modifyFacadeControl.LoadVM(new ModifyFacadeRevitVM(uiBase, _progressBarVM));
            return modifyFacadeControl;
        }
        /// <summary>
        /// Refresh param list when shared params are updated
        /// </summary>
        protected override void RefreshParameterList(BridaNex.Helper.EntityType entityType, ParameterMapName parameterMapName)
        {
            // Facade and any other entity type reach default and return unchanged. The three
            // handled cases call their control without a null check, so they require that control
            // to have been created already.
            switch (entityType)
            {
                default:
                    return;
                case EntityType.Window:
                    modifyWindowControl.RefreshParameterList(parameterMapName);
                    break;
                case EntityType.Room:
                    modifyRoomControl.RefreshParameterList(parameterMapName);
                    break;
                case EntityType.Amenity:
                    modifyAmenityControl.RefreshParameterList(parameterMapName);
                    break;
            }
        }

        public void PaletteHidden(object sender, EventArgs args)
        {
            // SaveState runs before UnHighLight, so an exception from SaveState also skips
            // UnHighLight. Any exception is logged by message only and not rethrown.
            try
            {
                modifyFacadeControl?.SaveState();
                uiBase.EntityBll.UnHighLight();
            }
            catch (Exception e)
            {
                Logger.Log(e.Message);
            }
        }
    }
}
