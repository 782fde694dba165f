/*
 * Holds one queued calculation task for display and storage: the selected rooms, windows,
 * amenities and meshes, timing and progress values, and the ServiceDetails that configure the run.
 * Setters of most value properties raise PropertyChanged through NotifyPropertyChanged so that
 * listeners are told of the change, while the selection lists and auto-properties change without
 * an event. protobuf-net carries the tagged members, including the nested ServiceDetails. The
 * status image and its tooltip have no tag and are not carried.
 */
namespace DrasaVan.DataAccessLayer.Framework
{
    using BridaNex;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using ProtoBuf;

    [ProtoContract()]
    public class TaskDetails : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Tags must stay fixed and unique across fields and properties. All of 1 to 36 are in use
        /// (23 on status, 25 on selectedmeshes), so a new member needs 37 or higher.
        /// </summary>
        [ProtoMember(1)]
        private List<Room> selectedRooms;
        [ProtoMember(2)]
        private List<Window> selectedWins;
        [ProtoMember(3)]
        private List<Amenity> selectedAmnts;
        [ProtoMember(4)]
        private short id;
        [ProtoMember(5)]
        private string modelName;
        [ProtoMember(6)]
        private string modelGroup;
        [ProtoMember(7)]
        private Helper.GROUPS renderingGroup;
        [ProtoMember(8)]
        private int width;
        [ProtoMember(9)]
        private int height;
        [ProtoMember(10)]
        private double calcElapsedtime;
        [ProtoMember(11)]
        private bool isStarted;
        [ProtoMember(12)]
        private bool isComplete;
        [ProtoMember(13)]
        private Helper.Diagram_Type diagram_Type;
        [ProtoMember(14)]
        private Helper.CalculationType calc_Type;
        [ProtoMember(15)]
        private Helper.RenderingMethod render_method;
        [ProtoMember(16)]
        private DateTime addedDate;
        [ProtoMember(17)]
        private DateTime startDate;
        [ProtoMember(18)]
        private DateTime endDate;
        /// <summary>
        /// Starts empty rather than null, so Status returns a string on a new task.
        /// </summary>
        [ProtoMember(23)]
        private string status = string.Empty;

        /// <summary>
        /// Has no tag, so the status image is lost on a protobuf round trip.
        /// </summary>
        private System.Drawing.Image img;
        [ProtoMember(19)]
        private int objectCount;
        [ProtoMember(20)]
        private int progress;
        [ProtoMember(25)]
        private List<Mesh> selectedmeshes;
        private string statusImageToolTip = string.Empty;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Replacing a selection list raises no PropertyChanged event.
        /// </summary>
        public List<Room> SelectedRooms
        {
            get { return selectedRooms; }
            set { selectedRooms = value; }
        }

        public List<Window> SelectedWins
        {
            get { return selectedWins; }
            set { selectedWins = value; }
        }

        public List<Amenity> SelectedAmnts
        {
            get { return selectedAmnts; }
            set { selectedAmnts = value; }
        }

        public short Id
        {
            get { return id; }
            set
            {
                // Each notifying setter raises the event even when the new value equals the old
                // one.
                id = value;
                NotifyPropertyChanged("Id");
            }
        }

        public string ModelName
        {
            get { return modelName; }
            set
            {
                modelName = value;
                NotifyPropertyChanged("ModelName");
            }
        }

        public string ModelGroup
        {
            get { return modelGroup; }
            set
            {
                modelGroup = value;
                NotifyPropertyChanged("ModelGroup");
            }
        }

        public Helper.GROUPS RenderingGroup
        {
            get { return renderingGroup; }
            set
            {
                renderingGroup = value;
                NotifyPropertyChanged("RenderingGroup");
            }
        }

        public int Width
        {
            get { return width; }
            set
            {
                width = value;
                NotifyPropertyChanged("Width");
            }
        }

        public int Height
        {
            get { return height; }
            set
            {
                height = value;
                NotifyPropertyChanged("Height");
            }
        }

        public double CalcElapsedtime
        {
            get { return calcElapsedtime; }
            set
            {
                calcElapsedtime = value;
                NotifyPropertyChanged("CalcElapsedtime");
            }
        }

        public bool IsStarted
        {
            get { return isStarted; }
            set
            {
                isStarted = value;
                NotifyPropertyChanged("IsStarted");
            }
        }

        public bool IsComplete
        {
            get { return isComplete; }
            set
            {
                isComplete = value;
                NotifyPropertyChanged("IsComplete");
            }
        }

        public Helper.Diagram_Type Diagram_Type
        {
            get { return diagram_Type; }
            set
            {
                diagram_Type = value;
                NotifyPropertyChanged("Diagram_Type");
            }
        }

        public Helper.CalculationType CalculationType
        {
            get { return calc_Type; }
            set
            {
                calc_Type = value;
                NotifyPropertyChanged("CalculationType");
            }
        }

        public Helper.RenderingMethod RenderingMethod
        {
            get { return render_method; }
            set
            {
                render_method = value;
                NotifyPropertyChanged("RenderingMethod");
            }
        }

        public System.DateTime AddedDate
        {
            get { return addedDate; }
            set
            {
                addedDate = value;
                NotifyPropertyChanged("AddedDate");
            }
        }

        public System.DateTime StartDate
        {
            get { return startDate; }
            set
            {
                startDate = value;
                NotifyPropertyChanged("StartDate");
            }
        }

        public System.DateTime EndDate
        {
            get { return endDate; }
            set
            {
                endDate = value;
                NotifyPropertyChanged("EndDate");
            }
        }

        public Image StatusImage
        {
            get { return img; }
            set
            {
                img = value;
                NotifyPropertyChanged("StatusImage");
            }
        }

        public int Count
        {
            get { return objectCount; }
            set
            {
                objectCount = value;
                // Count and ObjectCount both read objectCount, so both names are raised.
                NotifyPropertyChanged("Count");
                NotifyPropertyChanged("ObjectCount");
            }
        }

        public string ObjectCount
        {
            get
            {
                // A negative count shows as an empty string. For example, Count -1 gives "", 0
                // gives "0" and 12 gives "12".
                return objectCount >= 0 ? objectCount.ToString() : "";
            }
        }

        public int Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                NotifyPropertyChanged("Progress");
            }
        }

        [ProtoMember(21)]
        public System.Collections.Generic.List<ComputableEntity> EntityErrorList
        {
            get;set;
        }

        /// <summary>
        /// Serialized through ServiceDetails' own ProtoContract, so its ConnectionDal is not
        /// carried with the task.
        /// </summary>
        [ProtoMember(22)]
        public ServiceDetails ServiceDetails
        {
            get;set;
        }

        public string Status
        {
            get { return status; }
            set
            {
                status = value;
                NotifyPropertyChanged("Status");
            }
        }

        [ProtoMember(24)]
        public Helper.SkyType SkyDistrib
        {
            get;set;
        }

        public List<Mesh> SelectedMeshes
        {
            get { return selectedmeshes; }
            set { selectedmeshes = value; }
        }

        [ProtoMember(26)]
        public bool IsFinished
        {
            get;set;
        }

        [ProtoMember(27)]
        public Helper.Regulations Regulation
        {
            get;set;
        }

        [ProtoMember(28)]
        public string RenderingMethodName
        {
            // The name is always computed from RenderingMethod through
            // Helper.GetRenderingMethodName. The empty setter discards any value written to it,
            // including one read by protobuf-net, so a stored tag 28 value never replaces the
            // derived name.
            get => Helper.GetRenderingMethodName(RenderingMethod);
            set {}
        }

        [ProtoMember(29)]
        public string RegulationName
        {
            // A plain stored string, not derived from Regulation.
            get;set;
        }

        [ProtoMember(30)]
        public string CalculationName
        {
            get;set;
        }

        public string StatusImageToolTip
        {
            get { return statusImageToolTip; }
            set
            {
                statusImageToolTip = value;
                NotifyPropertyChanged("StatusImageToolTip");
            }
        }

        [ProtoMember(31)]
        public bool IsSelected
        {
            get;set;
        }

        [ProtoMember(32)]
        public Helper.EntityType SelectionEntityType
        {
            get;set;
        }

        [ProtoMember(33)]
        public bool IsProposedOnly
        {
            get;set;
        }

        [ProtoMember(34)]
        public Helper.Regulations RegulationCategory
        {
            get;set;
        }

        [ProtoMember(35)]
        public bool IsSupportedForReport
        {
            get;set;
        }
        
        [ProtoMember(36)]
        public bool IsSupportedForGPU
        {
            get;set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TaskDetails()
        {
            // Starts EntityErrorList as an empty list, so callers can add to it without a null
            // check.
            this.EntityErrorList = new System.Collections.Generic.List<ComputableEntity>();
        }

        private void NotifyPropertyChanged(string name)
        {
            // The null-conditional call makes this do nothing when there are no subscribers.
            // Handlers run synchronously on the setter's thread before the setter returns.
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }
}
