// Missing from the shipped files: the building outline chooser of the register-by-model page,
// written from its caller (RegisterByModelAcad: new SelectPolylines(buildingInfos), ShowDialog()
// repeated while it answers Retry, BuildingInfos read back when it answers Yes).
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZENVELOR.Info;

namespace ZENVELOR.CommonForms
{
    /// <summary>
    /// Lists the building outlines found with their building and starting floor names; the ticked
    /// ones are registered. OK answers Yes, Select All / None answer Retry (the list reopens with the
    /// new ticks), Cancel keeps the earlier choice.
    /// </summary>
    public class SelectPolylines : Form
    {
        private readonly CheckedListBox listBox = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

        public List<BuildingInfo> BuildingInfos { get; }

        public SelectPolylines(List<BuildingInfo> buildingInfos)
        {
            BuildingInfos = buildingInfos;
            Name = "SelectPolylines";
            Text = "Select Building Polylines";
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
            AddButton(buttons, "OK", DialogResult.Yes, () => { for (int i = 0; i < BuildingInfos.Count; i++) BuildingInfos[i].IsSelected = listBox.GetItemChecked(i); });
            AddButton(buttons, "Select All", DialogResult.Retry, () => BuildingInfos.ForEach(bi => bi.IsSelected = true));
            AddButton(buttons, "Select None", DialogResult.Retry, () => BuildingInfos.ForEach(bi => bi.IsSelected = false));
            AddButton(buttons, "Cancel", DialogResult.Cancel, null);
            Controls.Add(listBox);
            Controls.Add(buttons);
            Shown += (s, e) => Fill();
        }

        private void AddButton(FlowLayoutPanel panel, string text, DialogResult result, System.Action onClick)
        {
            var button = new Button { Text = text, DialogResult = result };
            if (onClick != null)
                button.Click += (s, e) => onClick();
            panel.Controls.Add(button);
        }

        private void Fill()
        {
            listBox.Items.Clear();
            foreach (var bi in BuildingInfos)
                listBox.Items.Add($"{bi.BuildingName} ({bi.StartingFloorName}) {bi.BuildingFace?.Id?.HandleId}", bi.IsSelected);
        }
    }
}
