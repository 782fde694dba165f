using DrasaVan.DataAccessLayer.Framework;
using ZENVELOR.WPFControls.ViewModel.RoomProperties;

namespace ZENVELOR.WPFControls.View
{
    /// <summary>
    /// Edits the values of RoomWorkingPlaneVM for the modify room dialog.
    /// </summary>
    public partial class RoomWorkingPlaneControl : System.Windows.Controls.UserControl
    {
        private readonly RoomWorkingPlaneVM viewModel;

        public RoomWorkingPlaneControl(Room room)
        {
            InitializeComponent();
            viewModel = new RoomWorkingPlaneVM(room);
            DataContext = viewModel;
        }

        /// <summary>
        /// Shows currentRoom's values; with a reference room, values that differ show as varying.
        /// </summary>
        public void SetDetail(Room currentRoom, Room referenceRoom = null)
        {
            viewModel.SetDetail(currentRoom, referenceRoom);
        }

        public void GetDetail(Room room)
        {
            viewModel.GetDetail(room);
        }

        public void SetDDWph(double ddWph)
        {
            viewModel.SetDDWph(ddWph);
        }
    }
}
