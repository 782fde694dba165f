/*
 * Backs a report preview view. Most properties read and write a ReportPreviewModel and raise
 * change notices, and two commands step the zoom of a FlowDocumentScrollViewer between MinZoom and
 * MaxZoom. Choosing a calculation type rebuilds the group-name list from GroupNamesByCategory,
 * selects its first name and reruns the entity toggle; changing the entity-type index reruns the
 * same toggle. The toggle either shows the group section, or hides it and shows one of three
 * counts read from selectedCalcEntitiesDict under a key built from the selected regulation and
 * calculation. The namespace also holds reusable ICommand classes, including an async command that
 * refuses to start again while it runs and passes errors to an optional handler.
 */
using BridaNex;
using static BridaNex.Helper;
using ZENVELOR.CommonForms.Model;
using ZENVELOR.UIBase;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ZENVELOR.WPFControls.ViewModel
{
    public class ReportPreviewVM : ViewModelBase
    {
        #region private properties

        /// <summary>
        /// Supplies EntityBll, which HighlightEntities uses to clear and set highlights.
        /// </summary>
        private ZENVELORBase uiBase;
        private ReportPreviewModel _model = new ReportPreviewModel();
        /// <summary>
        /// Viewer whose Zoom follows CurrentZoom; it must be assigned before CurrentZoom is set
        /// while the IsPropertyChangedNull guard is false.
        /// </summary>
        public System.Windows.Controls.FlowDocumentScrollViewer FlowDoc { get; set; }
        /// <summary>
        /// Holds entity lists under keys of the form GetEntityKey returns; ToggleEntity shows the
        /// size of the list under the current key, or 0 when that key is absent.
        /// </summary>
        public Dictionary<string, List<ComputableEntity>> selectedCalcEntitiesDict = new Dictionary<string, List<ComputableEntity>>();

        #endregion private properties

        #region Constructor

        public ReportPreviewVM(ZENVELORBase _uiBase)
        {
            uiBase = _uiBase;
        }

        #endregion Constructor

        #region Commands

        /// <summary>
        /// Each read builds a new handler around ZoomOut; the handler can always execute, so the
        /// bound check lives in ZoomOut itself.
        /// </summary>
        public CommandHandler ZoomOutCommand
        {
            get
            {
                return new CommandHandler(ZoomOut);
            }
        }

        public CommandHandler ZoomInCommand
        {
            get
            {
                return new CommandHandler(ZoomIn);
            }
        }

        #endregion Commands

        #region public properties

        public int TotalPage
        {
            get
            {
                return _model.TotalPage;
            }
            set
            {
                _model.TotalPage = value;
                if (!IsPropertyChangedNull)
                {
                    Changed("TotalPage");
                }
            }
        }

        public int CurrrentPage
        {
            get
            {
                return _model.CurrentPage;
            }
            set
            {
                _model.CurrentPage = value;
                if (!IsPropertyChangedNull)
                {
                    Changed("CurrrentPage");
                }
            }
        }

        /// <summary>
        /// Bounds that ZoomIn and ZoomOut check before each one-unit step; setting CurrentZoom
        /// directly does not check them.
        /// </summary>
        public double MaxZoom { get; set; }
        public double MinZoom { get; set; }

        public double CurrentZoom
        {
            get
            {
                return _model.Zoom;
            }
            set
            {
                _model.Zoom = value;
                if (!IsPropertyChangedNull)
                {
                    // The viewer is updated only inside this guard, so when the guard fails only
                    // the model value changes and the view keeps its old zoom.
                    FlowDoc.Zoom = _model.Zoom;
                    Changed("CurrentZoom");
                }
            }
        }

        public int SelectedEntityTypeModeIndex
        {
            get
            {
                return _model.SelectedEntityTypeModeIndex;
            }
            set
            {
                _model.SelectedEntityTypeModeIndex = value;
                // The toggle runs before the notice, so the visibility and count properties
                // already hold their new values when listeners see the index change.
                EntityTypeChange();
                Changed("SelectedEntityTypeModeIndex");
            }
        }

        public Visibility GroupSectionVisibility
        {
            get
            {
                return _model.GroupSectionVisibility;
            }
            set
            {
                _model.GroupSectionVisibility = value;
                if (!IsPropertyChangedNull)
                {
                    Changed("GroupSectionVisibility");
                }
            }
        }

        public Visibility WindowCountVisibility
        {
            get
            {
                return _model.WindowCountVisibility;
            }
            set
            {
                _model.WindowCountVisibility = value;
                Changed("WindowCountVisibility");
            }
        }

        public Visibility RoomCountVisibility
        {
            get
            {
                return _model.RoomCountVisibility;
            }
            set
            {
                _model.RoomCountVisibility = value;
                Changed("RoomCountVisibility");
            }
        }

        public Visibility AmenityCountVisibility
        {
            get
            {
                return _model.AmenityCountVisibility;
            }
            set
            {
                _model.AmenityCountVisibility = value;
                Changed("AmenityCountVisibility");
            }
        }

        public int WindowCount
        {
            get
            {
                return _model.WindowCount;
            }
            set
            {
                _model.WindowCount = value;
                Changed("WindowCount");
            }
        }

        public int RoomCount
        {
            get
            {
                return _model.RoomCount;
            }
            set
            {
                _model.RoomCount = value;
                Changed("RoomCount");
            }
        }

        public int AmenityCount
        {
            get
            {
                return _model.AmenityCount;
            }
            set
            {
                _model.AmenityCount = value;
                Changed("AmenityCount");
            }
        }

        public CalculationType SelectedCalculation
        {
            get
            {
                return _model.SelectedCalculation;
            }
            set
            {
                _model.SelectedCalculation = value;
                // Rebuilding the group list also resets SelectedCalculationTypeGroup to its first
                // entry; no change notice is raised for SelectedCalculation itself.
                CalculationTypeGroup = SetCalculationTypeGroup(value);
                // Runs after the model holds the new type, because ToggleEntity reads
                // SelectedCalculation both for the dictionary key and to pick which count to show.
                ToggleEntity();
            }
        }

        public RegulationInfo SelectedRegulation
        {
            get
            {
                return _model.SelectedRegulation;
            }
            set
            {
                _model.SelectedRegulation = value;
                Changed("SelectedRegulation");
            }
        }

        public List<string> CalculationTypeGroup
        {
            get
            {
                return _model.CalculationTypeGroup;
            }
            set
            {
                _model.CalculationTypeGroup = value;
                Changed("CalculationTypeGroup");
            }
        }

        public string SelectedCalculationTypeGroup
        {
            get
            {
                return _model.SelectedCalculationTypeGroup;
            }
            set
            {
                _model.SelectedCalculationTypeGroup = value;
                Changed("SelectedCalculationTypeGroup");
            }
        }

        public bool ShowPalette
        {
            get
            {
                return _model.ShowPalette;
            }
            set
            {
                _model.ShowPalette = value;
                Changed("ShowPalette");
            }
        }

        public Dictionary<string, string> Results
        {
            get
            {
                return _model.Results;
            }
            set
            {
                _model.Results = value;
                Changed("Results");
            }
        }

        #endregion public properties

        #region Private Methods

        private void EntityTypeChange()
        {
            ToggleEntity();
        }

        /// <summary>
        /// Gets the Selection Group Names based on the Calculation Type.
        /// </summary>
        /// <param name="type">The Calculation Type</param>
        /// <returns>Group Names</returns>
        private List<string> SetCalculationTypeGroup(CalculationType type)
        {
            List<string> data = new List<string>();

            
            // Each branch indexes GroupNamesByCategory directly, so the dictionary must be set and
            // hold the needed prefix key, or the indexer throws.
            if (type == CalculationType.SGTCalculation)
            {
                data.AddRange(GroupNamesByCategory["AG_"]);
            }
            else if (type == CalculationType.ADF)
            {
                data.AddRange(GroupNamesByCategory["ROL_"]);
            }
            else if (type == CalculationType.WindowPaneMeasure || type == CalculationType.WindowHrsAo)
            {
                // Window calculations get room groups first and window groups after them, so the
                // first room group name becomes the default selection.
                data.AddRange(GroupNamesByCategory["RG_"]);
                data.AddRange(GroupNamesByCategory["WG_"]);
            }
            else
            {
                data.AddRange(GroupNamesByCategory["RG_"]);
            }

            // Selects the first name, or null when the list is empty.
            SelectedCalculationTypeGroup = data.FirstOrDefault();
            return data;
        }

        public ToolBarVM Menus
        {
            get;
            set;
        }

        public SELLARIOProgressBarViewModel Progress { get; set; }

        public Dictionary<string, List<string>> GroupNamesByCategory { get; set; }

        /// <summary>
        /// Toggle the Entites Based On EntityTypeMode
        /// </summary>
        private void ToggleEntity()
        {
            // Index 0 shows the group section and leaves the counts and their visibilities as they
            // were.
            if (SelectedEntityTypeModeIndex == 0)
            {
                GroupSectionVisibility = Visibility.Visible;
                return;
            }

            GroupSectionVisibility = Visibility.Collapsed;

            int count = 0;

            // GetEntityKey reads SelectedRegulation.Regulation, so a regulation must be selected
            // before a non-zero index or a calculation change reaches this point.
            if (selectedCalcEntitiesDict.ContainsKey(GetEntityKey()))
            {
                count = selectedCalcEntitiesDict[GetEntityKey()].Count();
            }

            // Follows the grouping in SetCalculationTypeGroup: SGT shows amenities, the two window
            // types show windows, and every other type, ADF included, shows rooms; only the
            // visible count is updated.
            switch (SelectedCalculation)
            {
                case CalculationType.SGTCalculation:
                    AmenityCountVisibility = Visibility.Visible;
                    WindowCountVisibility = Visibility.Collapsed;
                    RoomCountVisibility = Visibility.Collapsed;
                    AmenityCount = count;
                    break;

                case CalculationType.WindowPaneMeasure:
                case CalculationType.WindowHrsAo:
                    WindowCountVisibility = Visibility.Visible;
                    AmenityCountVisibility = Visibility.Collapsed;
                    RoomCountVisibility = Visibility.Collapsed;
                    WindowCount = count;
                    break;

                default:

                    RoomCountVisibility = Visibility.Visible;
                    WindowCountVisibility = Visibility.Collapsed;
                    AmenityCountVisibility = Visibility.Collapsed;
                    RoomCount = count;
                    break;
            }
        }

        public string GetEntityKey()
        {
            // The regulation's text comes first, so with SelectedCalculation set to ADF the key
            // ends in ",ADF".
            return SelectedRegulation.Regulation.ToString() + "," + SelectedCalculation.ToString();
        }

        /// <summary>
        /// Highlight the Selected Entities
        /// </summary>
        /// <param name="_entityIDs">List of Entity Ids</param>
        public virtual void HighlightEntities(object _entityIDs)
        {
            // Existing highlights are cleared on every call, so passing null, an empty list or a
            // value that is not a List of ID only removes them.
            uiBase.EntityBll.UnHighLight();
            var entityIDs = _entityIDs as List<ID>;
            if (entityIDs != null && entityIDs.HasElement())
            {
                uiBase.EntityBll.HighLight(entityIDs.ToArray());
            }
        }

        private void ZoomOut()
        {
            // The bound is checked before the one-unit step: with MinZoom 20 and a zoom of 22, two
            // calls reach 20 and a third does nothing.
            if (CurrentZoom > MinZoom)
            {
                CurrentZoom -= 1;
            }
        }

        private void ZoomIn()
        {
            if (CurrentZoom < MaxZoom)
            {
                CurrentZoom += 1;
            }
        }
    }

    #endregion Private Methods

    #region Generics Commands

    /// <summary>
    /// Wraps a parameterless action as a command that can always execute; the command parameter is
    /// ignored.
    /// </summary>
    public class CommandHandler : ICommand
    {
        private readonly Action _action;

        public CommandHandler(Action action)
        {
            _action = action;
        }

        public void Execute(object o)
        {
            _action();
        }

        public bool CanExecute(object o)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }

    /// <summary>
    /// Like CommandHandler, but the command parameter is passed on to the action.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _action;

        public RelayCommand(Action<object> action)
        {
            _action = action;
        }

        public void Execute(object parameter)
        {
            _action(parameter);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }

    /// <summary>
    /// Runs an asynchronous action as a command; while it runs, CanExecute returns false, which
    /// stops the same instance from starting a second time.
    /// </summary>
    public class AsyncCommand : IAsyncCommand, ICommand
    {
        private bool _isExecuting;
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;
        private readonly IErrorHandler _errorHandler;

        public event EventHandler CanExecuteChanged;

        public AsyncCommand(Func<Task> execute,
            Func<bool> canExecute = null, IErrorHandler errorHandler = null)
        {
            _execute = execute;
            _canExecute = canExecute;
            _errorHandler = errorHandler;
        }


        public bool CanExecute()
        {
            // A null predicate counts as true: an idle command with no predicate gives true, and a
            // running one gives false whatever the predicate says.
            return !_isExecuting && (_canExecute?.Invoke() ?? true);
        }

        public async Task ExecuteAsync()
        {
            if (CanExecute())
            {
                try
                {
                    _isExecuting = true;
                    await _execute();
                }
                finally
                {
                    // The finally block clears the flag even when the action throws; the exception
                    // then leaves the method before the change notice below.
                    _isExecuting = false;
                }
            }

            // Raised once the run ends, or at once when the command could not start; setting the
            // flag at the start raises no notice.
            RaiseCanExecuteChanged();
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute();
        }

        void ICommand.Execute(object parameter)
        {
            // The returned task is not awaited here; any exception from it reaches the optional
            // error handler.
            TaskUtilities.FireAndForgetSafeAsync(ExecuteAsync(), _errorHandler);
        }
    }

    public static class TaskUtilities
    {
        /// <summary>
        /// Being async void, this returns to the caller without waiting; any exception from the
        /// task is caught and passed to the handler, or dropped when no handler is given.
        /// </summary>
        public static async void FireAndForgetSafeAsync(this Task task,
            IErrorHandler handler = null)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                handler?.HandleError(ex);
            }
        }
    }

    #endregion Generics Commands
}
