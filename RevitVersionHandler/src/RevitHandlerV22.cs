/*
 * Adapts version-neutral calls from the shared handler base to one Revit API generation. Each
 * member casts its loosely typed arguments to Revit types and returns quietly, or returns null or
 * false, when a cast fails. The extensible-storage helpers read and write dictionary fields on
 * Entity objects, pairing a custom spec on field builders with the custom unit on value access.
 * SetTextureProperties is the largest path: inside one appearance-asset edit scope it finds or
 * duplicates an asset for the material, locates the diffuse bitmap, routes each incoming property
 * through the key mapper into a typed setter, then commits. The remaining members turn parameter
 * type names into ForgeTypeId specs, look up text note types, and convert element ids to and from
 * integers.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Visual;
using System;
using System.Collections.Generic;
using System.Linq;
using RevitHandlerV22.Properties;
namespace RevitVersionHandler
{
    public class RevitHandlerV22 : RevitHandlerMain
    {
        /// <summary>
        /// Holds the appearance asset element taken from a Default material when
        /// SetTextureProperties has to duplicate one. Because it is static, every handler instance
        /// shares it, and each constructor call resets it to null.
        /// </summary>
        private static AppearanceAssetElement genericAsset;

        #region Public Methods
        public RevitHandlerV22(string versionNumber, string subVersionNumber) : base(versionNumber, subVersionNumber)
        {
            genericAsset = null;
        }

        public override void SetFieldBuilderAsCustomType(object fieldBuilder)
        {
            FieldBuilder field = fieldBuilder as FieldBuilder;
            if (field == null) { return; }
            // Fields built with the Custom spec are the ones the map accessors below read and
            // write with UnitTypeId.Custom, since a double-valued field is accessed with a unit
            // that matches its spec.
            field.SetSpec(SpecTypeId.Custom);
        }

        public override void SetEntityDoubleMap(object entity, IDictionary<string, double> doubleMap)
        {
            Entity e = entity as Entity;
            if (e == null) { return; }
            // Writes the whole dictionary into the field named DoubleMap, replacing whatever the
            // entity held there before.
            e.Set<IDictionary<string, double>>("DoubleMap", doubleMap, UnitTypeId.Custom);
        }

        public override IDictionary<string, double> GetEntityDoubleMap(object entity)
        {
            Entity e = entity as Entity;
            if (e == null) { return null; }
            // Returns null for a non-Entity argument; otherwise it reads the DoubleMap field with
            // the same custom unit that SetEntityDoubleMap used.
            return e.Get<IDictionary<string, double>>("DoubleMap", UnitTypeId.Custom);
        }

        public override void SetEntityDoubleResultMap(object entity, IDictionary<int, double> doubleResultMap)
        {
            Entity e = entity as Entity;
            if (e == null) { return; }
            e.Set<IDictionary<int, double>>("DoubleResultMap", doubleResultMap, UnitTypeId.Custom);
        }

        public override IDictionary<int, double> GetEntityDoubleResultMap(object entity)
        {
            Entity e = entity as Entity;
            if (e == null) { return null; }
            return e.Get<IDictionary<int, double>>("DoubleResultMap", UnitTypeId.Custom);
        }

        public override void SetColouredSurfaceTransparency(object colouredSurfaceSettings, int transparency)
        {
            AnalysisDisplayColoredSurfaceSettings settings = colouredSurfaceSettings as AnalysisDisplayColoredSurfaceSettings;
            if (settings == null) { return; }
            // Out-of-range input is reset to 0 rather than clamped, so 150 and -5 both give full
            // opacity, while 0 through 100 pass through unchanged.
            if (transparency < 0 || transparency > 100) { transparency = 0; }
            settings.Transparency = transparency;
        }

        /// <summary>
        /// This method maps the given texture property keys to the Revit UnifiedBitmap keys
        /// </summary>
        private string GetUnifiedBitmapKey(string key)
        {
            #region Map keys if they are different across Revit versions
            // Translates the literal key strings used by callers into the API's UnifiedBitmap
            // property-name constants, so the comparisons in SetTextureProperties match against
            // those constants.
            if (key == "UnifiedBitmap.TextureRealWorldScaleX") { return UnifiedBitmap.TextureRealWorldScaleX; }
            else if (key == "UnifiedBitmap.TextureRealWorldScaleY") { return UnifiedBitmap.TextureRealWorldScaleY; }
            else if (key == "UnifiedBitmap.TextureRealWorldOffsetX") { return UnifiedBitmap.TextureRealWorldOffsetX; }
            else if (key == "UnifiedBitmap.TextureRealWorldOffsetY") { return UnifiedBitmap.TextureRealWorldOffsetY; }
            else if (key == "UnifiedBitmap.UnifiedbitmapBitmap") { return UnifiedBitmap.UnifiedbitmapBitmap; }
            else if (key == "UnifiedBitmap.TextureURepeat") { return UnifiedBitmap.TextureURepeat; }
            else if (key == "UnifiedBitmap.TextureVRepeat") { return UnifiedBitmap.TextureVRepeat; }
            else if (key == "UnifiedBitmap.TextureOffsetLock") { return UnifiedBitmap.TextureOffsetLock; }
            else if (key == "UnifiedBitmap.TextureScaleLock") { return UnifiedBitmap.TextureScaleLock; }
            else if (key == "UnifiedBitmap.TextureWAngle") { return UnifiedBitmap.TextureWAngle; }
            #endregion
            // A key with no mapping, such as generic_transparency, comes back unchanged and later
            // matches none of the texture branches.
            return key;
        }

        /// <summary>
        /// This method assigns value to distance kind of AssetPropertyDistance values after doing unit conversion.
        /// </summary>
        private void AssignDistanceValue(Asset connectedAsset, string key, object value)
        {
            // The property must exist as a distance property on the connected asset; the cast on
            // the next line also requires the boxed value to be a double, so a boxed int fails
            // with an invalid cast.
            AssetPropertyDistance distanceProperty = connectedAsset.FindByName(key) as AssetPropertyDistance;
            double designScriptFeetValue = (double)value;
            double revitFeetValue = designScriptFeetValue;

            ForgeTypeId unitTypeId = distanceProperty.GetUnitTypeId();
            #region Based on Revit Unit Type, convert given distance from DesignScript to Revit's unit

            // The factors treat the incoming value as meters and scale it into the property's own
            // display unit. For example, 2.0 with an Inches unit becomes 78.7402, and with
            // Centimeters it becomes 200. Any other unit leaves the value unchanged.
            if (unitTypeId.NameEquals(UnitTypeId.Feet)) { revitFeetValue = designScriptFeetValue * 3.280839895013123; }
            else if (unitTypeId.NameEquals(UnitTypeId.Inches)) { revitFeetValue = designScriptFeetValue * 39.3701; }
            else if (unitTypeId.NameEquals(UnitTypeId.Decimeters)) { revitFeetValue = designScriptFeetValue * 10.0; }
            else if (unitTypeId.NameEquals(UnitTypeId.Centimeters)) { revitFeetValue = designScriptFeetValue * 100.0; }
            else if (unitTypeId.NameEquals(UnitTypeId.Millimeters)) { revitFeetValue = designScriptFeetValue * 1000.0; }
            else if (unitTypeId.NameEquals(UnitTypeId.UsSurveyFeet)) { revitFeetValue = designScriptFeetValue * 3.2808333333; }
            #endregion
            // The check runs on the converted value, after unit scaling.
            if (!distanceProperty.IsValidValue(revitFeetValue)) { return; }
            distanceProperty.Value = revitFeetValue;
        }

        /// <summary>
        /// This method sets Texture Properties on Revit Material
        /// It also does the conversion of different kind of properties into Revit API acceptable values
        /// </summary>
        public override void SetTextureProperties(object material, object document, string matname, Dictionary<string, object> properties)
        {
            try
            {
                #region Setting this method input arguments into correct Revit api types
                Material revitMaterial = material as Material;
                Document revitDocument = document as Document;
                #endregion

                // All asset edits below happen inside this scope and persist only through the
                // Commit call at the end of it.
                using (AppearanceAssetEditScope editScope = new AppearanceAssetEditScope(revitDocument))
                {
                    // Only a material with no appearance asset is given one here; a material that
                    // already has an asset is edited in place.
                    if (revitMaterial.AppearanceAssetId == ElementId.InvalidElementId)
                    {
                        var revitAssets = new FilteredElementCollector(revitDocument).OfClass(typeof(AppearanceAssetElement));
                        // An existing asset whose name equals matname is reused, so a second call
                        // with the same name picks up the asset the first call duplicated instead
                        // of creating another one.
                        var revitAsset = revitAssets.Where(a => a.Name == matname).FirstOrDefault() as AppearanceAssetElement;
                        if (revitAsset == null)
                        {
                            // The search prefers a material named exactly Default that has an
                            // appearance asset, and falls back to the first one whose name starts
                            // with Default.
                            var existingMaterial = new FilteredElementCollector(revitDocument)
                                .OfClass(typeof(Material))
                                .Cast<Material>()
                                .FirstOrDefault(x => x.AppearanceAssetId != ElementId.InvalidElementId && x.Name.Equals("Default"));
                            if (existingMaterial == null)
                            {
                                existingMaterial = new FilteredElementCollector(revitDocument)
                                .OfClass(typeof(Material))
                                .Cast<Material>()
                                .FirstOrDefault(x => x.AppearanceAssetId != ElementId.InvalidElementId && x.Name.StartsWith("Default"));
                            }
                            if (existingMaterial != null)
                            {
                                genericAsset = revitDocument.GetElement(existingMaterial.AppearanceAssetId) as AppearanceAssetElement;
                                if (genericAsset != null)
                                {
                                    // The Default asset is copied under matname, so the Default
                                    // material's own appearance stays untouched.
                                    revitAsset = genericAsset.Duplicate(matname);
                                }
                            }
                        }
                        if (revitAsset == null)
                        {
                            // Reaching this point means no asset named matname exists and no
                            // Default material supplied one to copy, so the material cannot be
                            // given an appearance.
                            throw new Exception("Could not find Default AppearanceAssetElement to duplicate its Asset.\n Please create material in Revit named Default with a texture image.");
                        }
                        // The new or reused asset is attached before the edit scope starts,
                        // because Start takes the material's AppearanceAssetId.
                        revitMaterial.AppearanceAssetId = revitAsset.Id;

                    }

                    Asset originalAsset = editScope.Start(revitMaterial.AppearanceAssetId);
                    #region if asset exists for revit material then set all its properties to values provided from UI or previours material
                    if (originalAsset != null)
                    {
                        #region transparency is a material case separate from texture properties.
                        // Transparency is honoured only when it is the first entry in the
                        // dictionary's enumeration order; in any other position it is ignored.
                        if (properties.ElementAt(0).Key == "generic_transparency")
                        {
                            AssetPropertyDouble generictransparency = originalAsset.FindByName("generic_transparency") as AssetPropertyDouble;
                            double transparency = Convert.ToDouble(properties.ElementAt(0).Value);
                            #region Transparency Conversion

                            // Clamps to 0 through 100 and then scales to 0 through 1. For example,
                            // 40 becomes 0.4, 150 becomes 1.0 and -5 becomes 0.
                            if (transparency < 0) { transparency = 0; }
                            else if (transparency > 100) { transparency = 100; }
                            double dNormTransparency = transparency / 100.0; // normalizes 100 to 1.0
                            #endregion
                            if (generictransparency != null)
                            {
                                if (generictransparency.IsValidValue(dNormTransparency)) { generictransparency.Value = dNormTransparency; }
                            }
                        }
                        #endregion

                        #region set Diffuse bitmap and other related properties to create an Asset and attach it to Material
                        // Looks first for the generic diffuse property; assets of other schemas
                        // may lack it, which is why the scan below exists.
                        AssetProperty diffuse = originalAsset.FindByName("generic_diffuse");

                        if (diffuse == null)
                        {
                            // The fallback walks the top-level properties in index order and takes
                            // the first one whose first connected property is an asset named
                            // UnifiedBitmapSchema.
                            int propertyCount = originalAsset.Size;
                            for (int propIndex = 0; propIndex < propertyCount; propIndex++)
                            {
                                AssetProperty prop = originalAsset.Get(propIndex);
                                if (prop.NumberOfConnectedProperties < 1) { continue; }
                                Asset connectedAsset = prop.GetConnectedProperty(0) as Asset;
                                if (connectedAsset == null) { continue; }
                                if (connectedAsset.Name == "UnifiedBitmapSchema")
                                {
                                    diffuse = prop;
                                    break;
                                }
                            }
                        }
                        if (diffuse == null)
                        {
                            throw new Exception("Could not find Default AppearanceAssetElement to duplicate its Asset.\n Please create material in Revit named Default with a texture image.");
                        }

                        // if diffuse(bitmap) isn't linking to Asset, add these perperties as connected Asset of Diffuse(bitmap).
                        if (diffuse.NumberOfConnectedProperties == 0) { diffuse.AddConnectedAsset("UnifiedBitmapSchema"); }

                        Asset textureAsset = diffuse.GetConnectedProperty(0) as Asset;

                        // This condition governs the whole foreach below, so texture properties
                        // are written only onto a unified bitmap asset; otherwise only the
                        // transparency change is committed.
                        if (textureAsset.Name == "UnifiedBitmapSchema")
                        foreach (KeyValuePair<string, object> pair in properties)
                        {
                            #region Change Revit Material property keys into zero touch intended keys
                            string propkey = GetUnifiedBitmapKey(pair.Key);
                            #endregion

                            // An empty key maps to an empty string and is skipped.
                            if (propkey == "") { continue; }

                            #region if keys are of real world image scale and image offset.
                            // The four real-world scale and offset keys are distance properties,
                            // so they go through unit conversion and range checking instead of
                            // direct assignment.
                            if (propkey == UnifiedBitmap.TextureRealWorldScaleX || propkey == UnifiedBitmap.TextureRealWorldScaleY || propkey == UnifiedBitmap.TextureRealWorldOffsetX || propkey == UnifiedBitmap.TextureRealWorldOffsetY)
                            {
                                AssignDistanceValue(textureAsset, propkey, pair.Value);
                            }
                            #endregion

                            #region if keys are of offset lock and scale lock
                            else if (propkey == UnifiedBitmap.TextureOffsetLock || propkey == UnifiedBitmap.TextureScaleLock || propkey == UnifiedBitmap.TextureURepeat || propkey == UnifiedBitmap.TextureVRepeat)
                            {
                                (textureAsset.FindByName(propkey) as AssetPropertyBoolean).Value = (bool)pair.Value;
                            }
                            #endregion

                            #region if Image angle
                            else if (propkey == UnifiedBitmap.TextureWAngle)
                            {
                                AssetPropertyDouble angleProperty = textureAsset.FindByName(propkey) as AssetPropertyDouble;
                                // The angle is written only when the property accepts it; a
                                // rejected value is dropped without raising an error.
                                if (angleProperty.IsValidValue((double)pair.Value))
                                {
                                    angleProperty.Value = (double)pair.Value;
                                }
                            }
                            #endregion

                            #region if Image Texture
                            else if (propkey == UnifiedBitmap.UnifiedbitmapBitmap)
                            {
                                AssetPropertyString imageAssetProperty = textureAsset.FindByName(propkey) as AssetPropertyString;
                                // The bitmap path is taken from the value's ToString form and
                                // written only when the property accepts it.
                                if (imageAssetProperty.IsValidValue(pair.Value.ToString()))
                                {
                                    imageAssetProperty.Value = pair.Value.ToString();
                                }
                            }
                            #endregion
                        }
                        #endregion
                    }
                    #endregion
                    // Pushes every change made in the scope onto the asset, including the
                    // transparency set earlier.
                    editScope.Commit(true);

                }

            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// For V19+ API, converts parameterType to respective new ForgeTypeId enum value.
        /// </summary>
        public ForgeTypeId GetForgeTypeId(string parameterType)
        {
            ForgeTypeId forgeTypeId;
            // Only the three listed names are recognised; any other string, including null, yields
            // a null ForgeTypeId, which both callers treat as unsupported.
            switch (parameterType)
            {
                case "ParameterType.Text":
                    forgeTypeId = SpecTypeId.String.Text;
                    break;
                case "ParameterType.MultilineText":
                    forgeTypeId = SpecTypeId.String.MultilineText;
                    break;
                case "ParameterType.Number":
                    forgeTypeId = SpecTypeId.Number;
                    break;
                default:
                    forgeTypeId = null;
                    break;
            }
            return forgeTypeId;
        }

        public override bool IsDefinitionParameterTypeSameAs(object definition, string parameterType)
        {
            ForgeTypeId forgeTypeId = GetForgeTypeId(parameterType);
            Definition revitDefinition = definition as Definition;
            // An unsupported type name or a non-Definition argument gives false instead of
            // comparing.
            if (revitDefinition == null || forgeTypeId == null || forgeTypeId == default(ForgeTypeId)) { return false; }
            return revitDefinition.GetDataType() == forgeTypeId;
        }

        public override object CreateExternalDefinitionOptions(string parameterType, string paramName)
        {
            ForgeTypeId forgeTypeId = GetForgeTypeId(parameterType);
            // Returns null for an unsupported type name; otherwise it returns creation options
            // that carry paramName and the mapped spec.
            return forgeTypeId == null || forgeTypeId == default(ForgeTypeId) ? null : new ExternalDefinitionCreationOptions(paramName, forgeTypeId);
        }

        public override object GetTextNoteType(object document, string textFamilyName)
        {
            Document revitDocument = document as Document;
            if (revitDocument == null || string.IsNullOrWhiteSpace(textFamilyName)) { return null; }
            // Returns the first text note type whose parameter, selected by the fixed built-in
            // parameter value, equals textFamilyName exactly, or null when none matches. A blank
            // name or a non-Document argument returns null before any query runs.
            return new FilteredElementCollector(revitDocument)
                .OfClass(typeof(TextNoteType))
                .WherePasses(new ElementParameterFilter(
                    new FilterStringRule(
                        new ParameterValueProvider(new ElementId((BuiltInParameter)(-1002001))),
                        new FilterStringEquals(),
                        textFamilyName)))
                .FirstOrDefault();
        }

        public override bool IsTaggedLocalElementIdSameAs(object independentTag, object entityId)
        {
            IndependentTag tag = independentTag as IndependentTag;
            ElementId id = entityId as ElementId;
            // A null or non-ElementId entityId gives false.
            if (tag == null || id == default(ElementId)) { return false; }
            var ids = tag.GetTaggedLocalElementIds();
            if (ids == null || ids.Count <= 0) { return false; }
            foreach (var taggedId in ids)
            {
                // Ids are compared by their integer values rather than by object reference, so
                // separate ElementId instances with the same value match.
                if (taggedId.IntegerValue == id.IntegerValue) { return true; }
            }
            return false;
        }

        public override object GetElementIdAsObject(object elementId)
        {
            // Returns the id's integer value boxed as an int.
            return (elementId as ElementId).IntegerValue;
        }

        public override long GetElementIdAsLongValue(object elementId)
        {
            // The int id value is widened to long.
            return (elementId as ElementId).IntegerValue;
        }

        public override ElementId CreateElementId(object elementIdValue)
        {
            if (elementIdValue is long) {
                var longElementIdValue = (long)elementIdValue;
                // A long is narrowed to int before the id is built; for example, 42L becomes
                // ElementId 42.
                return new ElementId((int)longElementIdValue);
            }
 
            if (elementIdValue is int) {
                var intElementIdValue = (int)elementIdValue; 
                return new ElementId(intElementIdValue);
            }
 
            // Any type other than long or int, including a numeric string or null, gives
            // InvalidElementId.
            return ElementId.InvalidElementId;
        }

        /// <summary>
        /// Reads the stored IDictionary&lt;string, int&gt; into a Dictionary&lt;string, object&gt;.
        /// </summary>
        public override Dictionary<string, object> GetIdMap(string idMapName, object schemaEntity)
        {
            Entity element = schemaEntity as Entity;
            // Returns null when the argument is not an Entity, when its schema has no field of
            // that name, or when the stored map is null.
            if (element == null || element.Schema.GetField(idMapName) == null) { return null; }
            var idMap = element.Get<IDictionary<string, int>>(idMapName);
            if (idMap == null) { return null; }
            Dictionary<string, object> output = new Dictionary<string, object>();
            // Each int value is boxed into the object-valued output; keys are copied as they are.
            foreach (KeyValuePair<string, int> pair in idMap) { output[pair.Key] = pair.Value; }
            return output;
        }

        /// <summary>
        /// Stores the integer values of a Dictionary&lt;string, object&gt; as IDictionary&lt;string, int&gt;.
        /// </summary>
        public override void SetIdMap(string idMapName, object schemaEntity, Dictionary<string, object> idMap)
        {
            Entity element = schemaEntity as Entity;
            if (element == null || string.IsNullOrWhiteSpace(idMapName)) { return; }
            IDictionary<string, int> input = new Dictionary<string, int>();
            foreach (KeyValuePair<string, object> pair in idMap)
            {
                // Only values that are boxed ints are kept, so a long, a string or a null value is
                // dropped. For example, a map holding 5 and 5L stores just the first entry.
                if (pair.Value is int value) { input[pair.Key] = value; }
            }
            // The stored field is replaced by the filtered map as a whole, so keys absent from
            // idMap are removed from storage.
            element.Set<IDictionary<string, int>>(idMapName, input);
        }
        #endregion
    }
}
