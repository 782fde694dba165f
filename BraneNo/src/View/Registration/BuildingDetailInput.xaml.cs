/*
 * Dialog that asks for a building name and a floor name. Callers add floor names through
 * AddFloorName before showing it, and OK or Cancel set DialogResult, which closes a window opened
 * with ShowDialog and returns that value.
 */
using System.Windows;
using System.Windows.Controls;

namespace BraneNo.View.Registration
{
    public partial class BuildingDetailInput : Window
    {
        public string BuildingName => this.textBoxBuildingName.Text;

        public string FloorName => this.comboBoxFloorName.Text;

        public BuildingDetailInput() {
            this.InitializeComponent(); 
        }

        public void AddFloorName(string floorName) {
            this.comboBoxFloorName.Items.Add(floorName); 
        }

        public void button_DialogOk_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = new bool?(true); 
        }

        public void button_DialogCancel_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = new bool?(false); 
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // Preselects the first added floor name, so FloorName is not empty if OK is pressed at
            // once.
            this.comboBoxFloorName.SelectedIndex = 0; 
        }
    }
}
