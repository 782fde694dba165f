using System;
using System.IO;
using System.Windows.Forms;
using SelectionMode = ZENVELOR.GetEntity.SelectionMode;
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using Xunit;
using ZENVELOR.CommonForms;
using ZENVELOR.GetEntity;
using ZENVELOR.Info;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELOR.WriteResults;
using static BridaNex.Helper;

namespace ZENVELOR.Tests
{
    // The rules the register, modify, calculation and settings jobs of the common UI rest on.
    public class ZENVELORTests
    {
        [Fact]
        public void Only_the_group_name_select_prepares_the_preloaded_entities()
        {
            var entity = GetEntityBase.GetInstance(CalculationType.VSC);
            Assert.Equal(SelectionMode.SelectedObjects, entity.GetSelectionMode("Select"));
            Assert.Equal(SelectionMode.AllObjects, entity.GetSelectionMode("WG_North"));
            // The calculation classes read the two modes under their other names.
            Assert.Equal(SelectionMode.All, entity.GetSelectionMode("select"));
            Assert.Equal(SelectionMode.ALL, entity.GetSelectionMode("RG_ALL"));
            Assert.Throws<Exception>(() => entity.GetSelectionMode(null));
        }

        [Fact]
        public void Layer_settings_view_model_saves_the_group_layers_and_they_load_back()
        {
            LayerGroupSettings.FileDir = Path.Combine(Path.GetTempPath(), "zenvelor_tests_" + Guid.NewGuid().ToString("N"));
            LayerGroupSettings.Instance = null;
            var vm = new LayerSettingsViewModel(null, "ProposedGroupLayer", "Proposed Group Layer Setting");
            Assert.Equal(new[] { "3D_PROPOSED_BUILDINGS" }, vm.Layers);
            vm.AddLayer(" WALLS ");
            vm.AddLayer("WALLS");
            vm.AddLayer(" ");
            vm.SelectedLayer = "3D_PROPOSED_BUILDINGS";
            vm.RemoveSelectedLayer();
            vm.Save();

            LayerGroupSettings.Instance = null;
            Assert.Equal(new[] { "WALLS" }, LayerGroupSettings.Instance.GetLayersForGroup("ProposedGroupLayer"));
        }

        [Fact]
        public void Default_result_state_reads_the_existing_group_from_slot_0_and_carries_the_perimeter_offset()
        {
            var state = new WriteResultsStateDefault();
            var details = new ServiceDetails { GridpointMinDistFromRoomPerimeter = 0.5 };
            state.InitCalcState(details, GROUPS.EXISTING, "", 0);
            Assert.Equal(0, state.State.ResultIndex);
            Assert.Equal(0.5, ((Tuple<double>)state.State.Options).Item1);
            state.InitCalcState(details, GROUPS.PROPOSED, "", 0);
            Assert.Equal(1, state.State.ResultIndex);
            Assert.Equal("0.13", state.ResultToText(new[] { 9, 0.126 }, 1));
        }

        [Fact]
        public void A_message_turned_off_by_the_user_is_not_shown_again()
        {
            Settings.Instance.MessageSection.DisplayMessages[MessageSection.Functions.Report_MissingNamesFromList] = false;
            // Would block on a dialog if it were shown.
            Assert.Equal(DialogResult.OK, MessageFrm.Show("names missing", "Report", MessageBoxButtons.OK, MessageSection.Functions.Report_MissingNamesFromList));
        }

        [Fact]
        public void Filter_categories_start_unfiltered_and_filter_on_the_names_left_checked()
        {
            var floors = new FilterInfo(1, "Floor");
            floors.AddFilterItem("L1");
            floors.AddFilterItem("L2");
            floors.AddFilterItem("L1");
            Assert.True(floors.FilterNotApplied);
            Assert.Equal(2, floors.FilterItems[0].Count);
            floors.FilterItems[0].IsSelected = false;
            Assert.False(floors.FilterNotApplied);
            Assert.Equal(new[] { "L2" }, floors.FilteredItemNames);
        }
    }
}
