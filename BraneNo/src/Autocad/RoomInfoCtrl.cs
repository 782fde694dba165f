// Missing from the shipped files: the control of the SELLARIOInfo palette, written from its caller
// (AutocadCommand.SELLARIOInfo: constructor taking the UI base, LinkedDocumentFullPath, PaletteGuid,
// PaletteHidden) in the style of the other palettes (register, modify).
using System;
using System.Linq;
using System.Windows.Forms;
using BridaNex;
using ZENVELOR.UIBase;
using static BridaNex.Helper;

namespace BraneNo.Autocad
{
    /// <summary>
    /// Lists the registered rooms of the active drawing with their building, floor, area, windows
    /// and stored results, so the model can be checked before a calculation.
    /// </summary>
    public class RoomInfoCtrl : UserControl
    {
        /// <summary>The drawing the palette shows; empty until it is first filled.</summary>
        public static string LinkedDocumentFullPath = string.Empty;
        public readonly Guid PaletteGuid = new Guid("5b0f7d53-4c1e-4a5e-9e43-2a8f0d6b7c11");
        private readonly ZENVELORBase uiBase;
        private readonly ListView listView = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true };

        public RoomInfoCtrl(ZENVELORBase _uiBase)
        {
            uiBase = _uiBase;
            Name = "RoomInfoCtrl";
            foreach (var column in new[] { "Ref", "Building", "Floor", "Area", "Windows", "Results" })
                listView.Columns.Add(column, 70);
            var refreshButton = new Button { Text = "Refresh", Dock = DockStyle.Top };
            refreshButton.Click += (s, e) => Populate();
            Controls.Add(listView);
            Controls.Add(refreshButton);
            // Filled (and linked to the drawing) when the palette shows it, as the register and modify palettes
            // link on Loaded: SELLARIOInfo first reads the link of the palette already open.
            Load += (s, e) => Populate();
        }

        public void Populate()
        {
            LinkedDocumentFullPath = uiBase.EntityBll.DocumentFilePath;
            listView.Items.Clear();
            var rooms = uiBase.RoomBll.GetAll();
            uiBase.RoomBll.GetWindows(rooms);
            foreach (var room in rooms)
            {
                // A room is loaded with every result slot, -1 where nothing was calculated: only calculated ones are listed.
                var results = room.LitAreas == null ? "" : string.Join(",", room.LitAreas.Where(kv => kv.Value?.Result != null && kv.Value.Result.Any(v => v >= 0)).Select(kv => kv.Key));
                listView.Items.Add(new ListViewItem(new[] { room.Name, room.BuildingName, room.FloorName, room.Face?.Area.ToString("F2"),
                    (room.Windows?.Count ?? 0).ToString(), results }));
            }
        }

        /// <summary>
        /// Hiding the palette keeps its link, as the register and modify palettes keep theirs: SELLARIOInfo in
        /// another drawing then replaces it rather than showing this drawing's rooms there.
        /// </summary>
        public void PaletteHidden(object sender)
        {
        }
    }
}
