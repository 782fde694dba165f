/*
 * Holds the settings, selected model entities and run state of one calculation request, and
 * carries them in two ways: protobuf-net uses the ProtoMember tags on fields and properties, while
 * GetObjectData and the SerializationInfo constructor write and read a narrower set of named
 * values. The two ways cover different members, so a member added to one is not carried by the
 * other unless it is added there too. SortEntities replaces the room, window and amenity lists
 * with newly ordered lists. Clone gives a shallow copy that shares those lists. The connection in
 * ConnectionDal is carried by neither way.
 */
namespace DrasaVan.DataAccessLayer.Framework
{
    using BridaNex;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using System.Runtime.Serialization;
    using ProtoBuf;

    [Serializable()]
    [ProtoContract()]
    public class ServiceDetails : ICloneable
    {

        /// <summary>
        /// protobuf-net identifies each member in the stream by its tag number, not its name, so a
        /// tag must never be changed or reused. Tags 1 to 29, 31, 32, 35, 38 to 40 and 43 to 57 are
        /// taken across fields and properties, so a new member needs a number outside these.
        /// </summary>
        [ProtoMember(1)]
        private short id;
        [ProtoMember(2)]
        private bool isStarted;
        [ProtoMember(3)]
        private bool isCanceled;
        [ProtoMember(4)]
        private double calcElapsedtime;
        [ProtoMember(5)]
        private bool isComplete;
        [ProtoMember(6)]
        private DateTime addedDate;
        [ProtoMember(7)]
        private DateTime startDate;
        [ProtoMember(8)]
        private DateTime endDate;
        [ProtoMember(9)]
        private List<Room> rooms;
        [ProtoMember(10)]
        private List<Amenity> amenities;
        [ProtoMember(11)]
        private List<Window> wins;
        [ProtoMember(12)]
        Helper.RenderingMethod render_method;
        [ProtoMember(13)]
        Helper.CalculationType calc_Type;
        [ProtoMember(14)]
        List<Helper.Diagram_Type> diagramTypes;
        [ProtoMember(15)]
        string sunloc;
        [ProtoMember(16)]
        List<Helper.GROUPS> renderGroups;
        [ProtoMember(17)]
        string modelGroup;
        [ProtoMember(18)]
        string briroliaDir;
        [ProtoMember(19)]
        string acadModelName;
        [ProtoMember(20)]
        bool withImage;
        [ProtoMember(21)]
        string imgFormat;
        [ProtoMember(22)]
        bool enableLight;
        [ProtoMember(23)]
        bool isDataEdited;
        [ProtoMember(24)]
        bool isModelMoved;
        [ProtoMember(25)]
        Point3D movingOffset;
        [ProtoMember(26)]
        bool withTransparency;
        [ProtoMember(27)]
        int width;
        [ProtoMember(28)]
        int height;
        [ProtoMember(29)]
        string outputPath;
        [ProtoMember(31)]
        int imageTransparancy;
        /// <summary>
        /// IsRequired makes protobuf-net write this value even when it is false, so a stored false
        /// is not lost to the initializer's true when the object is read back.
        /// </summary>
        [ProtoMember(32, IsRequired = true)]
        private bool backfaceRemoval = true;

        [ProtoMember(35)]
        string machineName;
        /// <summary>
        /// Meshes travel only in the protobuf form; GetObjectData does not write them.
        /// </summary>
        [ProtoMember(40)]
        List<Mesh> meshes;

        /// <summary>
        /// These public fields and the criteria dates below are carried only by protobuf-net; the
        /// named form writes none of them, so they keep their defaults when read from it.
        /// </summary>
        [ProtoMember(46)]
        public Helper.RaytracingMethod RaytracingMethod;
        /// <summary>
        /// How frequently climatic data should be sampled (i.e. calculated).
        /// </summary>
        [ProtoMember(47)]
        public int ClimateMinuteInterval;
        /// <summary>
        /// Distance from the observer grid points to the outside wall skin of the room.
        /// </summary>
        [ProtoMember(48)]
        public double GridpointMinDistFromRoomPerimeter;
        /// <summary>
        /// Information of the site where the model is located.
        /// </summary>
        [ProtoMember(49)]
        public LocationDetails LocationInfo;
        /// <summary>
        /// The dates and local time when the daylight analysis is done.
        /// </summary>
        [ProtoMember(50)]
        public DateTime LocalTime;
        /// <summary>
        /// Calculate only new daylight shadow if true, otherwise daylight vector and occlusion are also calculated. Typically
        /// only new shadow is needed.
        /// </summary>
        [ProtoMember(51)]
        public bool NewShadowOnly;
        /// <summary>
        /// This field determines how many divisions the glare elements of each room's view plane is divided into (along its longer edge).
        /// </summary>
        [ProtoMember(52)]
        public int GlareViewDivs;
        [ProtoMember(53)]
        DateTime criteriaStartDate;
        [ProtoMember(54)]
        DateTime criteriaEndDate;

        /// <summary>
        /// Has no tag and no named value, so neither form restores it. Clone copies the reference,
        /// so the clone and the original use the same connection object.
        /// </summary>
        private IConnectionDal _ConnectionDal;

        public short Id
        {
            get { return id; }
            set { id = value; }
        }

        public bool IsStarted
        {
            get { return isStarted; }
            set { isStarted = value; }
        }

        public bool IsCanceled
        {
            get { return isCanceled; }
            set { isCanceled = value; }
        }

        public double CalcElapsedtime
        {
            get { return calcElapsedtime; }
            set { calcElapsedtime = value; }
        }

        public bool IsComplete
        {
            get { return isComplete; }
            set { isComplete = value; }
        }

        public System.DateTime AddedDate
        {
            get { return addedDate; }
            set { addedDate = value; }
        }

        public System.DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        public System.DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }

        public List<Room> Rooms
        {
            get { return rooms; }
            set { rooms = value; }
        }

        public List<Amenity> Amenities
        {
            get { return amenities; }
            set { amenities = value; }
        }

        /// <summary>
        /// Exposes the wins field under another name; the named form keys it as "wins".
        /// </summary>
        public List<Window> Windows
        {
            get { return wins; }
            set { wins = value; }
        }

        /// <summary>
        /// The rendering method.
        /// </summary>
        public Helper.RenderingMethod RenderingMethod
        {
            get { return render_method; }
            set { render_method = value; }
        }

        /// <summary>
        /// Calculation method i.e. Daylight or Solar.
        /// </summary>
        public Helper.CalculationType Calc_Type
        {
            get { return calc_Type; }
            set { calc_Type = value; }
        }

        /// <summary>
        /// A list of display diagram types such as vector, false color and texture.
        /// </summary>
        public List<Helper.Diagram_Type> DiagramTypes
        {
            get { return diagramTypes; }
            set { diagramTypes = value; }
        }

        /// <summary>
        /// Sun location as x y z coordinates.
        /// </summary>
        public string SunLocation
        {
            get { return sunloc; }
            set { sunloc = value; }
        }

        /// <summary>
        /// For developer use only.
        /// </summary>
        [DataMember]
        public List<Helper.GROUPS> RenderingGroups
        {
            get { return renderGroups; }
            set { renderGroups = value; }
        }

        /// <summary>
        /// Each Autocad model is decomposed into several rendering groups which are Children Rooms, Adjacent Structures, Windows.
        /// </summary>
        [DataMember]
        public string ModelGroup
        {
            get { return modelGroup; }
            set { modelGroup = value; }
        }

        [DataMember]
        public string BriroliaDir
        {
            get { return briroliaDir; }
            set { briroliaDir = value; }
        }

        [DataMember]
        public string AcadModelName
        {
            get { return acadModelName; }
            set { acadModelName = value; }
        }

        /// <summary>
        /// Flag to determine whether image-based shading should be displayed. 
        /// Currenly does not apply to Radiance-based rendering method (use material rendering instead).
        /// </summary>
        [DataMember]
        public bool WithImage
        {
            get { return withImage; }
            set { withImage = value; }
        }

        /// <summary>
        /// Format of shading image, whether gif or png or any other format.
        /// </summary>
        [DataMember]
        public string ImageFormat
        {
            get { return imgFormat; }
            set { imgFormat = value; }
        }

        /// <summary>
        /// Shows whether we have light on our model to have shade and shadow effections or not.
        /// Currenly it does not apply on Radiance-based rendering method (use material rendering instead).
        /// </summary>
        [DataMember]
        public bool EnableLight
        {
            get { return enableLight; }
            set { enableLight = value; }
        }

        /// <summary>
        /// Currently not used.
        /// </summary>
        [DataMember]
        public bool IsDataEdited
        {
            get { return isDataEdited; }
            set { isDataEdited = value; }
        }

        /// <summary>
        /// Currently not used.
        /// </summary>
        [DataMember]
        public bool IsModelMoved
        {
            get { return isModelMoved; }
            set { isModelMoved = value; }
        }

        /// <summary>
        /// Currently not used.
        /// </summary>
        [DataMember]
        public Point3D MovingOffset
        {
            get { return movingOffset; }
            set { movingOffset = value; }
        }

        /// <summary>
        /// Flag to determine whether images with alphachannels should be deferentied from those without alphachannel.
        /// </summary>
        [DataMember]
        public bool WithTransparency
        {
            get { return withTransparency; }
            set { withTransparency = value; }
        }

        [DataMember]
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        [DataMember]
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        [DataMember]
        public string OutputPath
        {
            get { return outputPath; }
            set { outputPath = value; }
        }

        /// <summary>
        /// specify the image rendering opacity, more transparent if the number is closer to zero.
        /// Currently only used for non-rendering method with images. Other rendering methods solar 
        /// and daylight use raytracing so the image roption does not take effect.
        /// </summary>
        public int ImageTransparancy
        {
            get { return imageTransparancy; }
            set { imageTransparancy = value; }
        }

        public bool BackfaceRemoval
        {
            get { return backfaceRemoval; }
            set { backfaceRemoval = value; }
        }

        /// <summary>
        /// Name of the machine that this model is calculated at.
        /// </summary>
        public string MachineName
        {
            get { return machineName; }
            set { machineName = value; }
        }

        /// <summary>
        /// Starts null here, since no constructor in this class fills it.
        /// </summary>
        [ProtoMember(38)]
        public List<ComputableEntity> EntityErrorList
        {
            get;set;
        }

        [ProtoMember(39)]
        public Helper.SkyType SkyDistrib
        {
            get;set;
        }

        public List<Mesh> Meshes
        {
            get { return meshes; }
            set { meshes = value; }
        }

        [ProtoMember(43)]
        public string Tag { get; set; }
        [ProtoMember(44)]
        public bool VertexCalculation { get; set; }
        [ProtoMember(45)]
        public Helper.Regulations Regulation { get; set; }

        public DateTime CriteriaStartDate
        {
            get { return criteriaStartDate; }
            set { criteriaStartDate = value; }
        }

        public DateTime CriteriaEndDate
        {
            get { return criteriaEndDate; }
            set { criteriaEndDate = value; }
        }

        [ProtoMember(55)]
        public bool IsSupportedForReport { get; set; }

        [ProtoMember(56)]
        public bool UseUniformGridPointsForRoom { set; get; }

        [ProtoMember(57)]
        public Helper.EntityType SelectionEntityType { get; set; }

        public IConnectionDal ConnectionDal
        {
            get { return _ConnectionDal; }
            set { _ConnectionDal = value; }
        }

        /// <summary>
        /// Leaves every list null and backfaceRemoval true from its initializer, which is why
        /// SortEntities checks each list for null.
        /// </summary>
        public ServiceDetails()
        {
        }

        /// <summary>
        /// Orders Rooms, Windows and Amenities by building name, then by the floor name's position
        /// in floorNames, then by entity name, comparing names through Helper.PadNumbers keys. Each
        /// list is replaced by a new List, so references taken to the old lists before the call
        /// keep the old order, and a null list stays null. The caller's floorNames list is not
        /// modified, because the method only reassigns its own parameter.
        /// </summary>
        public void SortEntities(List<string> floorNames)
        {
            if (Rooms != null)
            {
                // When no floor order is given, one is built from the rooms' distinct floor names,
                // ordered by their PadNumbers key. Because the parameter itself is reassigned,
                // this same order is then reused for windows and amenities below.
                if (floorNames.HasNoElement())
                {
                    floorNames = Rooms
                        .Select(r => r.FloorName)
                        .Distinct()
                        .OrderBy(f => Helper.PadNumbers(f))
                        .ToList();
                }

                // OrderBy and ThenBy are stable, so entities equal on all three keys keep their
                // prior relative order. A floor name that is missing from floorNames gets IndexOf
                // -1 and sorts ahead of every listed floor in the same building. For example, with
                // floors ["G", "1"], a room on "B" comes first, then the rooms on "G", then those
                // on "1".
                Rooms = Rooms
                    .OrderBy(r => Helper.PadNumbers(r.BuildingName))
                    .ThenBy(r => floorNames.IndexOf(r.FloorName))
                    .ThenBy(r => Helper.PadNumbers(r.Name))
                    .ToList();
            }

            if (Windows != null)
            {
                // An order is built from the windows only when the room step left floorNames
                // without elements. Otherwise the room-derived order is reused, and a window on a
                // floor that no room uses gets IndexOf -1 and sorts first within its building.
                if (floorNames.HasNoElement())
                {
                    floorNames = Windows
                        .Select(w => w.FloorName)
                        .Distinct()
                        .OrderBy(f => Helper.PadNumbers(f))
                        .ToList();
                }

                Windows = Windows
                    .OrderBy(w => Helper.PadNumbers(w.BuildingName))
                    .ThenBy(w => floorNames.IndexOf(w.FloorName))
                    .ThenBy(w => Helper.PadNumbers(w.Name))
                    .ToList();
            }

            if (Amenities != null)
            {
                // Amenities fall back to their own floor names only when neither earlier step
                // produced an order.
                if (floorNames.HasNoElement())
                {
                    floorNames = Amenities
                        .Select(a => a.FloorName)
                        .Distinct()
                        .OrderBy(f => Helper.PadNumbers(f))
                        .ToList();
                }

                Amenities = Amenities
                    .OrderBy(a => Helper.PadNumbers(a.BuildingName))
                    .ThenBy(a => floorNames.IndexOf(a.FloorName))
                    .ThenBy(a => Helper.PadNumbers(a.Name))
                    .ToList();
            }
        }

        /// <summary>
        /// Serialization
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The deserialization constructor compares this version against fixed versions to
            // decide whether calcElapsedtime, isCanceled and machineName can be read.
            info.AddValue("FileVer", Helper.GetFileVersion());

            // Only the names below are written. sunloc, meshes, the criteria dates, every public
            // field and every auto-property are left out, so they come back at their defaults from
            // this form.
            info.AddValue("isDataEdited", isDataEdited, typeof(bool));
            info.AddValue("enableLight", enableLight, typeof(bool));
            info.AddValue("imgFormat", imgFormat, typeof(string));
            info.AddValue("withImage", withImage, typeof(bool));
            info.AddValue("acadModelName", acadModelName, typeof(string));
            info.AddValue("briroliaDir", briroliaDir, typeof(string));
            info.AddValue("isModelMoved", isModelMoved, typeof(bool));
            // withTransparency is stored under the key "withTrees" and read back under the same
            // key, so any change to that key must be made here and in the deserialization
            // constructor together.
            info.AddValue("withTrees", withTransparency, typeof(bool));
            info.AddValue("height", height, typeof(int));
            info.AddValue("width", width, typeof(int));
            info.AddValue("outputPath", outputPath, typeof(string));
            info.AddValue("id", id, typeof(short));
            info.AddValue("isStarted", isStarted, typeof(bool));
            info.AddValue("isComplete", isComplete, typeof(bool));
            info.AddValue("isCanceled", isCanceled, typeof(bool));
            info.AddValue("addedDate", addedDate, typeof(DateTime));
            info.AddValue("endDate", endDate, typeof(DateTime));
            info.AddValue("startDate", startDate, typeof(DateTime));
            info.AddValue("modelGroup", modelGroup, typeof(string));
            info.AddValue("imageTransparancy", imageTransparancy, typeof(int));
            info.AddValue("backfaceRemoval", backfaceRemoval, typeof(bool));
            info.AddValue("movingOffset", movingOffset, typeof(Point3D));
            info.AddValue("wins", wins, typeof(List<Window>));
            info.AddValue("rooms", rooms, typeof(List<Room>));
            info.AddValue("amenities", amenities, typeof(List<Amenity>));
            info.AddValue("diagramTypes", diagramTypes, typeof(List<Helper.Diagram_Type>));
            info.AddValue("calc_Type", calc_Type, typeof(Helper.CalculationType));
            info.AddValue("render_method", render_method, typeof(Helper.RenderingMethod));
            info.AddValue("renderGroups", renderGroups, typeof(List<Helper.GROUPS>));
            info.AddValue("calcElapsedtime", calcElapsedtime, typeof(double));
            info.AddValue("machineName", machineName, typeof(string));
        }

        /// <summary>
        /// Deserialization.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public ServiceDetails(SerializationInfo info, StreamingContext context)
        {
            // Streams without a "FileVer" entry are treated as this version.
            var ver = "1.0.9.6";
            // GetValue throws for a missing name; the empty catch absorbs that and keeps the
            // default version.
            try
            {
                ver = (string)info.GetValue("FileVer", typeof(string));
            }
            catch (Exception) { }

            // Every name read unconditionally here must be present in the stream, or GetValue
            // throws and construction fails.
            isDataEdited = (bool)info.GetValue("isDataEdited", typeof(bool));
            enableLight = (bool)info.GetValue("enableLight", typeof(bool));
            imgFormat = (string)info.GetValue("imgFormat", typeof(string));
            withImage = (bool)info.GetValue("withImage", typeof(bool));
            acadModelName = (string)info.GetValue("acadModelName", typeof(string));
            briroliaDir = (string)info.GetValue("briroliaDir", typeof(string));
            isModelMoved = (bool)info.GetValue("isModelMoved", typeof(bool));
            // Reads the "withTrees" key into withTransparency, matching the key used in
            // GetObjectData.
            withTransparency = (bool)info.GetValue("withTrees", typeof(bool));
            height = (int)info.GetValue("height", typeof(int));
            width = (int)info.GetValue("width", typeof(int));
            outputPath = (string)info.GetValue("outputPath", typeof(string));
            id = (short)info.GetValue("id", typeof(short));
            isStarted = (bool)info.GetValue("isStarted", typeof(bool));
            isComplete = (bool)info.GetValue("isComplete", typeof(bool));
            addedDate = (DateTime)info.GetValue("addedDate", typeof(DateTime));
            endDate = (DateTime)info.GetValue("endDate", typeof(DateTime));
            startDate = (DateTime)info.GetValue("startDate", typeof(DateTime));
            modelGroup = (string)info.GetValue("modelGroup", typeof(string));
            imageTransparancy = (int)info.GetValue("imageTransparancy", typeof(int));
            // Replaces the true set by the field initializer with the stored value.
            backfaceRemoval = (bool)info.GetValue("backfaceRemoval", typeof(bool));
            movingOffset = (Point3D)info.GetValue("movingOffset", typeof(Point3D));
            wins = (List<Window>)info.GetValue("wins", typeof(List<Window>));
            rooms = (List<Room>)info.GetValue("rooms", typeof(List<Room>));
            amenities = (List<Amenity>)info.GetValue("amenities", typeof(List<Amenity>));
            diagramTypes = (List<Helper.Diagram_Type>)info.GetValue("diagramTypes", typeof(List<Helper.Diagram_Type>));
            calc_Type = (Helper.CalculationType)info.GetValue("calc_Type", typeof(Helper.CalculationType));
            render_method = (Helper.RenderingMethod)info.GetValue("render_method", typeof(Helper.RenderingMethod));

            if (Helper.CompareVer(ver, "1.0.9.7") >= 0)
            {
                calcElapsedtime = info.GetDouble("calcElapsedtime");
                isCanceled = info.GetBoolean("isCanceled");
            }

            if (Helper.CompareVer(ver, "1.2.1.0") >= 0)
            {
                machineName = info.GetString("machineName");
            }

            // Read unconditionally, so every stream this constructor accepts must contain
            // "renderGroups".
            renderGroups = (List<Helper.GROUPS>)info.GetValue("renderGroups", typeof(List<Helper.GROUPS>));

        }

        /// <summary>
        /// MemberwiseClone copies field values only, so the clone shares the same room, window,
        /// amenity, mesh and other list objects and the same ConnectionDal. Calling SortEntities on
        /// one object replaces only that object's list references.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
