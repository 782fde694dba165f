/*
 * Displays a collection of regulation entries with a selected index, and lets the button on a
 * calculation request that the calculation be added or removed. Both click handlers follow the
 * same path: they take the button that raised the click, copy its Tag into SelectedData, and then
 * raise AddClick or RemoveClick. Because SelectedData is written before the event is raised,
 * handlers of either event can read the clicked calculation from SelectedData. Both events use
 * direct routing, so only handlers attached to this control receive them.
 */
using ZENVELORHelper.WPFCustomControls;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace ZENVELOR.WPFControls
{
    /// <summary>
    /// Interaction logic for RegCalc.xaml.
    /// </summary>
    public partial class RegCalc : UserControl
    {
        #region Dependency Property

        /// <summary>
        /// Dependency property for AddClick.
        /// </summary>
        public static readonly RoutedEvent AddClickEvent = EventManager.RegisterRoutedEvent(nameof(AddClick), RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(RegCalc));

        /// <summary>
        /// Dependency property for RemoveClick.
        /// </summary>
        public static readonly RoutedEvent RemoveClickEvent = EventManager.RegisterRoutedEvent(nameof(RemoveClick), RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(RegCalc));

        /// <summary>
        /// DependencyProperty for item source.
        /// </summary>
        public static readonly DependencyProperty SourceDataPorperty = DependencyProperty.Register("SourceData",
                                                                                                    typeof(ObservableCollection<BridaNex.RegulationInfo>),
                                                                                                    typeof(RegCalc));

        /// <summary>
        /// DependencyProperty for tab selection.
        /// </summary>
        public static readonly DependencyProperty SelectedRegulationProperty = DependencyProperty.Register("SelectedRegulation",
                                                                                                    typeof(int),
                                                                                                    typeof(RegCalc),
                                                                                                    new PropertyMetadata(0));

        /// <summary>
        /// DependencyProperty for the selected calculation.
        /// </summary>
        public static readonly DependencyProperty SelectedDataProperty = DependencyProperty.Register("SelectedData",
                                                                                                    typeof(BridaNex.CalculationInfo),
                                                                                                    typeof(RegCalc));

        #endregion

        #region Events

        /// <summary>
        /// Routed event for the Add Click.
        /// </summary>
        public event RoutedEventHandler AddClick
        {
            add { AddHandler(AddClickEvent, value); }
            remove { RemoveHandler(AddClickEvent, value); }
        }

        /// <summary>
        /// Routed event for the Remove Click.
        /// </summary>
        public event RoutedEventHandler RemoveClick
        {
            add { AddHandler(RemoveClickEvent, value); }
            remove { RemoveHandler(RemoveClickEvent, value); }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Property for ItemSource.
        /// </summary>
        public ObservableCollection<BridaNex.RegulationInfo> SourceData
        {
            // SourceData has no registered default, so the getter returns null until a collection
            // is assigned or bound.
            get { return (ObservableCollection<BridaNex.RegulationInfo>)GetValue(SourceDataPorperty); }
            set { SetValue(SourceDataPorperty, value); }
        }

        /// <summary>
        /// Property for SelectedTab.
        /// </summary>
        public int SelectedRegulation
        {
            // Unlike SourceData and SelectedData, which start as null, this int property starts at
            // 0 through its metadata.
            get { return (int)GetValue(SelectedRegulationProperty); }
            set { SetValue(SelectedRegulationProperty, value); }
        }

        /// <summary>
        /// Property for SelectedData.
        /// </summary>
        public BridaNex.CalculationInfo SelectedData
        {
            // The click handlers write this just before raising AddClick or RemoveClick, so it
            // holds the most recently clicked calculation, though a binding or outside setter can
            // also change it.
            get { return (BridaNex.CalculationInfo)GetValue(SelectedDataProperty); }
            set { SetValue(SelectedDataProperty, value); }
        }

        #endregion

        public RegCalc()
        { InitializeComponent(); }

        #region Event Handling

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // A null sender or null args exits without touching SelectedData or raising AddClick.
            if (sender == null || e == null)
            { return; }

            // Only SELLARIOButton sources are expected, because the template wires only those
            // buttons to this handler.
            var btn = e.Source as SELLARIOButton;
            // A button with no Tag is ignored, so no event is raised for it.
            if (btn.Tag == null)
            { return; }

            // If the Tag holds something other than a CalculationInfo, the as-cast yields null,
            // SelectedData becomes null and AddClick is still raised.
            SelectedData = btn.Tag as BridaNex.CalculationInfo;
            // This is raised after SelectedData is set, and swapping the two steps would let
            // handlers see the previous selection.
            var newEventArgs = new RoutedEventArgs(AddClickEvent);
            RaiseEvent(newEventArgs);
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            if (sender == null || e == null)
            { return; }

            // The steps are the same as in Add_Click and differ only in the event raised, so keep
            // the two handlers in step when changing either one.
            var btn = e.Source as SELLARIOButton;
            if (btn.Tag == null)
            { return; }

            SelectedData = btn.Tag as BridaNex.CalculationInfo;
            // RemoveClick handlers find the calculation to remove in SelectedData, which was set
            // on the line above.
            var newEventArgs = new RoutedEventArgs(RemoveClickEvent);
            RaiseEvent(newEventArgs);
        }

        #endregion
    }
}
