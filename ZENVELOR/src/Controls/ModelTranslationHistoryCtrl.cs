/*
 * A WinForms user control that lists the open document's translation history in a read-only grid
 * and can append a new translation point. Populate must run first: it reads the document user data
 * from the entity layer, keeps it in a field and binds the grid to its history list. The Add
 * handler then parses an x,y,z entry, rejects duplicates and points on the other side of the
 * large-coordinate test, appends the point, writes the data back and rebinds the grid. The entry
 * box, its label and the Add button start hidden.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BridaNex;
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer.Framework;

namespace ZENVELOR.Controls
{
	public class ModelTranslationHistoryCtrl : UserControl
	{
		/// <summary>
		/// Set only by the second constructor; Populate and the Add handler both reach the entity
		/// layer through it.
		/// </summary>
		private ZENVELORBase uiBase;
		private ModelUserData modeluserData;
		private IContainer components;
		private DataGridView dataGridView_TransHist;
		private Label label1;
		private BindingSource modelUserDataBindingSource;
		private TextBox txt_point;
		private Label label2;
		private Button btn_add;

		public ModelTranslationHistoryCtrl()
		{
			InitializeComponent();
		}

		public ModelTranslationHistoryCtrl(ZENVELORBase _uiBase)
		{
			InitializeComponent();
			uiBase = _uiBase;
		}

		public void Populate()
		{
			// The field is assigned before the check, so the Add handler can use the data even
			// when LastTranslationPoint is null and the grid is left unbound.
			modeluserData = uiBase.EntityBll.DocumentUserData;
			if (modeluserData == null || modeluserData.LastTranslationPoint == null)
				return;

			dataGridView_TransHist.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
			dataGridView_TransHist.DataSource = modeluserData.TranslationsHistory;
		}

		private void btn_add_Click(object sender, EventArgs e)
		{
			if (modeluserData == null)
			{
				return;
			}
			if (string.IsNullOrWhiteSpace(txt_point.Text))
			{
				MessageBox.Show("Please fill in a comma separated x,y,z coordinates.");
				return;
			}
			// For example, "1.5,2,3" splits into three parts and becomes Point3D(1.5, 2, 3), while
			// "1,2" gives two parts and is rejected.
			var p = txt_point.Text.Split(',');
			if (p.Length != 3)
			{
				MessageBox.Show("Please fill in a comma separated x,y,z coordinates.");
				return;
			}
			var c = new Point3D(double.Parse(p[0]), double.Parse(p[1]), double.Parse(p[2]));
			foreach (var td in modeluserData.TranslationsHistory)
			{
				if (td.TranslationPoint.Equal(c))
				{
					MessageBox.Show("Point alreay exists.");
					return;
				}
			}

			var pt = uiBase.GetTranslationPoint();
			bool p1lc = uiBase.EntityBll.IsPointInLargeCoordinate(c);
			bool p2lc = uiBase.EntityBll.IsPointInLargeCoordinate(pt);
			// The two flags must match. A large-coordinate entry against a large-coordinate
			// current point is added, and a mixed pair shows the message below.
			if ((p2lc && p1lc) || (!p2lc && !p1lc))
			{
				modeluserData.TranslationsHistory.Add(new TranslationDetails(c, Helper.GetFileVersion(), DateTime.Now, true));
				// The changed data is assigned back to the property, and the grid is then rebound
				// from that property.
				uiBase.EntityBll.DocumentUserData = modeluserData;
				dataGridView_TransHist.DataSource = uiBase.EntityBll.DocumentUserData.TranslationsHistory;
			}
			else
			{
				MessageBox.Show("This Model is in large coordinates but the provided coordinates are not.\n\n Please provide coordinates within the boundary of the model.");
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			dataGridView_TransHist = new DataGridView();
			label1 = new Label();
			modelUserDataBindingSource = new BindingSource(components);
			txt_point = new TextBox();
			label2 = new Label();
			btn_add = new Button();
			((ISupportInitialize)dataGridView_TransHist).BeginInit();
			((ISupportInitialize)modelUserDataBindingSource).BeginInit();
			SuspendLayout();
			// dataGridView_TransHist
			dataGridView_TransHist.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
			dataGridView_TransHist.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridView_TransHist.Location = new System.Drawing.Point(3, 46);
			dataGridView_TransHist.Name = "dataGridView_TransHist";
			dataGridView_TransHist.ReadOnly = true;
			dataGridView_TransHist.Size = new System.Drawing.Size(451, 235);
			dataGridView_TransHist.TabIndex = 0;
			// label1
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(3, 18);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(131, 13);
			label1.TabIndex = 1;
			label1.Text = "Model Translations History";
			// modelUserDataBindingSource
			modelUserDataBindingSource.DataSource = typeof(ModelUserData);
			// txt_point
			txt_point.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
			txt_point.Location = new System.Drawing.Point(6, 329);
			txt_point.Name = "txt_point";
			txt_point.Size = new System.Drawing.Size(448, 20);
			txt_point.TabIndex = 2;
			txt_point.Visible = false;
			// label2
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(3, 309);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(207, 13);
			label2.TabIndex = 3;
			label2.Text = "New Translation Point (comma separated):";
			label2.Visible = false;
			// btn_add
			btn_add.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			btn_add.Location = new System.Drawing.Point(368, 371);
			btn_add.Name = "btn_add";
			btn_add.Size = new System.Drawing.Size(86, 23);
			btn_add.TabIndex = 4;
			btn_add.Text = "Add";
			btn_add.UseVisualStyleBackColor = true;
			btn_add.Visible = false;
			btn_add.Click += btn_add_Click;
			// ModelTranslationHistoryCtrl
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(btn_add);
			Controls.Add(label2);
			Controls.Add(txt_point);
			Controls.Add(label1);
			Controls.Add(dataGridView_TransHist);
			Name = "ModelTranslationHistoryCtrl";
			Size = new System.Drawing.Size(457, 412);
			((ISupportInitialize)dataGridView_TransHist).EndInit();
			((ISupportInitialize)modelUserDataBindingSource).EndInit();
			ResumeLayout(false);
			PerformLayout();

		}
	}
}
