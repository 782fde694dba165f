/*
 * Converts between Revit elements carrying an "AMENITY" extensible-storage entity and Amenity
 * objects, in both directions. Wrap loads the stored details, then lets the element's Mark
 * parameter and level fill in the name and floor. It then builds one combined face from the
 * element's upward solid faces and finally reads the stored results, which default to that face's
 * area. Write rebuilds the string and double maps from the amenity, then adds its lit-area results
 * and calculation info on top.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using BridaNex;
using ZallaRia.DataAccessLayer;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;
using Face = DrasaVan.DataAccessLayer.Framework.Face;
using Document = Autodesk.Revit.DB.Document;
using Entity = Autodesk.Revit.DB.ExtensibleStorage.Entity;

namespace ZallaRia.DataAccessLayer.Wrapper
{
    internal class WrapAmenity : WrapEntity 
    {
        #region Constructor

        public WrapAmenity(Document doc, Guid guid) : base(doc, guid)
        {
            SchemaName = "AMENITY";
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shared parameters are not used for amenities: loading does nothing and saving returns
        /// false without touching the element.
        /// </summary>
        public override void LoadSharedParameters(Element element, ComputableEntity sellarioEntity) { }
        public override bool SaveSharedParameters(Element element, ComputableEntity sellarioEntity) { return false; }

        /// <summary>
        /// Stored details are loaded before the name and floor lookups, so a non-blank Mark
        /// replaces the stored name, while the level name is used only when no floor name was
        /// stored.
        /// </summary>
        public override ComputableEntity Wrap(Element element, long linkedElementId, Entity schemaEntity)
        {
            var amenity = new Amenity();
            RevitBaseDal.SetLinkedModelInfo(element, linkedElementId, amenity);
            amenity.Id = WrapId(element.Id);
            // The Id built from the element id gets its NativeObject replaced by linkedElementId.
            amenity.Id.NativeObject = linkedElementId;
            WrapDetails(amenity, schemaEntity);

            // The transform may be null; WrapFace then uses the face normals and geometry as they
            // are.
            var linkTransform = RevitBaseDal.GetLinkedModelTransform(element, linkedElementId, EntityType.Amenity);

            // name
            var name = element.GetBuiltInParameterValue<string>(BuiltInParameter.ALL_MODEL_MARK, "");
            if (!string.IsNullOrWhiteSpace(name))
            {
                amenity.Name = name;
            }

            // level 
            if (string.IsNullOrWhiteSpace(amenity.FloorName))
            {
                amenity.FloorName = element.GetAmenityLevelName();
            }
            
            // face
            amenity.Face = WrapFace(element, linkTransform);
            if (amenity.Face == null)
                throw new DrasaVan.Notification.RegisteredEntityException(EntityType.Amenity, amenity.UniqueId, $"Could not determine face for amenity {amenity.UniqueId}.");
            var area = 0.0;
            // Each inner face takes the amenity's ids, and the areas are summed, so inner faces of
            // 12 and 3 give a combined Face.Area of 15.
            amenity.Face.InnerFaces.ForEach(f =>
            {
                f.Id.SerializableId = amenity.Id.SerializableId;
                f.Id.SessionId = amenity.Id.SessionId;
                area += f.Area;
            });
            amenity.Face.Area = area;
            // This replaces the id copied from the first inner face by CloneObject, so the
            // combined face carries the amenity's id.
            amenity.Face.Id = amenity.Id;

            // WrapResults needs Face.Area as the default effective area, so it must run after the
            // face is built.
            WrapResults(amenity, schemaEntity);
            WrapTextIDs(amenity, schemaEntity);
            WrapSolidIDs(amenity, schemaEntity);

            return amenity;
        }

        public override Face WrapFace(Element element, Transform linkTransform)
        {
            var faces = new List<Face>();

            // Faces whose world normal falls into these types are skipped (Vector.Ignore: Left
            // skips a sloped underside, Upper a level one, Vertical the sides), so the upward
            // faces are kept.
            var ignoreFaceTypes = new List<FaceType> {FaceType.Left, FaceType.Upper, FaceType.Vertical};

            // Each face's normal is taken at this one parameter point, so a curved face is judged
            // only by the normal there.
            var uv = new UV(0.5, 0.5);
            // References must be computed, or face.Reference would not be available for the stable
            // id below.
            var geomOptions = new Autodesk.Revit.DB.Options { ComputeReferences = true };

            foreach (var geomObject in element.get_Geometry(geomOptions))
            {
                // An exception stops the current geometry object's remaining faces, but faces
                // already added and other geometry objects are kept.
                try
                {
                    if (geomObject is Solid solid)
                    {
                        foreach (Autodesk.Revit.DB.Face face in solid.Faces)
                        {
                            var normal = face.ComputeNormal(uv);
                            var wn = (linkTransform == null ? normal : linkTransform.OfVector(normal)).ToWorldVector();
                            if (wn.Ignore(ignoreFaceTypes)) continue;

                            var extFace = WrapEntity.WrapFace(face, element.Id, linkTransform ?? Transform.Identity);
                            // Faces with an area under 0.3 are dropped as too small.
                            if (extFace == null || extFace.Area < 0.3) continue;

                            extFace.Normal = wn;
                            // The winding test measures the outline alone; the face keeps Revit's area, holes left out.
                            var revitArea = extFace.Area;
                            extFace.MakeAntiClockWise();
                            extFace.Area = revitArea;

                            // The stable reference string lets the face be found again in the
                            // element's document.
                            var extId = new ID { NativeObject = face, HandleId = face.Reference.ConvertToStableRepresentation(element.Document) };
                            extFace.Id = extId;
                            faces.Add(extFace);
                        }
                    }
                }
                catch
                {
                }
            }

            // With no usable face the amenity gets a null face, which Wrap reports as an entity
            // exception.
            if (faces.HasNoElement()) return null;
            // The first face is cloned as the outer face, and InnerFaces holds every kept face,
            // that first one included.
            var extFaceExt = faces.First().CloneObject();
            extFaceExt.InnerFaces = faces;
            return extFaceExt;
        }

        #endregion

        #region Private Methods

        private void WrapDetails(Amenity amenity, Entity schemaEntity)
        {
            // Name, FileVersion, BuildingName and GridSpacing must be present, or the lookup
            // throws; a missing FloorName becomes "".
            var stringMap = schemaEntity.Get<IDictionary<string, string>>("StringMap");
            amenity.Name = stringMap["Name"];
            amenity.FileVersion = stringMap["FileVersion"];
            amenity.BuildingName = stringMap["BuildingName"];
            amenity.FloorName = stringMap.ContainsKey("FloorName") ? stringMap["FloorName"] : "";

            WrapCalculationInfo(amenity, stringMap);

            var doubleMap = RevitBaseDal.RevitVersionHandler.GetEntityDoubleMap(schemaEntity);
            amenity.GridSpacing = doubleMap["GridSpacing"];
        }

        /// <summary>
        /// Results start as [-1, -1, face area], and each stored key overwrites its slot. Any
        /// exception is logged rather than thrown, so slots already set are kept.
        /// </summary>
        private void WrapResults(Amenity amenity, Entity schemaEntity)
        {

            try
            {
                // With no schema, no AMENITY lit-area entry is created.
                if (Schema == null) return;

                amenity.LitAreas[CalculationType.AMENITY] = new DoubleArrayWrapper(new[]
                {
                    -1d, -1d, amenity.Face.Area
                });

                var resultDoubleMap = RevitBaseDal.RevitVersionHandler?.GetEntityDoubleResultMap(schemaEntity);
                if (resultDoubleMap.ContainsKey(AmenityResultKey.LitAreaEx))
                    amenity.LitAreas[CalculationType.AMENITY].Result[0] = resultDoubleMap[AmenityResultKey.LitAreaEx];
                if (resultDoubleMap.ContainsKey(AmenityResultKey.LitAreaPr))
                    amenity.LitAreas[CalculationType.AMENITY].Result[1] = resultDoubleMap[AmenityResultKey.LitAreaPr];
                if (resultDoubleMap.ContainsKey(AmenityResultKey.EffectiveArea))
                    amenity.LitAreas[CalculationType.AMENITY].Result[2] = resultDoubleMap[AmenityResultKey.EffectiveArea];

                var stringMap = schemaEntity.Get<IDictionary<string, string>>(Schema.GetField("StringMap"));
                WrapCalculationInfo(amenity, stringMap);
            }
            catch (Exception ex)
            {
                Logger.Log(ex); 
            }
        }

        #endregion

        #region Write

        /// <summary>
        /// WriteDetails must run first: it replaces the whole string map, and WriteResults then
        /// adds the calculation info to that new map.
        /// </summary>
        public override void Write(ComputableEntity sellarioEntity, Element element, Entity schemaEntity)
        {
            var amenity = sellarioEntity as Amenity;
            WriteDetails(amenity, schemaEntity);
            WriteResults(amenity, schemaEntity, CalculationType.Manual, Regulations.BR406);
        }

        public override void WriteResults(ComputableEntity sellarioEntity, Entity schemaEntity, CalculationType calcType, Regulations regulation)
        {
            var amenity = sellarioEntity as Amenity;
            if (Schema == null) return;

            var resultDoubleMap = RevitBaseDal.RevitVersionHandler?.GetEntityDoubleResultMap(schemaEntity);
            // Results are always read from the AMENITY slot regardless of calcType; calcType
            // only affects the calculation info written to the string map.
            resultDoubleMap[AmenityResultKey.LitAreaEx] = amenity.LitAreas[CalculationType.AMENITY].Result[0];
            resultDoubleMap[AmenityResultKey.LitAreaPr] = amenity.LitAreas[CalculationType.AMENITY].Result[1];
            resultDoubleMap[AmenityResultKey.EffectiveArea] = amenity.LitAreas[CalculationType.AMENITY].Result[2];

            var stringMap = schemaEntity.Get<IDictionary<string, string>>(Schema.GetField("StringMap"));
            WriteCalculationInfo(amenity, stringMap, calcType);
            // The changed string map is set back on the entity, alongside the result double map on
            // the next line.
            schemaEntity.Set("StringMap", stringMap);
            RevitBaseDal.RevitVersionHandler.SetEntityDoubleResultMap(schemaEntity, resultDoubleMap);
        }

        private void WriteDetails(Amenity amenity, Entity schemaEntity)
        {
            IDictionary<string, string> stringMap = new Dictionary<string, string>
            {
                ["Name"] = amenity.Name,
                ["FileVersion"] = Helper.GetFileVersion(),
                ["BuildingName"] = amenity.BuildingName
            };
            // Without an override, FloorName is not stored, so the next Wrap reads "" and falls
            // back to the element's level name.
            if (amenity.OverrideFloorName) stringMap["FloorName"] = amenity.FloorName;

            schemaEntity.Set("StringMap", stringMap);

            // Only GridSpacing is written to the double map, and WrapDetails expects to find it
            // there.
            IDictionary<string, double> doubleMap = new Dictionary<string, double> 
            {
                ["GridSpacing"] = amenity.GridSpacing,
            };
            RevitBaseDal.RevitVersionHandler.SetEntityDoubleMap(schemaEntity, doubleMap);
        }
        #endregion
    }
}
