/*
 * Lets the user edit a list of room-type layer names, each with a tick and a colour swatch, keeps
 * that list per document, and turns the ticked rows into drawing layers. On Load the grid is
 * filled from the document's saved list. If that list has no entries, the grid is built from the
 * room types known to RoomBll, with colours taken in turn from a fixed palette. LoadRoomTypeColors
 * and SaveRoomTypeColors convert between grid rows and ColorInfo entries, and both use the same
 * key format. Closing the form writes the grid back to the document file, while the template
 * buttons read and write a second file under the config folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BridaNex;
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.RegisterBlls;
using SerializationHelper;

namespace ZENVELOR.CommonForms
{
	public partial class RoomTypesLayerFrm : Form
	{
		/// <summary>
		/// Positions of the designer's grid columns. The order must match the designer's AddRange
		/// call, because cells are indexed by these values.
		/// </summary>
		private enum GridColumns { Selected, LayerName, LayerColor }
		ZENVELORBase uiBase;
		RoomRegisterBll roomRgstBll;

		/// <summary>
		/// Per-document store, read on Load and written on every close.
		/// </summary>
		string serialisedFilePath;
		/// <summary>
		/// Shared template file, used only by the two template buttons.
		/// </summary>
		string templateFilePath;

		public RoomTypesLayerFrm(ZENVELORBase uiBase)
		{
			InitializeComponent();
			this.uiBase = uiBase;
		}

		public RoomTypesLayerFrm()
		{
			InitializeComponent();
		}

		private void RoomTypesLayerFrm_Load(object sender, EventArgs e)
		{
			roomRgstBll = RoomRegisterBll.GetInstance();
			serialisedFilePath = Path.Combine(uiBase.EntityBll.DocumentSettingsFolder, "RoomTypeLayerColors.UIN");
			templateFilePath = Path.Combine(Helper.GetConfigFolder(), "Model Lists", "RoomTypeLayerColors.UIN");

			List<ColorInfo> roomTypeLayerColors = ProtoBufHelper.DeSerializeX<List<ColorInfo>>(serialisedFilePath);
			// When the stored list has no entries, the grid is built from the room types instead.
			if (roomTypeLayerColors.HasElement())
			{
				LoadRoomTypeColors(roomTypeLayerColors);
			}
			else
			{
				// Twelve fixed colours, reused in turn across the room types.
				List<Color> colorsList = new List<Color> {
					Color.FromArgb(0, 41,165),
					Color.FromArgb(0, 127,255),
					Color.FromArgb(0,165,165),
					Color.FromArgb(255,0,127),
					Color.FromArgb(165,0,82),
					Color.FromArgb(255,0,0),
					Color.FromArgb(255,127,0),
					Color.FromArgb(255,191,0),
					Color.FromArgb(165, 0, 0),
					Color.FromArgb(165, 82, 0),
					Color.FromArgb(165, 165, 0),
					Color.FromArgb(82,165,0),
				};
				List<Bitmap> bitmapList = new List<Bitmap>();

				foreach (var c in colorsList)
				{
					bitmapList.Add(ImageHelper.CreateImage(c, 16, 16));
				}

				for (int i = 0; i < uiBase.RoomBll.RoomTypeIdsSortRef.Keys.Count; i++)
				{
					var roomType = uiBase.RoomBll.RoomTypeIdsSortRef.Keys.ElementAt(i);

					// Wraps round the palette: with twelve colours, the room type at i = 12 gets
					// index 0, the same colour as the first.
					int index = i % bitmapList.Count;

					var image = bitmapList[index];
					var color = colorsList[index];

					// Each row shows the register layer prefix joined to the room type: prefix P
					// and type Office give P_Office. Saving strips the prefix again.
					var temp = $"{roomRgstBll.DefaultRegLayer}_{roomType}";
					int rowIndex = dataGridView1.Rows.Add(false, temp, image);
					(dataGridView1.Rows[rowIndex].Cells[2] as DataGridViewImageCell).ToolTipText = $"RGB: {color.R},{color.G},{color.B}";
				}
			}
		}

		private void RoomTypesLayerFrm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// An empty grid writes nothing, so the previous file stays as it was.
			SaveRoomTypeColors(serialisedFilePath);
		}

		void LoadRoomTypeColors(List<ColorInfo> roomTypeLayerColors)
		{
			// An empty list returns before Clear, so the current rows stay.
			if (roomTypeLayerColors.HasNoElement()) { return; }
			dataGridView1.Rows.Clear();

			foreach (var colorInfo in roomTypeLayerColors)
			{
				var color = Color.FromArgb(colorInfo.ArgbColor);
				var bitmap = ImageHelper.CreateImage(color, 16, 16);

				var isSelected = false;
				var roomLayerName = colorInfo.Key;
				// Keys are stored as state#name, so "true#Office" gives a ticked row for Office. A
				// key with no # keeps the whole key as the name and stays unticked.
				var nameSplit = roomLayerName.Split("#".ToCharArray());

				if (nameSplit.Length > 1)
				{
					isSelected = nameSplit[0] == "true";
					roomLayerName = nameSplit[1];
				}

				// Adds back the prefix that SaveRoomTypeColors removed.
				var temp = $"{roomRgstBll.DefaultRegLayer}_{roomLayerName}";
				int rowIndex = dataGridView1.Rows.Add(isSelected, temp, bitmap);
				(dataGridView1.Rows[rowIndex].Cells[2] as DataGridViewImageCell).ToolTipText = $"RGB: {color.R},{color.G},{color.B}";
			}
		}

		bool SaveRoomTypeColors(string filePath)
		{
			// Builds one ColorInfo per row and returns false without writing when the grid has no
			// rows.
			List<ColorInfo> roomTypeLayerColors = new List<ColorInfo>();
			string prefix = $"{roomRgstBll.DefaultRegLayer}_";

			foreach (DataGridViewRow row in dataGridView1.Rows)
			{
				var isSelected = Convert.ToBoolean(row.Cells[(int)GridColumns.Selected].Value);
				var roomLayerName = row.Cells[(int)GridColumns.LayerName].Value.ToString();
				// The row keeps its colour only in the swatch, so the colour is read back from the
				// bitmap's first pixel.
				var color = (row.Cells[(int)GridColumns.LayerColor].Value as Bitmap).GetPixel(0, 0);

				// Removes the prefix so the stored name is the bare room type, matching what the
				// loading code expects.
				roomLayerName = roomLayerName.Replace(prefix, "");
				roomLayerName = (isSelected ? "true" : "false") + "#" + roomLayerName;
				ColorInfo rtLayer = new ColorInfo(roomLayerName, color);
				roomTypeLayerColors.Add(rtLayer);
			}

			if (roomTypeLayerColors.HasElement())
			{
				Directory.CreateDirectory(uiBase.EntityBll.DocumentSettingsFolder);
				ProtoBufHelper.SerializeX(roomTypeLayerColors, filePath);
				return true;
			}
			return false;
		}

		private void button_ClearSelection_Click(object sender, EventArgs e)
		{
			// The button's caption holds the toggle state. "Select All" ticks every row and flips
			// the caption; the other caption clears every tick.
			bool toSelect = button_ClearSelection.Text == "Select All";

			foreach (var row in dataGridView1.Rows)
			{
				(row as DataGridViewRow).Cells[(int)GridColumns.Selected].Value = toSelect;
			}
			button_ClearSelection.Text = toSelect ? "De-Select All" : "Select All";
		}

		private void button_CreateLayers_Click(object sender, EventArgs e)
		{
			int count = 0;

			foreach (DataGridViewRow row in dataGridView1.Rows)
			{
				var isSelected = Convert.ToBoolean(row.Cells["Selected"].Value);
				if (isSelected)
				{
					var roomLayerName = row.Cells["LayerName"].Value.ToString();
					// The full displayed name, prefix included, becomes the layer name. A layer
					// that already exists only has its colour updated.
					var color = (row.Cells["LayerColor"].Value as Bitmap).GetPixel(0, 0);

					if (uiBase.EntityBll.LayerExist(roomLayerName, null))
					{
						uiBase.EntityBll.UpdateLayer(roomLayerName, color, false, false, false, false, null);
					}
					else
					{
						uiBase.EntityBll.CreateLayer(roomLayerName, color, false);
					}
					// Counts both new and updated layers, so the message reports every ticked row.
					count++;
				}
			}

			if (count == 0)
			{
				MessageBox.Show("No room type is selected.");
				return;
			}
			MessageBox.Show($"{roomRgstBll.DefaultRegLayer}_Roomtype layer has been created for {count} room types");
		}

		private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			// Header clicks report row -1 and are ignored.
			if (e.RowIndex < 0) { return; }

			DataGridView dataGridView = (DataGridView)sender;

			// The grid and this column are read-only, so the tick is flipped here by hand rather
			// than by the grid's own editing.
			if (e.ColumnIndex == (int)GridColumns.Selected && dataGridView.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn)
			{
				DataGridViewCheckBoxCell currentCell = (DataGridViewCheckBoxCell)dataGridView.CurrentCell;

				if (currentCell.Value == null)
					currentCell.Value = false;
				else
					currentCell.Value = !(bool)currentCell.Value;
			}
			else if (e.ColumnIndex == (int)GridColumns.LayerColor && dataGridView.Columns[e.ColumnIndex] is DataGridViewImageColumn)
			{
				Bitmap currentBitmap = dataGridView.CurrentCell.Value as Bitmap;
				// Seeds the colour dialog with the swatch's current colour, or with Color.Empty's
				// value when the cell holds no bitmap.
				var currArgb = Color.Empty.ToArgb();

				if (currentBitmap != null) { currArgb = currentBitmap.GetPixel(0, 0).ToArgb(); }

				Color pickedColor = uiBase.GetColorByDialog(currArgb);
				// A result equal to Color.Empty leaves the swatch unchanged. Any other result
				// replaces the swatch with a new 16×16 image and an RGB tooltip.
				if (pickedColor != Color.Empty)
				{
					dataGridView.CurrentCell.Value = ImageHelper.CreateImage(pickedColor, 16, 16);
					dataGridView.CurrentCell.ToolTipText = $"RGB: {pickedColor.R},{pickedColor.G},{pickedColor.B}";
				}
			}
		}

		private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Handling this event stops the grid from showing its default error dialog for bad
			// cell values.
			e.Cancel = true;
		}

		private void button_DeleteUnSelectedLayers_Click(object sender, EventArgs e)
		{
			List<int> rowIndexes = new List<int>();
			// Collects the indexes of unticked rows. Only those rows are removed, and only from
			// the grid; the file changes when the form closes.
			for (int i = 0; i < dataGridView1.Rows.Count; i++)
			{
				var isSelected = Convert.ToBoolean(dataGridView1.Rows[i].Cells["Selected"].Value);

				if (isSelected == false)
				{
					rowIndexes.Add(i);
				}
			}

			if (rowIndexes.Count > 0)
			{
				//when we have to delete mentioned indexes from list, 
				//delete the last row first so that the indexes of other rows dont change
				rowIndexes = rowIndexes.OrderByDescending(n => n).ToList();

				if (MessageBox.Show($"Please Press Ok to delete {rowIndexes.Count} Room types." + "\nChanges will be saved when the dialog is closed.", "Delete Room Types?", MessageBoxButtons.OKCancel) == DialogResult.OK)
				{
					foreach (int rowIndex in rowIndexes)
					{
						dataGridView1.Rows.RemoveAt(rowIndex);
					}
				}
				return;
			}
			MessageBox.Show("Please UnSelect Room types to delete them.");
		}

		private void button_SaveAsTemplate_Click(object sender, EventArgs e)
		{
			// Only a non-empty grid is written, so an empty grid shows no message.
			if (SaveRoomTypeColors(templateFilePath))
			{
				MessageBox.Show("Room type layer settings saved as template.");
			}
		}

		private void button_LoadFromTemplate_Click(object sender, EventArgs e)
		{
			List<ColorInfo> roomTypeLayerColors = ProtoBufHelper.DeSerializeX<List<ColorInfo>>(templateFilePath);
			// A template with no entries leaves the grid as it is.
			if (roomTypeLayerColors.HasNoElement())
			{
				MessageBox.Show("No stored room type layer information found");
				return;
			}
			LoadRoomTypeColors(roomTypeLayerColors);
		}
	}
}
