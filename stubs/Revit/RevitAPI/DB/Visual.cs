// Stand-in for the Revit host's Autodesk.Revit.DB.Visual rendering assets (appearance asset properties) and AppearanceAssetEditScope.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Visual
{
    public static class UnifiedBitmap
    {
        public static string TextureRealWorldScaleX => "texture_RealWorldScaleX";
        public static string TextureRealWorldScaleY => "texture_RealWorldScaleY";
        public static string TextureRealWorldOffsetX => "texture_RealWorldOffsetX";
        public static string TextureRealWorldOffsetY => "texture_RealWorldOffsetY";
        public static string UnifiedbitmapBitmap => "unifiedbitmap_Bitmap";
        public static string TextureURepeat => "texture_URepeat";
        public static string TextureVRepeat => "texture_VRepeat";
        public static string TextureOffsetLock => "texture_OffsetLock";
        public static string TextureScaleLock => "texture_ScaleLock";
        public static string TextureWAngle => "texture_WAngle";
    }

    public class AssetProperty
    {
        internal List<Asset> connected = new List<Asset>();
        public string Name { get; internal set; }
        public int NumberOfConnectedProperties => connected.Count;
        public AssetProperty GetConnectedProperty(int index) => connected[index];
        public void AddConnectedAsset(string schemaId) { connected.Add(schemaId == "UnifiedBitmapSchema" ? Asset.Bitmap() : new Asset { Name = schemaId }); }
        internal virtual AssetProperty Clone() { var p = (AssetProperty)MemberwiseClone(); p.connected = connected.Select(a => a.Clone()).ToList(); return p; }
    }
    public class AssetPropertyDouble : AssetProperty
    {
        public double Value { get; set; }
        public bool IsValidValue(double v) => !double.IsNaN(v) && !double.IsInfinity(v);
    }
    public class AssetPropertyDistance : AssetPropertyDouble
    {
        public DisplayUnitType DisplayUnitType { get; internal set; } = DisplayUnitType.DUT_DECIMAL_INCHES;
        public ForgeTypeId GetUnitTypeId() => DisplayUnitType == DisplayUnitType.DUT_DECIMAL_FEET ? UnitTypeId.Feet : DisplayUnitType == DisplayUnitType.DUT_MILLIMETERS ? UnitTypeId.Millimeters : DisplayUnitType == DisplayUnitType.DUT_CENTIMETERS ? UnitTypeId.Centimeters : DisplayUnitType == DisplayUnitType.DUT_DECIMETERS ? UnitTypeId.Decimeters : UnitTypeId.Inches;
    }
    public class AssetPropertyBoolean : AssetProperty { public bool Value { get; set; } }
    public class AssetPropertyString : AssetProperty
    {
        public string Value { get; set; } = "";
        public bool IsValidValue(string v) => v != null;
    }

    public class Asset : AssetProperty
    {
        internal readonly List<AssetProperty> properties = new List<AssetProperty>();
        public int Size => properties.Count;
        public AssetProperty Get(int index) => properties[index];
        public AssetProperty FindByName(string name) => properties.FirstOrDefault(p => p.Name == name);
        internal Asset Clone()
        {
            var a = new Asset { Name = Name };
            a.properties.AddRange(properties.Select(p => p is Asset s ? s.Clone() : p.Clone()));
            a.connected.AddRange(connected.Select(c => c.Clone()));
            return a;
        }
        internal static Asset Generic()
        {
            // Only these two properties exist in this stub, while Revit's Generic schema has many
            // more, so FindByName finds no others here.
            var a = new Asset { Name = "Generic" };
            a.properties.Add(new AssetPropertyDouble { Name = "generic_transparency" });
            a.properties.Add(new AssetProperty { Name = "generic_diffuse" });
            return a;
        }
        internal static Asset Bitmap()
        {
            var b = new Asset { Name = "UnifiedBitmapSchema" };
            foreach (var n in new[] { UnifiedBitmap.TextureRealWorldScaleX, UnifiedBitmap.TextureRealWorldScaleY, UnifiedBitmap.TextureRealWorldOffsetX, UnifiedBitmap.TextureRealWorldOffsetY })
                b.properties.Add(new AssetPropertyDistance { Name = n });
            foreach (var n in new[] { UnifiedBitmap.TextureURepeat, UnifiedBitmap.TextureVRepeat, UnifiedBitmap.TextureOffsetLock, UnifiedBitmap.TextureScaleLock })
                b.properties.Add(new AssetPropertyBoolean { Name = n });
            b.properties.Add(new AssetPropertyDouble { Name = UnifiedBitmap.TextureWAngle });
            b.properties.Add(new AssetPropertyString { Name = UnifiedBitmap.UnifiedbitmapBitmap });
            return b;
        }
    }

    /// <summary>Edits a copy of an appearance asset; Commit puts it back on the element.</summary>
    public class AppearanceAssetEditScope : IDisposable
    {
        readonly Document doc; AppearanceAssetElement element; Asset editing;
        public AppearanceAssetEditScope(Document document) { doc = document; }
        public Asset Start(ElementId assetElementId)
        {
            doc.CheckModifiable();
            element = doc.GetElement(assetElementId) as AppearanceAssetElement ?? throw new Exceptions.ArgumentException("Not an appearance asset element.");
            return editing = element.asset.Clone();
        }
        /// <summary>
        /// The updateRenderingAsset argument is ignored and the edited copy simply replaces the
        /// element's asset; Revit uses that flag to decide whether the rendering asset is updated
        /// too.
        /// </summary>
        public void Commit(bool updateRenderingAsset) { element.asset = editing; editing = null; }
        public void Dispose() { editing = null; }
    }
}
