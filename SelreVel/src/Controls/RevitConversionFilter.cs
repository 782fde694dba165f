/*
 * Lists a project's model categories as a checklist where the user marks the ones to exclude, and
 * returns those marks combined with a hidden set of other exclusions. LoadCategories sorts the
 * entity layer names, sends model categories to the list and everything else to the hidden set,
 * and checks the saved exclusions first. GetCategoriesToExclude joins the checked items with the
 * hidden set and can also write the checked items back to the project settings. The toggle
 * button's Tag, "Clear" or "Select", records what the next click does.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SelreVel.Controls
{
    public partial class RevitConversionFilter : UserControl
    {
        /// <summary>
        /// Holds the categories that never appear in the list but are always part of the
        /// GetCategoriesToExclude result; matching ignores case, and entries build up if
        /// LoadCategories runs more than once.
        /// </summary>
        private HashSet<string> otherCategoriesToExclude = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

        public RevitConversionFilter()
        {
            InitializeComponent();
        }

        private void RevitConversionFilter_Load(object sender, EventArgs e)
        {

        }

        public void LoadCategories(DrasaVan.BusinessLayer.EntityBll entityBll)
        {
            List<string> entityNames = entityBll.GetAllLayerNames();          
            entityNames.Sort();

            HashSet<string> modelCategories = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

            foreach (string item in entityNames)
            {
                // Each name is read as category#kind: only a kind of "Model" (any case) goes to
                // the list, so "Walls#Model" is listed as "Walls", while any other kind goes to
                // the hidden set.
                var itemName = item.Split('#');
                string categoryName = itemName[0];

                if (itemName[1].Equals("Model", System.StringComparison.OrdinalIgnoreCase))
                {
                    modelCategories.Add(categoryName);
                }
                else
                {
                    otherCategoriesToExclude.Add(categoryName);
                }
            }

            // Rooms leaves the list even when it is a model category, and these fixed names are
            // always excluded; this runs before the empty check below, so it applies even when
            // nothing gets listed.
            modelCategories.Remove("Rooms");
            otherCategoriesToExclude.Add("Rooms");
            otherCategoriesToExclude.Add("<Room Separation>");
            otherCategoriesToExclude.Add("Survey Point");
            otherCategoriesToExclude.Add("Project Base Point");
            otherCategoriesToExclude.Add("Legend Families");

            if (modelCategories.Count == 0)
            {
                return;
            }

            int checkedCount = 0;
            // Saved names still present are added and checked first, then removed from
            // modelCategories so the loop below does not add them a second time; saved names no
            // longer present are skipped.
            List<string> savedExclusions = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.ConversionExclusionTypes;

            if (savedExclusions != null)
            {
                foreach (string savedName in savedExclusions)
                {
                    if (modelCategories.Contains(savedName))
                    {
                        int index = checkedListBox_Categories.Items.Add(savedName);
                        checkedListBox_Categories.SetItemChecked(index, true);
                        modelCategories.Remove(savedName);
                        checkedCount++;
                    }
                }
            }

            foreach (string categoryName in modelCategories)
            {
                checkedListBox_Categories.Items.Add(categoryName);
            }

            // The designer starts the button as "Clear All", so with nothing checked it switches
            // to "Select All".
            if (checkedCount == 0)
            {
                button_ToggleSelection.Tag = "Select";
                button_ToggleSelection.Text = "Select All";
            }
        }

        public HashSet<string> GetCategoriesToExclude(bool saveChanges = false)
        {
            HashSet<string> hash = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

            foreach (int item in checkedListBox_Categories.CheckedIndices)
            {
                var itemName = checkedListBox_Categories.Items[item].ToString();
                hash.Add(itemName);
            }

            var projectDetails = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance;

            // Only checked item names are saved, never the hidden set; an empty result is stored
            // as the one-item list { "_Empty_" } before Update persists it.
            if (saveChanges && projectDetails.ConversionExclusionTypes != null)
            {
                projectDetails.ConversionExclusionTypes.Clear();

                foreach (string itemName in hash)
                {
                    projectDetails.ConversionExclusionTypes.Add(itemName);
                }

                if (projectDetails.ConversionExclusionTypes.Count == 0)
                {
                    projectDetails.ConversionExclusionTypes = new List<string> { "_Empty_" };
                }

                DrasaVan.BusinessLayer.Settings.ProjectDetails.Update();
            }

            // For example, checked {Walls} and hidden {Grids, Rooms} give {Walls, Grids, Rooms}.
            var categoriesToExclude = new HashSet<string>(hash.Union(otherCategoriesToExclude), System.StringComparer.OrdinalIgnoreCase);

            return categoriesToExclude;
        }

        private void button_ToggleSelection_Click(object sender, EventArgs e)
        {
            // Clearing saves the settings at once, while Select All saves nothing until
            // GetCategoriesToExclude(true) is called.
            if ((string)button_ToggleSelection.Tag == "Clear")
            {
                foreach (int item in checkedListBox_Categories.CheckedIndices)
                {
                    checkedListBox_Categories.SetItemChecked(item, false);
                }

                DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.ConversionExclusionTypes = new List<string> { "_Empty_" };
                DrasaVan.BusinessLayer.Settings.ProjectDetails.Update();

                button_ToggleSelection.Tag = "Select";
                button_ToggleSelection.Text = "Select All";
            }
            else
            {
                for (int i = 0; i < checkedListBox_Categories.Items.Count; i++)
                {
                    checkedListBox_Categories.SetItemChecked(i, true);
                }

                button_ToggleSelection.Tag = "Clear";
                button_ToggleSelection.Text = "Clear All";
            }

            // Removes row highlighting, so only the check marks show state after the toggle.
            checkedListBox_Categories.ClearSelected();
            checkedListBox_Categories.SelectedIndex = -1;
            checkedListBox_Categories.Refresh();
        }
    }
}
