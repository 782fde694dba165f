using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.ViewModel;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;

namespace ZENVELOR.WPFControls
{
    /// <summary>
    /// Manages selecting preset entitites.
    /// </summary>
    /// <remarks>Covers rooms, <see cref="Amenity"/> &amp; <see cref="Window"/>.</remarks>
    public class PreSelectedEntityVM : ViewModelBase
    {
        /// <summary>
        /// Gets/ sets the <see cref="ZENVELORBase"/>.
        /// </summary>
        public ZENVELORBase UIBase { get; set; }

        /// <summary>
        /// Gets/ sets the <see cref="FilterType"/>.
        /// </summary>
        public FilterType FilterType { get; set; }

        /// <summary>
        /// Gets/ sets the current <see cref="CtrlEnum.PreselectionMode"/>.
        /// </summary>
        public CtrlEnum.PreselectionMode SelectionMode { get; set; }

        /// <summary>
        /// Uses <see cref="FilterType"/> to fetch a list of <see cref="ID"/>'s.
        /// </summary>
        public CommandHandler GetPreSelectedEntityCommand => new CommandHandler(GetPreselected);

        /// <summary>
        /// Unregistered mode asks EntityBll for any filter type; registered mode has lookups only
        /// for Room, Window and Amenity.
        /// </summary>
        private void GetPreselected()
        {
            ID[] ids = null;

            //Registered or Unregistered
            if (SelectionMode == CtrlEnum.PreselectionMode.Unregistered)
            { ids = UIBase.EntityBll.GetPreSelectedEntity(FilterType); }
            else
            {
                //Determine the current mode
                var modes = new Dictionary<FilterType, Func<ID[]>>
                {
                    { FilterType.Room, UIBase.RoomBll.GetPreSelected },
                    { FilterType.Window, UIBase.WindowBll.GetPreSelected },
                    { FilterType.Amenity, UIBase.AmenityBll.GetPreSelected },
                };

                // Any other filter type returns without raising EntitiyReceived, so subscribers
                // get no event at all rather than an empty array.
                if (!modes.TryGetValue(FilterType, out var mode))
                { return; }

                ids = mode.Invoke();
            }

            // The array is passed on as returned, so a null result reaches subscribers as null.
            EntitiyReceived?.Invoke(this, ids);
        }

        /// <summary>
        /// Invoked when a list of <see cref="ID"/>'s have been received.
        /// </summary>
        public event EventHandler<ID[]> EntitiyReceived;
    }
}
