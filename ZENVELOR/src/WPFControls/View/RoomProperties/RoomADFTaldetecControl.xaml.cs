using DrasaVan.DataAccessLayer.Framework;
using ZENVELOR.WPFControls.ViewModel.RoomProperties;

namespace ZENVELOR.WPFControls.View
{
    /// <summary>
    /// Edits the values of RoomADFTaldetecVM for the modify room dialog.
    /// </summary>
    public partial class RoomADFTaldetecControl : System.Windows.Controls.UserControl
    {
        private readonly RoomADFTaldetecVM viewModel;

        public RoomADFTaldetecControl(Room room)
        {
            InitializeComponent();
            viewModel = new RoomADFTaldetecVM(room);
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

        /// <summary>
        /// Puts a room type's target value into the ADF target.
        /// </summary>
        public void UpdateTargetAdf(double targetAdf)
        {
            viewModel.TargetADF = ZENVELORHelper.UIHelper.WrapNumberToText(targetAdf, 2);
        }
    }
}
