/*
 * Supplies the Acad-specific registration controls to the base dialog's factory methods. It keeps
 * a reference to each control so it can forward parameter-list refreshes, saving and resetting to
 * them. The by-model control is wired to a fresh AutocadCommand.WPFRegisterModelEvent, whose
 * JobDone that control handles. When the palette hides, each created control saves its state
 * before the three group-creation calls run; errors while saving or resetting are swallowed.
 */
using BraneNo.View.Registration;
using ZENVELOR.CommonForms.View;
using ZENVELOR.CommonForms.ViewModel;
using BridaNex;
using ZENVELOR.UIBase;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Windows.Controls;
using static BridaNex.Helper;

namespace BraneNo.View
{
    public class RegisterDialogAcad: RegisterDialogBase
    {
        RegisterByModelAcad registerByModelControl;
        RegisterWindowAcad registerWindowControl;
        RegisterRoomAcad registerRoomControl;
        RegisterAmenityAcad registerAmenityControl;
        RegisterFacadeCtrl registerFacadeControl;

        public RegisterDialogAcad(ZENVELOR.UIBase.ZENVELORBase _uiBase) : base(_uiBase)
        {
        }
        protected override void Initialize()
        {
            base.Initialize();
        }
        protected override UserControl GetByModelUserControl()
        {
            // The room and window controls are read as they stand at this call, so they are set
            // only if their factory methods ran before this one.
            registerByModelControl = new RegisterByModelAcad(this.uiBase)
            {
                RegisterRoomControl = registerRoomControl,
                RegisterWinControl = registerWindowControl
            };
            // Each call replaces the static event object, so only the latest by-model control
            // receives JobDone.
            Autocad.AutocadCommand.WPFRegisterModelEvent = new DrasaVan.Notification.Events();
            Autocad.AutocadCommand.WPFRegisterModelEvent.JobDone += registerByModelControl.RegisterModelEvent_JobDone;
            return registerByModelControl;
        }
        protected override UserControl GetRegisterWindowUserControl()
        {
            registerWindowControl = new RegisterWindowAcad(this.uiBase);
            return registerWindowControl;
        }
        protected override UserControl GetRegisterRoomUserControl()
        {
            registerRoomControl = new RegisterRoomAcad(this.uiBase);
            return registerRoomControl;
        }
        protected override UserControl GetRegisterAmenityUserControl()
        {
            registerAmenityControl = new RegisterAmenityAcad(this.uiBase);
            return registerAmenityControl;
        }
        protected override UserControl GetResiterFacadeUserControl()
        {
            registerFacadeControl = new RegisterFacadeCtrl(this.uiBase);
            // The facade control gets its view model here, sharing the base dialog's progress bar
            // view model.
            registerFacadeControl.LoadVM(new RegisterFacadeAcadVM(this.uiBase, this._progressBarVM));
            return registerFacadeControl;
        }
        /// <summary>
        /// Only window, room and amenity lists are forwarded; any other entity type is
        /// ignored.
        /// </summary>
        protected override void RefreshParameterList(EntityType entityType, BridaNex.Helper.ParameterMapName parameterMapName)
        {
            switch (entityType)
            {
                case EntityType.Window:
                    registerWindowControl.RefreshParameterList(parameterMapName);
                    break;
                case EntityType.Room:
                    registerRoomControl.RefreshParameterList(parameterMapName);
                    break;
                case EntityType.Amenity:
                    registerAmenityControl.RefreshParameterList(parameterMapName);
                    break;
                default:
                    break;
            }
        }

        public void PaletteHidden(object sender)
        {
            try
            {
                // Null-conditional calls skip controls not yet created; since one try wraps every
                // step, an exception in any step skips all the steps after it.
                registerWindowControl?.SaveState();
                registerRoomControl?.SaveState();
                registerAmenityControl?.SaveState();
                registerFacadeControl?.SaveState();
                CreateRGAllGroup();
                CreateWGAllGroup();
                CreateAGAllGroup();
            }
            catch (System.Exception)
            {
            }
        }

        protected override void Events_RegisterDialogReset()
        {
            try
            {
                // Only the window, room and amenity controls are reset; the facade control is left
                // as it is.
                registerWindowControl?.Reset();
                registerRoomControl?.Reset();
                registerAmenityControl?.Reset();
            }
            catch (System.Exception)
            {
            }
        }
    }
}
