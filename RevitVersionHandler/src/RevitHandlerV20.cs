/*
 * Adapts version-neutral calls, which pass Revit objects as plain object and enum choices as
 * strings, to the Revit API types this handler compiles against. Most methods cast their object
 * arguments with "as" and then do nothing or return null or false when the cast fails. The handler
 * covers several areas: extensible-storage entity maps, the transparency of analysis coloured
 * surfaces, texture editing on a material's appearance asset, shared parameter definitions, text
 * note type lookup, tag comparison and ElementId conversion to and from integers. The only shared
 * state is the static genericAsset, which is reset by the constructor and filled by
 * SetTextureProperties.
 */
#region Namespaces
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Visual;
using System;
using System.Collections.Generic;
using System.Linq;
#endregion

namespace RevitVersionHandler
{
    public class RevitHandlerV20 : RevitHandlerMain
    {
        /// <summary>
        /// Static, so every instance shares it. It holds the appearance asset last taken from a
        /// "Default" material in SetTextureProperties, and each new handler sets it back to null.
        /// </summary>
        static AppearanceAssetElement genericAsset = null;

        public RevitHandlerV20(string versionNumber, string subVersionNumber) : base(versionNumber, subVersionNumber)
        {
            genericAsset = null;
        }
        
        public override void SetFieldBuilderAsCustomType(object fieldBuilder)
        {
            // Any argument that is not a FieldBuilder is ignored. Giving the field UT_Custom
            // matches the DUT_CUSTOM unit that the entity map accessors below pass to Set and Get.
            var fieldBuilderType = fieldBuilder as FieldBuilder;
            if(fieldBuilderType != null)
            {
                fieldBuilderType.SetUnitType(UnitType.UT_Custom);
            }
        }

        public override void SetEntityDoubleMap(object entity, IDictionary<string, double> doubleMap)
        {
            var entityType = entity as Entity;
            if (entityType != null)
            {
                // Writes the whole dictionary into the entity field named "DoubleMap". A
                // non-Entity argument makes the call a no-op.
                entityType.Set<IDictionary<string, double>>("DoubleMap", doubleMap, DisplayUnitType.DUT_CUSTOM);
            }
        }

        /// <summary>
        /// Returns null when the argument is not an Entity, so callers cannot tell that case apart
        /// from a stored map that is null.
        /// </summary>
        public override IDictionary<string, double> GetEntityDoubleMap(object entity)
        {
            var entityType = entity as Entity;
            if (entityType != null)
            {
               return entityType.Get<IDictionary<string, double>>("DoubleMap", DisplayUnitType.DUT_CUSTOM);
            }
            return null;
        }

        public override void SetEntityDoubleResultMap(object entity, IDictionary<int, double> doubleResultMap)
        {
            var entityType = entity as Entity;
            if (entityType != null)
            {
                // Same pattern as SetEntityDoubleMap, but with integer keys and the field name
                // "DoubleResultMap".
                entityType.Set<IDictionary<int, double>>("DoubleResultMap", doubleResultMap, DisplayUnitType.DUT_CUSTOM);
            }
        }

        public override IDictionary<int, double> GetEntityDoubleResultMap(object entity)
        {
            var entityType = entity as Entity;
            if (entityType != null)
            {
                return entityType.Get<IDictionary<int, double>>("DoubleResultMap", DisplayUnitType.DUT_CUSTOM);
            }
            return null;
        }

        public override void SetColouredSurfaceTransparency(object colouredSurfaceSettings, int transparency)
        {
            var transparencyType = colouredSurfaceSettings as AnalysisDisplayColoredSurfaceSettings;
            if (transparencyType != null)
            {
                // Out-of-range input is reset to 0 rather than clamped: 120 becomes 0, -3 becomes
                // 0, and 55 stays 55.
                if (transparency < 0 || transparency > 100)
                {
                    transparency = 0;
                }

                transparencyType.Transparency = transparency;
            }
        }

        /// <summary>
        /// Turns keys spelled as "UnifiedBitmap.&lt;Name&gt;" into the value of the matching
        /// UnifiedBitmap constant, which is the property name FindByName expects. Any other key,
        /// such as "generic_transparency", comes back unchanged.
        /// </summary>
        private string GetUnifiedBitmapKey(string key)
        {
            if (key == "UnifiedBitmap.TextureRealWorldScaleX")
            {
                return UnifiedBitmap.TextureRealWorldScaleX;
            }
            else if (key == "UnifiedBitmap.TextureRealWorldScaleY")
            {
                return UnifiedBitmap.TextureRealWorldScaleY;
            }
            else if (key == "UnifiedBitmap.TextureRealWorldOffsetX")
            {
                return UnifiedBitmap.TextureRealWorldOffsetX;
            }
            else if (key == "UnifiedBitmap.TextureRealWorldOffsetY")
            {
                return UnifiedBitmap.TextureRealWorldOffsetY;
            }
            else if (key == "UnifiedBitmap.UnifiedbitmapBitmap")
            {
                return UnifiedBitmap.UnifiedbitmapBitmap;
            }
            else if (key == "UnifiedBitmap.TextureURepeat")
            {
                return UnifiedBitmap.TextureURepeat;
            }
            else if (key == "UnifiedBitmap.TextureVRepeat")
            {
                return UnifiedBitmap.TextureVRepeat;
            }
            else if (key == "UnifiedBitmap.TextureOffsetLock")
            {
                return UnifiedBitmap.TextureOffsetLock;
            }
            else if (key == "UnifiedBitmap.TextureScaleLock")
            {
                return UnifiedBitmap.TextureScaleLock;
            }
            else if (key == "UnifiedBitmap.TextureWAngle")
            {
                return UnifiedBitmap.TextureWAngle;
            }
            return key;
        }

        /// <summary>
        /// Treats value as metres and converts it to the property's display unit before storing it.
        /// For example, 0.5 becomes 50 with DUT_CENTIMETERS and about 1.64 with DUT_DECIMAL_FEET.
        /// Units not listed keep the number as given. value must be a boxed double, because
        /// unboxing a boxed int throws InvalidCastException.
        /// </summary>
        private void AssignDistanceValue(Asset connectedAsset, string key, object value)
        {
            var tmpDoubleAsset = connectedAsset.FindByName(key) as AssetPropertyDistance;
            var tmpDoubleValue = (double)value;
            // Validity is checked on the converted value, so a value that fails there is dropped
            // silently and the property keeps its old value.
            var finalValue = tmpDoubleValue;
            switch (tmpDoubleAsset.DisplayUnitType)
            {
                case DisplayUnitType.DUT_DECIMAL_FEET:
                    {
                        finalValue = tmpDoubleValue * 3.280839895013123;
                        break;
                    }
                case DisplayUnitType.DUT_DECIMAL_INCHES:
                    {
                        finalValue = tmpDoubleValue * 39.3701;
                        break;
                    }
                case DisplayUnitType.DUT_DECIMETERS:
                    {
                        finalValue = tmpDoubleValue * 10;
                        break;
                    }
                case DisplayUnitType.DUT_CENTIMETERS:
                    {
                        finalValue = tmpDoubleValue * 100;
                        break;
                    }
                case DisplayUnitType.DUT_MILLIMETERS:
                    {
                        finalValue = tmpDoubleValue * 1000;
                        break;
                    }
            }
            if (!tmpDoubleAsset.IsValidValue(finalValue))
            {
                return;
            }
            tmpDoubleAsset.Value = finalValue;
        }

        /// <summary>
        /// Makes sure the material has an appearance asset, then edits that asset inside an edit
        /// scope. An optional first "generic_transparency" entry sets transparency, and the
        /// remaining keys set the properties of the bitmap connected to the diffuse slot. The edits
        /// are committed at the end.
        /// </summary>
        public override void SetTextureProperties(object material, object document, string matname, Dictionary<string, object> properties)
        {
            try
            {
                var materialType = material as Autodesk.Revit.DB.Material;
                var documentType = document as Autodesk.Revit.DB.Document;

                // Changes made to the asset persist only through scope.Commit. If an exception
                // leaves this block, the scope is disposed without being committed.
                using (AppearanceAssetEditScope scope = new AppearanceAssetEditScope(documentType))
                {
                    // A new asset is assigned only when the material has none. Otherwise its
                    // existing asset is edited in place.
                    if (materialType.AppearanceAssetId == ElementId.InvalidElementId)
                    {
                        // First tries to reuse an appearance asset element that already carries
                        // the material's name.
                        AppearanceAssetElement assetElem =
                               (AppearanceAssetElement)new FilteredElementCollector(documentType)
                                          .OfClass(typeof(AppearanceAssetElement))
                                          .Where(a => a.Name == matname)
                                          .FirstOrDefault();
                        if (null == assetElem)
                        {
                            // Next looks for a material named exactly "Default" that has an
                            // appearance asset, to serve as the template.
                            Material mat = new FilteredElementCollector(documentType)
                                        .OfClass(typeof(Material))
                                        .Cast<Material>()
                                        .Where(
                                            x => x.AppearanceAssetId != ElementId.InvalidElementId &&
                                                 x.Name.Equals("Default"))
                                        .FirstOrDefault();
                            if (null == mat)
                            {
                                // Falls back to the first material whose name starts with
                                // "Default", for example "Default Wall".
                                mat = new FilteredElementCollector(documentType)
                                        .OfClass(typeof(Material))
                                        .Cast<Material>()
                                        .Where(
                                            x => x.AppearanceAssetId != ElementId.InvalidElementId &&
                                                 x.Name.StartsWith("Default"))
                                        .FirstOrDefault();
                            }
                            if (null != mat)
                            {
                                genericAsset = documentType.GetElement(mat.AppearanceAssetId) as AppearanceAssetElement;
                                if (null != genericAsset)
                                {
                                    // The duplicate is named matname, so a later call with the
                                    // same name finds it in the first lookup instead of
                                    // duplicating again.
                                    assetElem = genericAsset.Duplicate(matname);
                                }
                            }
                        }
                        if (null == assetElem)
                        {
                            throw new Exception("Could not find Default AppearanceAssetElement to duplicate its Asset.\n Please create material in Revit named Default with a texture image.");
                        }
                        materialType.AppearanceAssetId = assetElem.Id;
                    }
                    
                    // Start returns the editable asset for the material's appearance asset id. The
                    // remaining edits run only if it is not null.
                    Asset asset = scope.Start(materialType.AppearanceAssetId);
                    if (null != asset)
                    {
                        // Only the first entry of properties is tested for transparency, so
                        // "generic_transparency" must come first in the dictionary's enumeration
                        // order. An empty dictionary makes ElementAt throw.
                        if (properties.ElementAt(0).Key == "generic_transparency")
                        {
                            var transparancyAsset = asset.FindByName("generic_transparency") as AssetPropertyDouble;
                            var transparencyValue = Convert.ToDouble(properties.ElementAt(0).Value);
                            // Clamps to 0..100 and then scales to 0..1: 150 becomes 100 and then
                            // 1.0, 40 becomes 0.4, and -5 becomes 0.
                            if (transparencyValue < 0)
                            {
                                transparencyValue = 0;
                            }
                            else if(transparencyValue > 100)
                            {
                                transparencyValue = 100;
                            }
                            transparencyValue /= 100;
                            if (null != transparancyAsset && transparancyAsset.IsValidValue(transparencyValue))
                            {
                                transparancyAsset.Value = transparencyValue;
                            }
                        }
                        
                        // Prefers the generic schema's diffuse property. Failing that, it takes
                        // the first property whose first connected asset is a UnifiedBitmapSchema.
                        var diffuse = asset.FindByName("generic_diffuse");
                        if (null == diffuse)
                        {
                            for (int idx = 0, size = asset.Size; idx < size; ++idx)
                            {
                                AssetProperty aProperty = asset.Get(idx);
                                if (aProperty.NumberOfConnectedProperties >= 1)
                                {
                                    var tmpVar = (aProperty.GetConnectedProperty(0) as Asset).Name;
                                    if(tmpVar == "UnifiedBitmapSchema")
                                    {
                                        diffuse = aProperty;
                                        break;
                                    }
                                }
                            }
                        }
                        if(diffuse == null)
                        {
                            throw new Exception("Could not find Default AppearanceAssetElement to duplicate its Asset.\n Please create material in Revit named Default with a texture image.");
                        }
                        // Attaches a new bitmap when nothing is connected, so that
                        // GetConnectedProperty(0) below has an asset to return.
                        if (1 > diffuse.NumberOfConnectedProperties)
                        {
                            diffuse.AddConnectedAsset("UnifiedBitmapSchema");
                        }
                        var textureObject = diffuse.GetConnectedProperty(0) as Asset;
                        // If the connected asset uses some other schema, the property loop is
                        // skipped but the scope is still committed, so any transparency change is
                        // kept.
                        if (textureObject.Name == "UnifiedBitmapSchema")
                        {
                            foreach (var p in properties)
                            {
                                string unifiedBitmapKey = GetUnifiedBitmapKey(p.Key);
                                // Keys that match none of the branches below are skipped without
                                // error.
                                if (unifiedBitmapKey != "")
                                {
                                    // The four real-world scale and offset keys pass through the
                                    // metre-to-display-unit conversion. The lock, repeat, angle
                                    // and bitmap keys are written as given.
                                    if (unifiedBitmapKey == UnifiedBitmap.TextureRealWorldScaleX ||
                                        unifiedBitmapKey == UnifiedBitmap.TextureRealWorldScaleY ||
                                        unifiedBitmapKey == UnifiedBitmap.TextureRealWorldOffsetX ||
                                        unifiedBitmapKey == UnifiedBitmap.TextureRealWorldOffsetY)
                                    {
                                        AssignDistanceValue(textureObject, unifiedBitmapKey, p.Value);
                                    }
                                    else if (unifiedBitmapKey == UnifiedBitmap.TextureOffsetLock)
                                    {
                                        (textureObject.FindByName(unifiedBitmapKey) as AssetPropertyBoolean).Value =
                                            (bool)p.Value;
                                    }
                                    else if (unifiedBitmapKey == UnifiedBitmap.TextureScaleLock)
                                    {
                                        (textureObject.FindByName(unifiedBitmapKey) as AssetPropertyBoolean).Value =
                                            (bool)p.Value;
                                    }
                                    else if (unifiedBitmapKey == UnifiedBitmap.TextureURepeat)
                                    {
                                        (textureObject.FindByName(unifiedBitmapKey) as AssetPropertyBoolean).Value =
                                            (bool)p.Value;
                                    }
                                    else if (unifiedBitmapKey == UnifiedBitmap.TextureVRepeat)
                                    {
                                        (textureObject.FindByName(unifiedBitmapKey) as AssetPropertyBoolean).Value =
                                            (bool)p.Value;
                                    }
                                    else if (unifiedBitmapKey == UnifiedBitmap.TextureWAngle)
                                    {
                                        // The angle is written only if the property accepts it.
                                        // p.Value must be a boxed double for the unboxing to
                                        // succeed.
                                        var rotationAsset = textureObject.FindByName(unifiedBitmapKey) as AssetPropertyDouble;
                                        if(rotationAsset.IsValidValue((double)p.Value))
                                        {
                                            rotationAsset.Value =
                                                (double)p.Value;
                                        }
                                    }
                                    else if (unifiedBitmapKey == UnifiedBitmap.UnifiedbitmapBitmap)
                                    {
                                        // Stores the value's string form, expected to be the
                                        // bitmap path, only when the property accepts it.
                                        var bitmapAsset = textureObject.FindByName(unifiedBitmapKey) as AssetPropertyString;
                                        if (bitmapAsset.IsValidValue(p.Value.ToString()))
                                        {
                                            bitmapAsset.Value = p.Value.ToString();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Commits every change made through the scope, including the transparency
                    // change made before the bitmap edits.
                    scope.Commit(true);
                }
            }
            catch (Exception ex)
            {
                // Passes any failure on to the caller, including the exceptions raised above when
                // no template asset or no bitmap slot is found.
                throw ex;
            }
        }

        /// <summary>
        /// Recognises only these three strings. Anything else, including null, yields
        /// ParameterType.Invalid.
        /// </summary>
        public ParameterType GetParameterType(string parameterType)
        {
            return
                parameterType == "ParameterType.Text" ? ParameterType.Text :
                parameterType == "ParameterType.MultilineText" ? ParameterType.MultilineText :
                parameterType == "ParameterType.Number" ? ParameterType.Number :
               ParameterType.Invalid;
        }

        public override bool IsDefinitionParameterTypeSameAs(object definition, string parameterType)
        {
            ParameterType type = GetParameterType(parameterType);
            var definitionObj = definition as Definition;
            // An unrecognised string maps to Invalid, so the result is true only if the
            // definition's own type is Invalid. A non-Definition argument gives false.
            return (definitionObj != null) && (definitionObj.ParameterType == type);
        }

        /// <summary>
        /// Returns null instead of throwing when the type string is not one of the three recognised
        /// names.
        /// </summary>
        public override object CreateExternalDefinitionOptions(string parameterType, string paramName)
        {
            ParameterType type = GetParameterType(parameterType);
            if (ParameterType.Invalid != type)
            {
                return new ExternalDefinitionCreationOptions(paramName, type);
            }
            else
            {
                return null;
            }
        }

        public override object GetTextNoteType(object document, string textFamilyName)
        {
            var doc = document as Document;
            // A null document or a blank name short-circuits to null before any collector is
            // built.
            if ((doc == null) || string.IsNullOrWhiteSpace(textFamilyName))
            {
                return null;
            }

            // Matches TEXT_FAMILY_NAME exactly and case-sensitively (the final true). It returns
            // the first such TextNoteType, or null when none exists.
            return (new FilteredElementCollector(doc).OfClass(typeof(TextNoteType))
               .WherePasses(new ElementParameterFilter(
                  new FilterStringRule(
                     new ParameterValueProvider(
                        new ElementId(BuiltInParameter.TEXT_FAMILY_NAME)),
                     new FilterStringEquals(), textFamilyName, true)))
                         .FirstOrDefault());
        }

        public override bool IsTaggedLocalElementIdSameAs(object independentTag, object entityId)
        {
            var tag = independentTag as IndependentTag;
            var id = entityId as ElementId;
            if ((tag == null) || (id == null))
            {
                return false;
            }
            // Compares the integer values, so two distinct ElementId instances with the same
            // number count as the same element.
            return tag.TaggedLocalElementId.IntegerValue == id.IntegerValue;
        }

        public override object GetElementIdAsObject(object elementId)
        {
            // Returns the id's int boxed as object.
            return (elementId as ElementId).IntegerValue;
        }

        public override long GetElementIdAsLongValue(object elementId)
        {
            // Widens the int id to long for callers that use 64-bit ids.
            return (elementId as ElementId).IntegerValue;
        }

        /// <summary>
        /// A long is narrowed to int with an unchecked cast because the ElementId constructor used
        /// here takes an int. Any other type, including null or a string, yields InvalidElementId.
        /// </summary>
        public override ElementId CreateElementId(object elementIdValue)
        {
            if (elementIdValue is long)
            {
                long id = (long)elementIdValue;
                return new ElementId((int)id);
            }
            else if (elementIdValue is int)
            {
                int id = (int)elementIdValue;
                return new ElementId(id);
            }
            return ElementId.InvalidElementId;
        }

        public override Dictionary<string, object> GetIdMap(string idMapName, object schemaEntity)
        {

            // Returns null when the argument is not an Entity or the schema has no field with that
            // name. This avoids calling Get on a missing field.
            var entity = schemaEntity as Entity;
            if ((entity == null) || (entity.Schema.GetField(idMapName) == null))
            {
                return null;
            }

            IDictionary<string, int> nativeIdMap = entity.Get<IDictionary<string, int>>(idMapName);
            if (nativeIdMap == null)
            {
                return null;
            }

            // Copies the stored ints into a new dictionary with each value boxed as object, which
            // is the shape SetIdMap accepts back.
            Dictionary<string, object> mangedIdMap = new Dictionary<string, object>();
            foreach(var pair in nativeIdMap)
            {
                mangedIdMap[pair.Key] = pair.Value;
            }
            return mangedIdMap;
        }

        /// <summary>
        /// Replaces the stored map as a whole. A non-Entity argument or a blank field name leaves
        /// the entity untouched.
        /// </summary>
        public override void SetIdMap(string idMapName, object schemaEntity, Dictionary<string, object> idMap)
        {
            var entity = schemaEntity as Entity;
            if ((entity == null) || string.IsNullOrWhiteSpace(idMapName))
            {
                return;
            }
            IDictionary<string, int> integerMap = new Dictionary<string, int>();
            foreach (var pair in idMap)
            {
                var value = pair.Value;
                // Keeps only entries whose value is a boxed int and drops the rest silently. For
                // example, {"a": 5, "b": 7L} stores only "a". Values returned by GetIdMap pass
                // this check.
                if (value is int)
                {
                    int integerValue = (int)value;
                    integerMap[pair.Key] = integerValue;
                }
            }

            entity.Set<IDictionary<string, int>>(idMapName, integerMap);
        }
    }
}
