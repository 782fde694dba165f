/*
 * Hosts the register tabs inside Revit by overriding the base dialog's factory methods to build
 * the window, room, amenity and facade controls and keeping a reference to each. Later events
 * reuse those references: a size change pushes the dialog height into the window, room and amenity
 * grids, and parameter refreshes are routed by entity type. A dialog reset clears the window and
 * room controls. When the palette is hidden, saved control state is followed by three
 * group-creation requests raised through RevitContextHandler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using static BridaNex.Helper;
using ZENVELOR.CommonForms.View;
using ZENVELOR.UIBase;
using SelreVel.Events;
using SelreVel.Revit;
using static SelreVel.UIBase.RevitUI;

namespace SelreVel.View
{
    public class RegisterDialogRevit : RegisterDialogBase
    {
        /// <summary>
        /// These stay null until the matching factory override runs, which is why the handlers
        /// below use null-conditional calls.
        /// </summary>
        private RegisterWindowRevit registerWindowControl;
        private RegisterRoomRevit registerRoomControl;
        private RegisterFacadeCtrl registerFacadeControl;
        private RegisterAmenityRevit registerAmenityControl;

        public RegisterDialogRevit(ZENVELORBase _uiBase)
            : base(_uiBase)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Subscribed after base initialization, so every later resize pushes ActualHeight into
            // the grid controls.
            SizeChanged += DialogHeightChanged;
        }

        protected override void HidePallete() => RevitCommand.HideDockPane(true, false);

        private void DialogHeightChanged(object sender, EventArgs e)
        {
            // Only the three grid-based controls are resized; the facade control has no height
            // call here.
            registerWindowControl?.ChangeGridHeight(ActualHeight);
            registerRoomControl?.ChangeGridHeight(ActualHeight);
            registerAmenityControl?.ChangeGridHeight(ActualHeight);
        }

        protected override UserControl GetRegisterWindowUserControl()
        {
            registerWindowControl = new RegisterWindowRevit(uiBase, _progressBarVM);
            // Applying the current height at creation lets the grid fit before any SizeChanged
            // event fires.
            registerWindowControl.ChangeGridHeight(ActualHeight);
            return registerWindowControl;
        }

        protected override UserControl GetRegisterRoomUserControl()
        {
            registerRoomControl = new RegisterRoomRevit(uiBase, _progressBarVM);
            registerRoomControl.ChangeGridHeight(ActualHeight);
            return registerRoomControl;
        }

        protected override UserControl GetRegisterAmenityUserControl()
        {
            registerAmenityControl = new RegisterAmenityRevit(uiBase, _progressBarVM);
            registerAmenityControl.ChangeGridHeight(ActualHeight);
            return registerAmenityControl;
        }

        protected override UserControl GetResiterFacadeUserControl()
        {
            // The facade control gets its view model through LoadVM instead of its constructor,
            // sharing the same progress bar model as the other tabs.
            registerFacadeControl = new(uiBase);
            registerFacadeControl.LoadVM(new ViewModel.RegisterFacadeRevitVM(uiBase, _progressBarVM));
            return registerFacadeControl;
        }

        /// <summary>
        /// Window, room and amenity lists are forwarded; other entity types are ignored. These
        /// calls have no null checks, so the matching factory must have run first.
        /// </summary>
        protected override void RefreshParameterList(EntityType entityType, ParameterMapName parameterMapName)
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
            }
        }

        public void PaletteHidden(object sender, EventArgs args)
        {
            // Amenity state is not saved here, only window, room and facade.
            registerWindowControl?.SaveState();
            registerRoomControl?.SaveState();
            registerFacadeControl?.SaveState();
            // Each group-creation delegate is raised separately with the argument true.
            RevitContextHandler.Raise(CreateRGAllGroup, true);
            RevitContextHandler.Raise(CreateWGAllGroup, true);
            RevitContextHandler.Raise(CreateAGAllGroup, true);
        }

        protected override void Events_RegisterDialogReset()
        {
            // Amenity and facade controls are left untouched by a reset.
            registerWindowControl?.Reset();
            registerRoomControl?.Reset();
        }
    }
}
