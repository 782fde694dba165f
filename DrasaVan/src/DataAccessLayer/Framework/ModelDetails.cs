using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using MathNet.Numerics.LinearAlgebra;
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    /// <summary>
    /// Settings and derived paths for one asset group of an imported model. It is saved two ways,
    /// each keeping a different set of members: protobuf-net through the ProtoMember numbers and
    /// ISerializable through GetObjectData and the SerializationInfo constructor. A ProtoMember
    /// number identifies a member in saved data, so a number in use must not be given to another
    /// member.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class ModelDetails : ISerializable
    {
        /// <summary>
        /// if true: create a grid structure for acceleration of quering ray collsions
        /// </summary>
     [ProtoMember(1)]
        private bool createGrid = false;
        /// <summary>
        /// Card =TRUE; the user can specify the cell size;
        /// Card =FALSE; the user cannot specify the cell size. In this case the cell size = 
        ///              the max spread (min, max) x, y, z
        /// </summary>
        [ProtoMember(2)]
        private double cellDim;
        /// <summary>
        /// Floatign object, wall, floor,ceiling, column
        /// </summary>
        [ProtoMember(3)]
        private Helper.GROUPS grpName;
        /// <summary>
        /// Color has no ProtoMember, so only the ISerializable path keeps it; the protobuf path
        /// leaves it at its default.
        /// </summary>
        private Color color;
        /// <summary>
        /// directory contains the assets for the group of assets containing iether the scene convert asset or opacue rgb from revit
        /// model will be converted to get to  `\\BRIROLIADIR\Assets 
        /// </summary>
        [ProtoMember(4)]
        private string assetDir;
        /// <summary>
        /// extention for input  exported asset
        /// </summary>
        [ProtoMember(6)]
        private string assetExt;
        /// <summary>
        /// if true will convert the model at open operation
        /// </summary>
        [ProtoMember(7)]
        private bool autoConvert = false;
        /// <summary>
        ///if the parsing if to be done in memory or via file on disk
        /// </summary>
        [ProtoMember(9)]
        private bool isMemorySerialization = false;
        /// <summary>
        /// node type
        /// </summary>
        [ProtoMember(10)]
        private Helper.ServiceNode serviceNodeType;
        /// <summary>
        ///aggragate name to pass to merging function and use it as the aggregate Name for revit import 
        ///The same asset file name must be used for surface radiance generation name called obj2bsdf \\BRIROLIADIR\Assets{name_aggName}.app
        /// </summary>
        [ProtoMember(5)]
        private string aggName;
        /// <summary>
        /// the type of the aggregation required
        /// instance=aggregate name {asset.instance[group]}
        /// group = aggregate name {asset.obj[group]}
        /// fbx = aggregate name {group.fbx}
        /// </summary>
        private Helper.AggregateMethod aggrType = Helper.AggregateMethod.Object;
        /// <summary>
        /// Temp grid structure
        /// </summary>
        [ProtoMember(8)]
        public Grid GridData
        {
            get;
            set;
        }
        #region properties
        /// <summary>
        /// if true; false it will create a boundting box accelerator insetad of grid; only when complixity is not high
        /// grid only required towards super complixity.
        /// </summary>
        public bool CreateGrid
        {
            get { return createGrid; }
            set { createGrid = value; }
        }
        /// <summary>
        /// the cell dimension to create the regular grid
        /// </summary>
        public double CellDimension
        {
            get { return cellDim; }
            set { cellDim = value; }
        }
        /// <summary>
        /// aggregate type; seperate surface Plan, Wall, Ceiling, Columns, Furniture, Generic Model
        /// </summary>
        public Helper.GROUPS GroupName
        {
            get { return grpName; }
            set { grpName = value; }
        }
        /// <summary>
        /// gets the Image directory to store rendered images and image related data unrelated to tasks
        /// </summary>
        public string ImageFolder => Path.Combine(BriroliaDir, "Images");
        /// <summary>
        /// gets the Relative Path from the BriroliaDir as the base path
        /// </summary>
        public string ImageFolderRelative
        {
            get
            {
                // Path.Combine with a single element returns that element unchanged, so this is
                // exactly the relative path from the helper.
                return Path.Combine(new string[] { Helper.GetRelativePath(BriroliaDir, ImageFolder) });
            }
        }
        /// <summary>
        /// gets the material folder path
        /// </summary>
        public string MaterialFolder => Path.Combine(assetDir, "Materials");
        /// <summary>
        /// gets the relative path of material folder from the briroliadir
        /// </summary>
        public string MaterialFolderRelative
        {
            get
            {
                return Path.Combine(new string[] { Helper.GetRelativePath(BriroliaDir, MaterialFolder) });
            }
        }
        /// <summary>
        /// material.bmat filepath used only for the GPU
        /// </summary>
        public string MaterialGPUFilepath => Path.Combine(MaterialFolder, "material.bmat");
        /// <summary>
        /// material.rad filepath
        /// </summary>
        public string MaterialRadFilepath => Path.Combine(MaterialFolder, "material.rad");
        /// <summary>
        /// materialBlack.rad filepath
        /// </summary>
        public string BlackMaterialRadFilepath => Path.Combine(MaterialFolder, "materialBlack.rad");
        /// <summary>
        /// gets the material.rad filepath relative to the brirolia dir
        /// </summary>
        public string MaterialRadFilepathRelative
        {
            get
            {
                return Path.Combine(MaterialFolderRelative, "material.rad");
            }
        }
        /// <summary>
        /// gets the materialBlack.rad filepath relative to the brirolia dir
        /// </summary>
        public string BlackMaterialRadFilepathRelative
        {
            get
            {
                return Path.Combine(MaterialFolderRelative, "materialBlack.rad");
            }
        }
        /// <summary>
        /// gets the windows Material Relative path with winsmaterial.rad postfix
        /// </summary>
        public string MaterialWindowRadFilepathRelative
        {
            get
            {
                return Path.Combine(MaterialFolderRelative, "winsmaterial.rad");
            }
        }
        /// <summary>
        /// gets the windows material path with winsmaterial.rad postfix
        /// </summary>
        public string MaterialWindowRadFilepath => Path.Combine(MaterialFolder, "winsmaterial.rad");
        /// <summary>
        /// gets the sky folder path
        /// </summary>
        public string SkyFolder => Path.Combine(assetDir, "Skys");
        /// <summary>
        /// gets the sky folder realtive path from the brirolia dir"
        /// </summary>
        public string SkyFolderRelative
        {
            get
            {
                return Path.Combine(new string[] { Helper.GetRelativePath(BriroliaDir, SkyFolder) });
            }
        }
        /// <summary>
        /// color of the export file
        /// </summary>
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }
        /// <summary>
        /// asset directory to export the asset file
        ///  .\Assets 
        /// </summary>
        public string AssetDir
        {
            get
            {
                return assetDir;
            }
            set
            {
                this.assetDir = value;
                if (value.EndsWith("\\"))
                    this.assetDir = value.Remove(value.Length - 1, 1);
            }
        }
        /// <summary>
        /// asset extension
        /// </summary>
        public string AssetExtentsion
        {
            get { return assetExt; }
            private set
            {
                assetExt = value;
            }
        }
        /// <summary>
        /// asset dir relative to brirolia dir
        /// gets just  the path of the AssetDir from the briroliaDir
        /// </summary>
        public string AssetDirRelative
        {
            get
            {
                return Path.Combine(new string[] { Helper.GetRelativePath(BriroliaDir, assetDir) });
            }
        }
        /// <summary>
        /// asset file path given the name of the asset group and its file extension
        /// ex.. Assets\Plan.rad
        /// </summary>
        public string AssetFilePath
        {
            get
            {
                // With an assetExt of "rad" this gives "<assetDir>\<group>.rad". A null assetExt
                // leaves a trailing dot.
                return Path.Combine(assetDir, GroupName.ToString() + "." + assetExt);
            }
        }
        /// <summary>
        /// gets the path for the Asset file relative to the brirolia dir
        /// </summary>
        public string AssetFilePathRelative
        {
            get
            {
                return Path.Combine(AssetDirRelative, GroupName.ToString() + "." + assetExt);
            }
        }
        /// <summary>
        /// the GPU msh file format exists in same directory as assets for class construction efficiency.
        /// </summary>
        public string GPUAssets
        {
            get
            {
                // Always ".msh" under a GPU subfolder, whatever the asset extension is.
                return Path.Combine(AssetDir, "GPU", GroupName.ToString() + ".msh");
            }
        }
        /// <summary>
        /// aggregate file name
        /// </summary>
        public string AggregateFilePath
        {
            get
            {
                return Path.Combine(AggregateFolder, aggName + "." + AggregateExtension.ToString());
            }
        }
        /// <summary>
        /// the aggregate file path relative to the brirolia dir
        /// </summary>
        public string AggregateFilePathRelative
        {
            get
            {
                return Path.Combine(AggregateFolderRelPath, aggName + "." + AggregateExtension.ToString());
            }
        }
        /// <summary>
        ///gets the aggregate fodler
        /// </summary>
        public string AggregateFolder
        {
            get
            {
                // The aggregate, material and sky folders hang off assetDir, so changing AssetDir
                // moves them. The Images and Tasks folders hang off BriroliaDir.
                return Path.Combine(assetDir, "content");
            }
        }
        /// <summary>
        /// gets the relative path for the aggregate folder from the brirolia dir
        /// </summary>
        public string AggregateFolderRelPath
        {
            get
            {
                return Path.Combine(new string[] { Helper.GetRelativePath(BriroliaDir, AggregateFolder) });
            }
        }

        /// <summary>
        /// if true: perform the conversion; false wait for user to intervene
        /// </summary>
        public bool AutoConvert
        {
            get { return autoConvert; }
            set { autoConvert = value; }
        }
      /// <summary>
      /// if true then the file will be serialized to memory intead of writing file to disk
      /// </summary>
        public bool IsMemorySerialization
        {
            get { return isMemorySerialization; }
            set { isMemorySerialization = value; }
        }
        /// <summary>
        /// gets the service node type in "RUNNING" or "LAUNCH" 
        /// </summary>
        public Helper.ServiceNode ServiceNodeType
        {
            get { return serviceNodeType; }
            set { serviceNodeType = value; }
        }
        /// <summary>
        ///aggragated name , if applicable, to support fbx and obj export options
        /// </summary>
        public string AggregateName
        {
            get { return aggName; }
            set { aggName = value; }
        }
        /// <summary>
        /// type of aggregate
        /// </summary>
        [ProtoMember(11)]
        public Helper.AggregateMethod AggregateType
        {
            get
            {
                return aggrType;
            }
            set
            {
                aggrType = value;

                // Fbx gives the "fbx" asset extension and every other method gives "rad". This
                // overrides any assetExt set earlier, including a value loaded before this member.
                if (aggrType == Helper.AggregateMethod.Fbx)
                    assetExt = Helper.AssetsFormat.fbx.ToString();
                else
                    assetExt = Helper.AssetsFormat.rad.ToString();

            }
        }
        /// <summary>
        /// The resolution for octre generation. Meausure by the depth of the recurion search.
        /// </summary>
        [ProtoMember(13)]
        public int OctreeDepth { get; set; }

        /// <summary>
        /// gets the asset extention format according to aggregate type
        /// </summary>
        public Helper.AssetsFormat AggregateExtension
        {
            get
            {
                // Instances maps to "instance", Fbx maps to "mat_oct", and Object and any other
                // value map to "oct".
                switch (AggregateType)
                {
                    case Helper.AggregateMethod.Instances:
                        return Helper.AssetsFormat.instance;
                    case Helper.AggregateMethod.Object:
                        return Helper.AssetsFormat.oct;
                    case Helper.AggregateMethod.Fbx:
                        return Helper.AssetsFormat.mat_oct;
                    default:
                        return Helper.AssetsFormat.oct;
                }

            }
        }

        /// <summary>
        /// TaskFolder is set by the public constructor. After ISerializable deserialization it is
        /// rebuilt from BriroliaDir.
        /// </summary>
        public string TaskFolderRelative
        {
            get
            {
                return Path.Combine(new string[] { Helper.GetRelativePath(BriroliaDir, TaskFolder) });
            }
        }
        /// <summary>
        /// the path to the Radiancse folder that contains all the task radiance related assets for generation
        /// </summary>
        public string TaskRadianceFolder => Path.Combine(TaskFolder, "Radiance");
        /// <summary>
        /// the task radianceFolder relaive to the brirolia dir
        /// </summary>
        public string TaskRadianceFolderRelative
        {
            get
            {
                return Path.Combine(new string[] { Helper.GetRelativePath(BriroliaDir, TaskRadianceFolder) });
            }
        }

        [ProtoMember(16)]
        public int TregenzaSkySubDivision;
        /// <summary>
        /// IsRequired makes protobuf-net write the value even when it is false. Otherwise a false
        /// value would be skipped on save, and the true initializer would bring it back as true.
        /// </summary>
        [ProtoMember(12,IsRequired=true)]
        public bool DetectCubeSize { get; set; } = true;
        [ProtoMember(17)]
        public Helper.SkyType Skytype;
        [ProtoMember(14)]
        public string BriroliaDir;
        [ProtoMember(15)]
        public string TaskFolder;
        [ProtoMember(18)]
        public double GroundReflectivity;
        [ProtoMember(19)]
        public MaterialSection MaterialsSection;
        [ProtoMember(20)]
        public MaterialSection WindowMaterialsSection;
        /// <summary>
        /// IsRequired writes the flag on every save, including when it is false.
        /// </summary>
        [ProtoMember(21,IsRequired=true)]
        public bool UseMaterialMap;

        [ProtoMember(23)]
        public LocationDetails LocationInfo;
        [ProtoMember(24)]
        public DateTime LocalTime;
        [ProtoMember(25)]
        public BoundingBox BoundingBox;
        [ProtoMember(26)]
        public string ConversionDate { get; set; }
        public List<LEntity> Entities;
        #endregion 

        /// <summary>
        /// Parameterless constructor for protobuf-net. Field initializers still run here, so
        /// createGrid, aggrType and DetectCubeSize start at false, Object and true before saved
        /// values are applied.
        /// </summary>
        private ModelDetails() { }

        /// <summary>
        /// returns a clone of the instance of the class to cache. not using the deep clone as its slower
        /// </summary>
        public ModelDetails Clone()
        {
            // The constructor rebuilds AssetDir and TaskFolder from BriroliaDir. The initializer
            // then restores AssetDir, so a custom asset directory survives, but TaskFolder is
            // always the recomputed one. Setting AggregateType again recomputes assetExt from the
            // type. LocationInfo, LocalTime, BoundingBox, ConversionDate, AutoConvert, GridData
            // and Entities are not carried over.
            return new ModelDetails(BriroliaDir,
                this.GroupName, this.AggregateType)
            {
                BriroliaDir = this.BriroliaDir,
                AssetDir = this.AssetDir,
                AggregateName = this.AggregateName,
                GroupName = this.GroupName,
                Color = Color,
                CreateGrid = this.CreateGrid,
                AggregateType = this.AggregateType,
                CellDimension = this.CellDimension,
                DetectCubeSize = this.DetectCubeSize,
                GroundReflectivity = this.GroundReflectivity,
                Skytype = this.Skytype,
                TregenzaSkySubDivision = this.TregenzaSkySubDivision,
                OctreeDepth = this.OctreeDepth,
                MaterialsSection = this.MaterialsSection,
                WindowMaterialsSection = this.WindowMaterialsSection,
                UseMaterialMap = this.UseMaterialMap
            };
        }
        #region constructor
        /// <summary>
        /// creato Model Details:aggregate method is instance object or fbx
        /// </summary>
        /// <param name="briroliaDir"> the base directory of the model </param>
        /// <param name="gr"> The type of groupname to use for the file path </param>
        ///  <param name="aggregate"> type of the aggregate method whether instance, object or fbx </param>
        public ModelDetails(string briroliaDir, Helper.GROUPS gr, Helper.AggregateMethod aggregate = Helper.AggregateMethod.Object)
        {
            // A bare drive such as "C:" becomes "C:\". Otherwise Path.Combine("C:", "Assets")
            // gives the drive-relative "C:Assets".
            if (briroliaDir.EndsWith(":"))
            {
                briroliaDir += "\\";
            }
            BriroliaDir = briroliaDir;
            AssetDir = Path.Combine(briroliaDir, "Assets");
            TaskFolder = Path.Combine(briroliaDir, "Tasks");
            this.grpName = gr;
            // The aggregate name defaults to the group name, so AggregateFilePath starts as
            // "<BriroliaDir>\Assets\content\<group>.oct" for the Object method.
            this.aggName = gr.ToString();
            // Goes through the setter so that assetExt is set from the aggregate method.
            this.AggregateType = aggregate;
        } 
        #endregion
        #region Serialization Overrides

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // FileVer is what the deserialization constructor uses to decide which keys exist. Key
            // names must match those read there, including "name" for aggName and "ext" for
            // assetExt.
            info.AddValue("FileVer", Helper.GetFileVersion());
            info.AddValue("color", this.color, typeof(Color));
            info.AddValue("grpName", this.grpName, typeof(Helper.GROUPS));
            info.AddValue("name", this.aggName, typeof(String));
            info.AddValue("assetDir", this.assetDir, typeof(String));
            info.AddValue("ext", this.assetExt, typeof(String));
            info.AddValue("createGrid", this.createGrid, typeof(bool));
            info.AddValue("cellDim", this.cellDim, typeof(double));
            info.AddValue("autoConvert", this.autoConvert, typeof(bool));
            info.AddValue("aggrType", this.aggrType, typeof(Helper.AggregateMethod));
            info.AddValue("BriroliaDir", this.BriroliaDir, typeof(string));
            info.AddValue("GroundReflectivity", this.GroundReflectivity, typeof(double));
            info.AddValue("TregenzaSkySubDivision", this.TregenzaSkySubDivision, typeof(int));
            info.AddValue("Skytype", this.Skytype, typeof(Helper.SkyType));
            info.AddValue("UseMaterialMap", this.UseMaterialMap, typeof(bool));

            info.AddValue("LocationInfo", this.LocationInfo, typeof(LocationDetails));
            info.AddValue("LocalTime", this.LocalTime, typeof(DateTime));
            info.AddValue("DetectCubeSize", this.DetectCubeSize, typeof(bool));
            info.AddValue("OctreeDepth", this.OctreeDepth, typeof(int));
            info.AddValue("BoundingBox", this.BoundingBox, typeof(BoundingBox));
            info.AddValue("ConversionDate", this.ConversionDate, typeof(string));

        }

        /// <summary>
        /// constructor for deserialization
        /// </summary>
        public ModelDetails(SerializationInfo info, StreamingContext context)
        {

            string currentVer = "1.0.9.6";
            try
            {
                currentVer = (string)info.GetValue("FileVer", typeof(string));
            }
            catch (Exception ex) { }
            if (Helper.CompareVer(currentVer, "1.4.0.0") <= 0)
            {
                throw new Exception("Old file version. Cannot de-serialize ModelDetails. Please consider converting the model.");
            }

            this.color = (Color)info.GetValue("color", typeof(Color));
            this.grpName = (Helper.GROUPS)info.GetValue("grpName", typeof(Helper.GROUPS));
            this.aggName = (String)info.GetValue("name", typeof(String));
            this.assetExt = (String)info.GetValue("ext", typeof(String));
            this.assetDir = (string)info.GetValue("assetDir", typeof(String));
            if (Helper.CompareVer(currentVer, "1.0.9.6") >= 0)
            {
                createGrid = (bool)info.GetValue("createGrid", typeof(bool));
                cellDim = (double)info.GetValue("cellDim", typeof(double));
            }
            if (Helper.CompareVer(currentVer, "1.2.1.0") >= 0)
            {
                autoConvert = (bool)info.GetValue("autoConvert", typeof(bool));
                try
                {
                    // Assigns the field, not AggregateType, so the setter does not replace the
                    // saved extension read from "ext".
                    this.aggrType = (Helper.AggregateMethod)info.GetValue("aggrType", typeof(Helper.AggregateMethod));
                }
                catch (Exception ex)
                {
                    this.aggrType = Helper.AggregateMethod.Object;
                }
            }
            if (Helper.CompareVer(currentVer, "1.5.0.0") >= 0)
            {
                try
                {
                    this.BriroliaDir = (string)info.GetValue("BriroliaDir", typeof(string));
                }
                catch (Exception ex)
                {
                    this.BriroliaDir = ("");
                }
            }

            this.TaskFolder = Path.Combine(this.BriroliaDir ?? "", "Tasks");

            if (Helper.CompareVer(currentVer, "1.5.0.0") >= 0)
            {
                this.GroundReflectivity = (double)info.GetValue("GroundReflectivity", typeof(double));
                this.TregenzaSkySubDivision = (int)info.GetValue("TregenzaSkySubDivision", typeof(int));
                this.Skytype = (Helper.SkyType)info.GetValue("Skytype", typeof(Helper.SkyType));
                this.UseMaterialMap = (bool)info.GetValue("UseMaterialMap", typeof(bool));
            }
            if (Helper.CompareVer(currentVer, "1.5.0.1") >= 0)
            {
                try
                {
                    // All four share one try. If any read fails, every one of them is reset below,
                    // including values that were already read.
                    LocationInfo = (LocationDetails)info.GetValue("LocationInfo", typeof(LocationDetails));
                    LocalTime = (DateTime)info.GetValue("LocalTime", typeof(DateTime));
                    DetectCubeSize = (bool)info.GetValue("DetectCubeSize", typeof(bool));
                    OctreeDepth = (int)info.GetValue("OctreeDepth", typeof(int));
                }
                catch (Exception ex)
                {
                    // Fallback values: the LONDON location, the current clock time, cube size
                    // detection on and octree depth 0.
                    LocationInfo = LocationDetails.CreateTALDETECLocation("LONDON");
                    LocalTime = DateTime.Now;
                    DetectCubeSize = true;
                    OctreeDepth = 0;
                }
            }
            if (Helper.CompareVer(currentVer, "1.5.0.3") >= 0)
            {
                try
                {
                    BoundingBox = (BoundingBox)info.GetValue("BoundingBox", typeof(BoundingBox));
                }
                catch (Exception ex)
                {
                    BoundingBox = null;
                }
            }

            if (Helper.CompareVer(currentVer, "1.5.0.8") >= 0)
            {
                try
                {
                    ConversionDate = (string)info.GetValue("ConversionDate", typeof(string));
                }
                catch (Exception ex)
                {
                    ConversionDate = "";
                }

            }

        }
        #endregion
    }

}
