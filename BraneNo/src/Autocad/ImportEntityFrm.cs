/*
 * Imports rooms and windows from a protobuf .ent file and lets the user adjust registered windows
 * on chosen layers. Browsing deserializes the file, shows the counts for confirmation, and then
 * import runs. Import inserts every window before any room, all on one transaction, recording each
 * registered window's new face id under its serialized id so room windows can be relinked before
 * the rooms are registered. Loading the form fills the layer list that the adjust button reads
 * from its checked items.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer;
using SerializationHelper;
using BridaNex;
using DrasaVan.BusinessLayer.RegisterBlls;

using DrasaVan.DataAccessLayer.Framework;

namespace BraneNo.Autocad
{
    public partial class ImportEntityFrm : ZENVELOR.CommonForms.BaseFrm
    {
        public ImportEntityFrm()
        {
            InitializeComponent();
        }

        private void btn_browse_Click(object sender, EventArgs e)
        {
            OpenFileDialog fdlg = new OpenFileDialog
            {
                Title = "Import Revit Rooms and Windows",
                InitialDirectory = uiBase.EntityBll.DocumentJobFolder,
                Multiselect = true,
                CheckFileExists = true,
                CheckPathExists = true,
                DefaultExt = "MBS Entity File|*.ent",
                Filter = "MBS Entity File|*.ent",
            };
            if (fdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var file = this.LoadRooms(fdlg.FileName);
                // Null or empty lists show as 0, and Cancel leaves the data untouched.
                if (MessageBox.Show(string.Format("Number of Rooms = {0}{1}" +
                    "Number of Windows = {2},{1}{1}" +
                    "Press Ok to import entities." +
                    "", file.Item1.HasElement() ? file.Item1.Count : 0, Environment.NewLine,
                     file.Item2.HasElement() ? file.Item2.Count : 0),
                    "import entity", MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK)
                {
                    import(file.Item1, file.Item2);
                }
            }
        }

        /// <summary>
        /// The lists come back exactly as deserialized and may be null; the count message and
        /// import both allow for that.
        /// </summary>
        private Tuple<List<Room>, List<Window>> LoadRooms(string filename)
        {
            ServiceDetails content = ProtoBufHelper.DeSerialize<ServiceDetails>(filename);

            return new Tuple<List<Room>, List<Window>>(content.Rooms, content.Windows);
        }

        private List<Window> LoadWindows(string filename)
        {
            List<Window> content = ProtoBufHelper.DeSerialize<List<Window>>(filename);

            // An empty or null list gives null, not an empty list.
            if (content.HasNoElement()) return null;
            return content;
        }

        private void import(List<Room> rooms, List<Window> wins)
        {
            // This return comes before the try block, so the summary label in finally is not
            // updated.
            if (rooms.HasNoElement() && wins.HasNoElement())
            {
                MessageBox.Show("No room or window found.");
                return;
            }

            // Every face insert and register call gets this connection, so all imports share one
            // transaction.
            var conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
            int winImport = 0;
            int roomImport = 0;
            try
            {
                conn.StartTransaction();
                var winBuilder = WindowRegisterBll.GetInstance();
                // Dictionary.Add throws on a repeated serialized id; the per-window catch then
                // reports it, and that window is not counted although it was already added.
                var dicWinId = new Dictionary<long, ID>();

                foreach (var win in wins ?? new List<Window>())
                {
                    // A failure here is reported and the loop moves on to the next window.
                    try
                    {
                        win.Face.Closed = true;
                        win.Face.JoinEnds();
                        win.Face.Id = uiBase.EntityBll.InsertFace(win.Face, conn);
                        if (winBuilder.Add(win, true, conn))
                        {
                            dicWinId.Add(win.Id.SerializableId, win.Face.Id);
                            winImport++;
                            // add windows to rooms using the serialiazbleId
                        }
                    }
                    catch (Exception ex)
                    {
                        uiBase.EntityBll.DisplayMessage(ex.Message + Environment.NewLine);
                    }
                }

                // add the rooms

                if (rooms.HasElement())
                {
                    RoomRegisterBll regBuilder = RoomRegisterBll.GetInstance();
                    // The first vertex of the first room's face is passed for every room.
                    var endPt = rooms[0].Face.Vertecies[0];
                    foreach (var room in rooms)
                    {
                        try
                        {
                            // Skipped rooms still count toward the error total in the summary.
                            if (room.Windows.HasNoElement())
                            {
                                uiBase.EntityBll.DisplayMessage(string.Format("{0} has no windows\n", room.UniqueId));
                                continue;
                            }

                            foreach (var win in room.Windows)
                            {
                                // Only windows registered above are relinked: Id and Face.Id both
                                // take the new face id; others keep their serialized id.
                                if (dicWinId.ContainsKey(win.Id.SerializableId))
                                {
                                    win.Id = win.Face.Id = dicWinId[win.Id.SerializableId];
                                }
                            }
                            room.Face.Closed = true;
                            room.Face.Id = uiBase.EntityBll.InsertFace(room.Face, conn);
                            if (regBuilder.Add(room, endPt, -1, false, conn))
                            {
                                roomImport++;
                            }
                        }
                        catch (Exception ex)
                        {
                            uiBase.EntityBll.DisplayMessage(ex.Message + Environment.NewLine);
                        }
                    }
                }

                // Per-item failures are caught inside the loops, so the commit keeps whatever
                // succeeded; only an exception outside them, such as a null conn, skips it.
                conn.CommitTransaction();
                // finally still runs after this return, so the summary label is set on success and
                // on failure.
                return;
            }
            catch (Exception ex)
            {
                uiBase.EntityBll.DisplayMessage(ex.Message + Environment.NewLine);
            }
            finally
            {
                if (conn != null)
                    conn.Dispose(false);
                // Errors are rooms.Count minus the number imported, and are shown as 0 when the
                // list is null or empty.
                string roomMsg = string.Format("{0} rooms imported. {1} errors", roomImport, rooms.HasElement() ? rooms.Count - roomImport : 0);
                // For example, 10 windows in the file with 8 imported shows "8 windows imported. 2
                // errors".
                string winMsg = string.Format("{0} windows imported. {1} errors", winImport, wins.HasElement() ? wins.Count - winImport : 0);
                lbl_roomsCount.Text = roomMsg + Environment.NewLine + Environment.NewLine + winMsg;
            }
        }

        /// <summary>
        /// Turns the registered windows on the chosen Revit glazing layers to face away from their
        /// rooms (Revit glazings come in facing inwards). Missing from the shipped files: written
        /// from the button and the layer list it goes with.
        /// </summary>
        private void btn_AdjustGlazings_Click(object sender, EventArgs e)
        {
            // Checked items become layer names through ToString; the set drops duplicates.
            var layers = new HashSet<string>();
            foreach (var item in checkedListBox1.CheckedItems)
                layers.Add(item.ToString());
            // A window is kept only when its face layer name matches a checked name exactly.
            var wins = uiBase.WindowBll.GetAll().FindAll(w => layers.Contains(w.Face.LayerName));
            if (wins.HasNoElement())
            {
                MessageBox.Show("No registered window found on the selected layers.");
                return;
            }
            // The label shows the adjusted count when SpinWindows returns true and a failure
            // message otherwise.
            lbl_roomsCount.Text = uiBase.WindowBll.SpinWindows(wins) ? $"{wins.Count} windows adjusted." : "Failed to adjust the windows.";
        }

        private void ImportEntityFrm_Load(object sender, EventArgs e)
        {
            // Each layer name is added unchecked in the order returned, so the adjust button finds
            // no windows until a layer is ticked.
            Initialize();
            uiBase.EntityBll.GetAllLayerNames().ForEach(lyr =>
            {
                checkedListBox1.Items.Add(lyr);
            });
        }
    }
}
