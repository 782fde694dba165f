/*
 * Holds plain data for building selection and for category filters. FilterInfo keeps named items
 * under a category and order index and counts repeated names in one entry. It reports the selected
 * names and whether every item is selected.
 */
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZENVELOR.Info
{
    public class BuildingInfo
    {
        public bool IsSelected { get; set; }
        public string BuildingName { get; set; }
        public string StartingFloorName { get; set; }
        public Face BuildingFace { get; set; }
        public Block BuildingDetailBlock { get; set; }
        public Face BuildingFaceCW { get; set; }
    }
    public class FilterItem
    {
        public string Name;
        public bool IsSelected;
        public int Count;
        public FilterItem(string name, int count, bool isSelected)
        {
            this.Name = name;
            this.Count = count;
            this.IsSelected = isSelected;
        }
    }
    public class FilterInfo
    {
        public int OrderIndex;
        public string Category;
        public List<FilterItem> FilterItems = new List<FilterItem>();

        public List<string> FilteredItemNames
        {
            get
            {
                // Names are returned in the order the items were added.
                return FilterItems.Where(item => item.IsSelected == true).Select(item => item.Name).ToList();
            }
        }
        public bool FilterNotApplied
        {
            get
            {
                // With no items this is true as well, because All over an empty list returns true.
                return FilterItems.All(item => item.IsSelected == true);
            }
        }

        public FilterInfo(int orderIndex, string category)
        {
            this.OrderIndex = orderIndex;
            this.Category = category;
        }
        /// <summary>
        /// The first call for a name stores it with a count of 1 and the given selection; later
        /// calls only raise the count and ignore isSelected.
        /// </summary>
        public void AddFilterItem(string name, bool isSelected = true)
        {
            FilterItem existingItem = FilterItems.Where(item => item.Name == name).FirstOrDefault();
            if (existingItem == null)
            {
                FilterItems.Add(new FilterItem(name, 1, isSelected));
            }
            else
            {
                ++existingItem.Count;
            }
        }
        /// <summary>
        /// An item whose name already exists is dropped entirely, and its Count is not added to the
        /// existing entry.
        /// </summary>
        public void AddFilterItem(FilterItem fi)
        {
            FilterItem existingItem = FilterItems.Where(item => item.Name == fi.Name).FirstOrDefault();
            if (existingItem == null)
            {
                FilterItems.Add(fi);
            }
        }
    }

}
