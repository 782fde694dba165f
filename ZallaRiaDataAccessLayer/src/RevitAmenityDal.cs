/*
 * Registers Revit floor and mass elements as amenities and reads them back, using
 * extensible-storage entities. A host-model element carries its entity on itself. For an element
 * inside a linked model, the entity is kept in a map for that link instance, managed through
 * revitLinkedEntityDal and linkedAmenityDS. Most reads start with GetAllAmenities, which groups
 * candidate elements by link instance id (-1 for the host) and rebuilds the
 * linkedModelAmenitiesById cache. Each element is then checked with IsAmenityRegistered and turned
 * into an Amenity by the shared wrapper. Writes resolve the element with GetAmenityElement, fill
 * an entity through the wrapper, and store it on the element or in the link's map.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Selection;
using BridaNex;
using static BridaNex.Helper;
using ZallaRia.DataAccessLayer.Wrapper;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Face = DrasaVan.DataAccessLayer.Framework.Face;
using Entity = Autodesk.Revit.DB.ExtensibleStorage.Entity;


namespace ZallaRia.DataAccessLayer
{
    /// <summary>
    ///  Revit data access layer Amenity.
    /// </summary>
    internal class RevitAmenityDal : RevitEntityDal, IAmenityDal
    {
        /// <summary>
        /// The wrapper built here is shared by every member below except GetAllNamesFromEntities,
        /// which makes its own. While wrapper.Schema is null, the select methods return empty lists
        /// or null, and Delete creates the schema on demand.
        /// </summary>
        public RevitAmenityDal()
        {
            //Init wrapper
            wrapper = new WrapAmenity(document, amnSchemaGuid);
        }



        /// <summary>
        /// Delete Amenity record in APEX database.
        /// </summary>
        /// <param name="amenity">Target Amenity.</param>
        /// <param name="conn">Database connection.</param>
        /// <returns>True if succeed, false if not.</returns>
        #region IAmenityDal Members
        public bool Delete(Amenity amenity, IConnectionDal conn = null)
        {
            // ReloadId turns the program's ID into a Revit ElementId. GetAmenityElement then
            // resolves it either in the host (LinkedModelId -1) or under the link instance whose
            // id LinkedModelId holds.
            ElementId elementId = RevitHelper.ReloadId(amenity.Id);
            Element element = GetAmenityElement(elementId, amenity.LinkedModelId);
            if (null == element)
                return false;
            // DeleteEntity below needs a schema to remove, so one is created from the wrapper's
            // schema name and amnSchemaGuid when none exists yet.
            if (null == wrapper.Schema)
                wrapper.Schema = RevitSchemaHelper.CreateSchema(wrapper.SchemaName, amnSchemaGuid);

            // Entities of linked elements are not stored on the element, so the record is removed
            // from the map kept for the link instance, keyed by the element id as a long.
            if (amenity.IsFromLinkedModel) // is amenity belongs to linked model
            {
                // now remove the link model element from entities map...
                long linkedModelElementIdLong;
                try
                {
                    // A failure while converting the id or removing the map entry is reported as
                    // false rather than thrown.
                    linkedModelElementIdLong = RevitVersionHandler.GetElementIdAsLongValue(elementId);
                    revitLinkedEntityDal.DeleteFromLinkedModelEntities(linkedAmenityDS, amenity.LinkedModelId, linkedModelElementIdLong);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else
                return element.DeleteEntity(wrapper.Schema);
        }


        /// <summary>
        /// Insert new Amenity record in APEX database.
        /// </summary>
        /// <param name="amenity">Target amenity.</param>
        /// <param name="conn">Database connection.</param>
        /// <returns>True if succeed, false if not.</returns>
        public bool Insert(Amenity amenity, IConnectionDal conn = null)
        {
            // An element that cannot be resolved stops the insert with false before any face, name
            // or entity work is done.
            ElementId elementId = RevitHelper.ReloadId(amenity.Id);
            Element element = GetAmenityElement(elementId, amenity.LinkedModelId);
            if (null == element)
                return false;

            // amenity is a grouped entity, always apply transform if element is within linked model 
            Transform transform = RevitBaseDal.GetLinkedModelTransform(element, amenity.LinkedModelId, EntityType.Amenity);

            // The face is computed from the element with the transform from
            // GetLinkedModelTransform. If the face is null, an exception is thrown before any
            // entity is created or written.
            amenity.Face = wrapper.WrapFace(element, transform);
            if (null == amenity.Face)
                throw new Exception("Cannot register amenity " + amenity.Name + ". Could not determine face.");

            // Create amenity schema entity.
            Entity entity = CreateSchemaEntity();
            // A non-blank Mark parameter on the element becomes the amenity name as it stands;
            // only a blank Mark leads to a generated name.
            string amnMarkName = RevitParamHelper.GetBuiltInParameterValue<string>(
                                                        element, BuiltInParameter.ALL_MODEL_MARK);
            if (!string.IsNullOrWhiteSpace(amnMarkName))
                amenity.Name = amnMarkName;
            else
            {
                // Any exception raised while generating the name is swallowed by the empty catch,
                // and registration goes on with whatever name was last assigned.
                try
                {
                    //generate unique name by MarkCounter
                    bool isUnique = false;
                    // With "-1" for every filter, SelectNamesBy returns the "building_floor_name"
                    // string of every registered amenity, held in a set that ignores case.
                    HashSet<string> existingNames = SelectNamesBy("-1", "-1", "-1");
                    string amnNamePrefix = RevitAmenityHelper.GetUnMarkedAmenityNamePrefix(element);
                    // There are up to 400 attempts, each appending the value from
                    // GetLastNameCounter to the prefix; for example, prefix "Slab" and counter 12
                    // give "Slab12". Each attempt is checked by looking up amenity.UniqueId in the
                    // existing names.
                    for (int i = 0; i < 400; i++)
                    {
                        amenity.Name = string.Format("{0}{1}", amnNamePrefix, GetLastNameCounter(EntityType.Amenity));
                        if (!existingNames.Contains(amenity.UniqueId))
                        {
                            isUnique = true;
                            break;
                        }
                    }

                    if (!isUnique)
                        throw new Exception(string.Format("Amenity name {0} is already registered. Please try another combination",
                                                                                                    amenity.UniqueId));

                    // The generated name is written back to the Mark only for host elements;
                    // elements inside linked documents keep their Mark unchanged.
                    if (!(amenity as ComputableEntity).IsFromLinkedModel)
                        RevitParamHelper.SetBuiltInParameterForElement(element, BuiltInParameter.ALL_MODEL_MARK, amenity.Name);
                }
                catch { }
            }


            //Create parameters:
            amenity.LitAreas[CalculationType.AMENITY] = new DoubleArrayWrapper(new double[] { -1, -1, amenity.Face.Area });

            //Write data into schema entity.
            wrapper.Write(amenity, element, entity);

            // The element id is stored as decimal text in the entity's "Parameter1" field; for
            // example, id 348215 is stored as "348215".
            long elementIdLong = RevitVersionHandler.GetElementIdAsLongValue(elementId);
            entity.Set<string>("Parameter1", string.Format("{0}", elementIdLong));

            // A linked amenity's entity is appended to its link's map as a one-item list, while a
            // host amenity's entity is set on the element itself. Either way the method reports
            // true.
            if (amenity.IsFromLinkedModel) // is amenity belongs to linked model
                revitLinkedEntityDal.AppendToLinkedModelEntities(linkedAmenityDS, amenity.LinkedModelId, new List<Entity>() { entity });
            else
                element.SetEntity(entity);
            return true;
        }


        /// <summary>
        /// Resolves the element from the face's ID rather than the amenity's ID and asks
        /// GetEntityFace for the face. Any exception on the way, including a null Face, yields null
        /// instead of being thrown.
        /// </summary>
        public Face GetAmenityFace(Amenity amenity)
        {
            Face face = null;
            try
            {
                ElementId elementId = RevitHelper.ReloadId(amenity.Face.Id);
                Element element = GetAmenityElement(elementId, amenity.LinkedModelId);
                face = GetEntityFace(amenity.Id, element, amenity.LinkedModelId, EntityType.Amenity);
            }
            catch { }
            return face;
        }


        /// <summary>
        /// For each amenity, the face ID's NativeObject is overwritten with the link instance id,
        /// which SelectBy(ID) reads as the link to search (-1 for host). The input amenities' face
        /// IDs are changed in place. An amenity that no longer resolves or is no longer registered
        /// is left out, so the result can be shorter than the input.
        /// </summary>
        public List<Amenity> Reload(List<Amenity> amnts, bool loadAttachedData)
        {
            List<Amenity> reloadedAmenities = new List<Amenity>();
            for (int i = 0; i < amnts.Count; ++i)
            {
                Amenity amn = amnts[i];
                ElementId faceElementId = RevitHelper.ReloadId(amn.Face.Id);
                amn.Face.Id.NativeObject = amn.LinkedModelId;
                Amenity refetchedAmenity = SelectBy(amn.Face.Id);
                if (null != refetchedAmenity)
                    reloadedAmenities.Add(refetchedAmenity);
            }
            return reloadedAmenities;
        }


        /// <summary>
        /// Select all Amenity records in APEX database.
        /// </summary>
        /// <returns>List of Amenity.</returns>
        public List<Amenity> SelectAll()
        {
            // Errors are gathered per element so that one failing amenity does not stop the rest.
            // They are joined with newlines and passed to HandleException once, after the loops.
            List<string> exceptions = new List<string>();
            // Key -1 always holds the host elements; any other key is a link instance id whose
            // value lists that link's floors and masses.
            Dictionary<long, List<Element>> allamenities = GetAllAmenities(IncludeRegisteredEntitiesOnLinkedModels);

            List<Amenity> amenities = new List<Amenity>() { };
            // The empty list is returned when there is no schema, although GetAllAmenities has
            // already rebuilt the link cache.
            if (null == wrapper.Schema)
                return amenities;

            foreach (var kvp in allamenities)
            {
                long linkedModelElementIdLong = kvp.Key;
                List<Element> amenitiesFoRegModel = kvp.Value;
                Dictionary<long, Entity> entitiesMap = null;
                // Host elements get a null map and are checked through the entity on the element;
                // linked elements are looked up in the map loaded once per link.
                if (linkedModelElementIdLong != -1)
                    entitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedAmenityDS, linkedModelElementIdLong);

                foreach (var element in amenitiesFoRegModel)
                {
                    Entity schemaEntity = null;
                    // Elements without an amenity entity are only candidates, not amenities, and
                    // are skipped silently.
                    if (false == IsAmenityRegistered(element, wrapper.Schema, ref schemaEntity, linkedModelElementIdLong, entitiesMap))
                        continue;
                    try
                    {
                        Amenity amenity = SelectBy(element, linkedModelElementIdLong, schemaEntity);
                        if (null != amenity)
                            amenities.Add(amenity);
                    }
                    catch (DrasaVan.Notification.RegisteredEntityException ex1)
                    {
                        exceptions.Add(string.IsNullOrWhiteSpace(ex1.UniqueId) ? "unnamed amenity" : ex1.UniqueId);
                    }
                    catch (Exception ex2)
                    {
                        exceptions.Add("unnamed amenity: " + ex2.Message);
                    }
                }
            }
            if (exceptions.Count > 0)
                HandleException(new Exception(string.Join(System.Environment.NewLine, exceptions.ToArray())), false, OperationMode.Apexcute);
            return amenities;
        }


        /// <summary>
        /// Each filter is either "-1", meaning any value, or a value compared case-insensitively
        /// through ToLower. For example, ("B1", "-1", "-1") returns every registered amenity whose
        /// building part lowercases to "b1".
        /// </summary>
        public List<Amenity> SelectBy(string buildingId, string floorId, string amenityId)
        {
            List<string> exceptions = new List<string> { };
            Dictionary<long, List<Element>> allamenities = GetAllAmenities(IncludeRegisteredEntitiesOnLinkedModels);
            List<Amenity> amenities = new List<Amenity>() { };
            if (null == wrapper.Schema)
                return amenities;
            // Filters are lowercased once here; the values from WrapName are lowercased per
            // comparison below.
            buildingId = buildingId.ToLower();
            floorId = floorId.ToLower();
            amenityId = amenityId.ToLower();

            foreach (var kvp in allamenities)
            {
                long linkedModelElementIdLong = kvp.Key;
                List<Element> amenitiesFoRegModel = kvp.Value;
                Dictionary<long, Entity> entitiesMap = null;
                if (linkedModelElementIdLong != -1)
                    entitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedAmenityDS, linkedModelElementIdLong);
                foreach (var element in amenitiesFoRegModel)
                {
                    Entity schemaEntity = null;
                    if (false == IsAmenityRegistered(element, wrapper.Schema, ref schemaEntity, linkedModelElementIdLong, entitiesMap))
                        continue;

                    // When all three filters are wildcards, every registered amenity matches
                    // without calling WrapName.
                    bool match = (buildingId == "-1" && floorId == "-1" && amenityId == "-1");
                    if (!match)
                    {
                        // WrapName's result is read by position as building, floor and amenity
                        // name. The nested ifs require all three positions to match, or to be
                        // wildcards.
                        string[] amenityBuildingFloorName = wrapper.WrapName(element, schemaEntity, EntityType.Amenity);
                        if (buildingId == "-1" || buildingId == amenityBuildingFloorName[0].ToLower())
                            if (floorId == "-1" || floorId == amenityBuildingFloorName[1].ToLower())
                                if (amenityId == "-1" || amenityId == amenityBuildingFloorName[2].ToLower())
                                    match = true;
                    }

                    if (match)
                    {
                        try
                        {
                            Amenity amenity = SelectBy(element, linkedModelElementIdLong, schemaEntity);
                            if (null != amenity)
                                amenities.Add(amenity);
                        }
                        catch (DrasaVan.Notification.RegisteredEntityException ex1)
                        {
                            exceptions.Add(string.IsNullOrWhiteSpace(ex1.UniqueId) ? "unnamed amenity" : ex1.UniqueId);
                        }
                        catch (Exception ex2)
                        {
                            exceptions.Add("unnamed amenity: " + ex2.Message);
                        }
                    }
                }
            }
            if (exceptions.Count > 0)
                HandleException(new Exception(string.Join(System.Environment.NewLine, exceptions.ToArray())), false, OperationMode.Apexcute);
            return amenities;
        }


        /// <summary>
        /// Only the all-wildcard case returns an amenity: the first registered one in dictionary
        /// order, host elements before links. Other ids let the loops finish, and null is returned.
        /// </summary>
        public Amenity SelectById(string buildingId, string floorId, string amenityId)
        {
            List<string> exceptions = new List<string> { };
            Dictionary<long, List<Element>> allamenities = GetAllAmenities(IncludeRegisteredEntitiesOnLinkedModels);

            if (null == wrapper.Schema)
                return null;

            buildingId = buildingId.ToLower();
            floorId = floorId.ToLower();
            amenityId = amenityId.ToLower();

            foreach (var kvp in allamenities)
            {
                long linkedModelElementIdLong = kvp.Key;
                List<Element> amenitiesFoRegModel = kvp.Value;
                Dictionary<long, Entity> entitiesMap = null;
                if (linkedModelElementIdLong != -1)
                    entitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedAmenityDS, linkedModelElementIdLong);
                foreach (var element in amenitiesFoRegModel)
                {
                    Entity schemaEntity = null;
                    if (false == IsAmenityRegistered(element, wrapper.Schema, ref schemaEntity, linkedModelElementIdLong, entitiesMap))
                        continue;

                    if (buildingId == "-1" && floorId == "-1" && amenityId == "-1")
                        return SelectBy(element, linkedModelElementIdLong, schemaEntity);
                }
            }

            if (exceptions.Count > 0)
                HandleException(new Exception(string.Join(System.Environment.NewLine, exceptions.ToArray())), false, OperationMode.Apexcute);
            return null;
        }


        public List<Amenity> SelectByGroup(string groupId)
        {
            // The group DAL is created by name through DataLayerFactory. It supplies the IDs of
            // the group's entities, which are then resolved one by one.
            IGroupDal gd = DataLayerFactory.CreateDalInstance("Group") as IGroupDal;
            ID[] ids = gd.SelectEntityIds(groupId);
            return SelectBy(ids);
        }


        /// <summary>
        /// IDs that do not resolve to a registered amenity are dropped, so the result may be
        /// shorter than ids and may be empty.
        /// </summary>
        private List<Amenity> SelectBy(ID[] ids)
        {
            List<Amenity> amenities = new List<Amenity>() { };
            foreach (var id in ids)
            {
                Amenity amenity = SelectBy(id);
                if (null != amenity)
                    amenities.Add(amenity);
            }
            return amenities;
        }


        /// <summary>
        /// The link instance id arrives in id.NativeObject as a boxed long. Any other content,
        /// including null, means the element is looked up in the host model (-1).
        /// </summary>
        private Amenity SelectBy(ID id)
        {
            if (ID.IsNull(id))
                return null;

            // LinkedModelElementId:
            long linkedModelElementIdLong = -1;
            if (id.NativeObject is long)
                linkedModelElementIdLong = (long)id.NativeObject;

            ElementId amnElementId = RevitHelper.ReloadId(id);
            if (amnElementId == null)
                return null;

            Element element = GetAmenityElement(amnElementId, linkedModelElementIdLong);
            if (null == element)
                return null;

            // The link's entity map is loaded only for linked ids; host elements are checked on
            // the element itself.
            Dictionary<long, Entity> entitiesMap = null;
            if (linkedModelElementIdLong != -1)
                entitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedAmenityDS, linkedModelElementIdLong);
            Entity schemaEntity = null;
            if (false == IsAmenityRegistered(element, wrapper.Schema, ref schemaEntity, linkedModelElementIdLong, entitiesMap))
                return null;

            // Unlike SelectBy(Element, ...), this calls Wrap directly, so exceptions from wrapping
            // reach the caller.
            return wrapper.Wrap(element, linkedModelElementIdLong, schemaEntity) as Amenity;
        }


        /// <summary>
        /// The user picks several elements, using the linked or the host filter according to
        /// EnableSelectEntitiesOnLinkedModels. The result is null when nothing is picked and an
        /// empty list when no pick is a registered amenity. Failures are gathered and reported
        /// once, as in SelectAll.
        /// </summary>
        public List<Amenity> SelectAmenitiesFromCommand(string msg, bool loadTexts = false)
        {
            ISelectionFilterDal selAmenityFilter;
            Dictionary<long, List<Element>> elementMap;
            List<Amenity> amenities = new List<Amenity>();
            if (EnableSelectEntitiesOnLinkedModels)
            {
                selAmenityFilter = new LinkedModelAmenitySelectionFilter(document);
                elementMap = PickObjectsFromLinkedModel(uiDocument.Selection, selAmenityFilter, msg);
            }
            else
            {
                selAmenityFilter = new AmenitySelectionFilter(document);
                elementMap = PickObjectsFromHostModel(uiDocument.Selection, selAmenityFilter, msg);
            }
            if (elementMap.HasNoElement())
                return null;

            // As the one-item pick does: the linked amenities are wrapped through the link cache.
            if (EnableSelectEntitiesOnLinkedModels && null == linkedModelAmenitiesById)
                GetAllAmenities(IncludeRegisteredEntitiesOnLinkedModels);

            List<string> exceptions = new List<string>();
            foreach (var kvp in elementMap)
            {
                long linkedModelElementIdLong = kvp.Key;
                List<Element> selectedAmenities = kvp.Value;
                Dictionary<long, Entity> entitiesMap = null;
                // The link's map is read only when linked picking is on and the key is a link
                // instance id; host picks keep a null map.
                if (EnableSelectEntitiesOnLinkedModels && linkedModelElementIdLong != -1)
                    entitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedAmenityDS, linkedModelElementIdLong);
                foreach (var element in selectedAmenities)
                {
                    try
                    {
                        Entity schemaEntity = null;
                        // Picked elements without an amenity entity are skipped without being
                        // reported.
                        if (false == IsAmenityRegistered(element, wrapper.Schema, ref schemaEntity, linkedModelElementIdLong, entitiesMap))
                            continue;
                        Amenity amenity = SelectBy(element, linkedModelElementIdLong, schemaEntity);
                        if (null == amenity)
                            continue;
                        amenities.Add(amenity);
                    }
                    catch (DrasaVan.Notification.RegisteredEntityException ex1)
                    {
                        exceptions.Add(string.IsNullOrWhiteSpace(ex1.UniqueId) ? "unnamed amenity" : ex1.UniqueId);
                    }
                    catch (Exception ex2)
                    {
                        exceptions.Add("unnamed amenity: " + ex2.Message);
                    }
                }
            }
            if (exceptions.Count > 0)
                HandleException(new Exception(string.Join(System.Environment.NewLine, exceptions.ToArray())), false, OperationMode.Apexcute);
            return amenities;
        }

        /// <summary>
        /// Returns the first registered amenity that wraps successfully, in dictionary order with
        /// the host first. Exceptions for single elements are dropped so the search goes on, and
        /// null means none was found.
        /// </summary>
        public Amenity SelectLucky()
        {
            if (null == wrapper.Schema)
                return null;

            Dictionary<long, List<Element>> allamenities = GetAllAmenities(IncludeRegisteredEntitiesOnLinkedModels);


            // Select amenities in APEX one by one.
            foreach (var kvp in allamenities)
            {
                long linkedModelElementIdLong = kvp.Key;
                List<Element> amenitiesFoRegModel = kvp.Value;
                Dictionary<long, Entity> entitiesMap = null;
                if (linkedModelElementIdLong != -1)
                    entitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedAmenityDS, linkedModelElementIdLong);
                foreach (var element in amenitiesFoRegModel)
                {
                    try
                    {
                        Entity schemaEntity = null;
                        if (false == IsAmenityRegistered(element, wrapper.Schema, ref schemaEntity, linkedModelElementIdLong, entitiesMap))
                            continue;
                        Amenity amenity = SelectBy(element, linkedModelElementIdLong, schemaEntity);
                        if (null != amenity)
                            return amenity;
                    }
                    catch (Exception)
                    { }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns one "building_floor_name" string per matching registered amenity. Each filter is
        /// "-1" for any value or a value compared case-insensitively, and winId filters the name
        /// part. The set ignores case, so "B1_L2_Pool" and "b1_l2_pool" are kept once.
        /// </summary>
        public HashSet<string> SelectNamesBy(string buildingId, string floorId, string winId)
        {
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Dictionary<long, List<Element>> allamens = GetAllAmenities(IncludeRegisteredEntitiesOnLinkedModels);
            List<Amenity> amens = new List<Amenity>();
            if (null == wrapper.Schema)
                return names;
            buildingId = buildingId.ToLower();
            floorId = floorId.ToLower();
            winId = winId.ToLower();

            // Select amenities in APEX one by one.
            foreach (var kvp in allamens)
            {
                long linkedModelElementIdLong = kvp.Key;
                List<Element> amenitiesFoRegModel = kvp.Value;
                Dictionary<long, Entity> entitiesMap = null;
                if (linkedModelElementIdLong != -1)
                    entitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedAmenityDS, linkedModelElementIdLong);
                foreach (var element in amenitiesFoRegModel)
                {
                    Entity schemaEntity = null;
                    // Unregistered elements are skipped before WrapName is called.
                    if (false == IsAmenityRegistered(element, wrapper.Schema, ref schemaEntity, linkedModelElementIdLong, entitiesMap))
                        continue;
                    try
                    {
                        bool match = false;
                        string[] amenityBuildingFloorName = wrapper.WrapName(element, schemaEntity, EntityType.Amenity);
                        // All three positions must match or be wildcards, for example ("-1", "l2",
                        // "-1") keeps every amenity on floor "L2".
                        if (buildingId == "-1" || buildingId == amenityBuildingFloorName[0].ToLower())
                            if (floorId == "-1" || floorId == amenityBuildingFloorName[1].ToLower())
                                if (winId == "-1" || winId == amenityBuildingFloorName[2].ToLower())
                                    match = true;

                        if (!match)
                            continue;

                        // The stored string keeps the casing returned by WrapName, while the
                        // matching above used lowercased copies.
                        names.Add(string.Format("{0}_{1}_{2}",
                           amenityBuildingFloorName[0], amenityBuildingFloorName[1], amenityBuildingFloorName[2]));
                    }
                    catch (Exception)
                    { }
                }
            }
            return names;
        }

        /// <summary>
        /// The single-pick counterpart of SelectAmenitiesFromCommand. A linked pick yields the link
        /// instance in the host (ElementId) and the element inside the link (LinkedElementId); a
        /// host pick yields only ElementId. The result is null when the pick is empty, invalid,
        /// unresolvable or not registered, and errors are reported through HandleException.
        /// </summary>
        public Amenity SelectAmenityFromCommand(string msg, bool loadTexts)
        {
            List<Amenity> amenities = new List<Amenity>();

            //Pickupamenityand create entity.
            Reference refer = null;
            ISelectionFilterDal selAmenityFilter;
            if (EnableSelectEntitiesOnLinkedModels)
            {
                selAmenityFilter = new LinkedModelAmenitySelectionFilter(document);
                refer = uiDocument.Selection.PickObject(ObjectType.LinkedElement, (ISelectionFilter)selAmenityFilter, msg);
            }
            else
            {
                selAmenityFilter = new AmenitySelectionFilter(document);
                refer = uiDocument.Selection.PickObject(ObjectType.Element, (ISelectionFilter)selAmenityFilter, msg);
            }


            //Get Selected object
            if (null == refer)
                return null;

            string exception = null;
            try
            {
                Element element = null;
                long linkedModelElementIdLong = -1;
                Dictionary<long, Entity> entitiesMap = null;
                if (EnableSelectEntitiesOnLinkedModels)
                {
                    ElementId linkedRevitFileElementId = refer.ElementId, linkedModelElementId = refer.LinkedElementId;
                    // A reference without both ids is not a pick inside a linked model, so null is
                    // returned.
                    if (linkedRevitFileElementId == ElementId.InvalidElementId || linkedModelElementId == ElementId.InvalidElementId)
                        return null;
                    // The link cache is filled only when it has never been built; an existing
                    // cache is reused as it is.
                    if (null == linkedModelAmenitiesById)
                        GetAllAmenities(IncludeRegisteredEntitiesOnLinkedModels);
                    RevitLinkInstance linkInstance = document.GetElement(linkedRevitFileElementId) as RevitLinkInstance;

                    // Any failure while reading the link document or its element falls to the
                    // catch blocks below and is reported rather than thrown.
                    Document linkedRevitFile = linkInstance.GetLinkDocument();
                    element = linkedRevitFile.GetElement(linkedModelElementId);
                    // The entity map is keyed by the link instance's id in the host, not by the
                    // picked element's id.
                    linkedModelElementIdLong = RevitVersionHandler.GetElementIdAsLongValue(linkedRevitFileElementId);
                    entitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedAmenityDS, linkedModelElementIdLong);
                }
                else
                    element = GetAmenityElement(refer.ElementId, -1);

                if (null == element)
                    return null;

                Entity schemaEntity = null;
                if (false == IsAmenityRegistered(element, wrapper.Schema, ref schemaEntity, linkedModelElementIdLong, entitiesMap))
                    return null;

                return SelectBy(element, linkedModelElementIdLong, schemaEntity);
            }
            catch (DrasaVan.Notification.RegisteredEntityException ex1)
            {
                exception = string.IsNullOrWhiteSpace(ex1.UniqueId) ? "unnamed amenity" : ex1.UniqueId;
            }
            catch (Exception ex2)
            {
                exception = "unnamed amenity: " + ex2.Message;
            }
            if (!string.IsNullOrWhiteSpace(exception))
                HandleException(new Exception(exception), false, OperationMode.Apexcute);
            return null;
        }


        /// <summary>
        /// Reads the amenity's existing entity, for host or link, overwrites it with the amenity's
        /// current data, and stores it back the same way Insert does. Listeners are then notified.
        /// An element that cannot be resolved ends the call silently.
        /// </summary>
        public void Update(Amenity amenity, IConnectionDal conn = null)
        {
            ElementId elementId = RevitHelper.ReloadId(amenity.Id);
            Element element = GetAmenityElement(elementId, amenity.LinkedModelId);
            if (null == element)
                return;

            // Create amenity schema entity.
            Dictionary<long, Entity> entitiesMap = null;
            if ((amenity as ComputableEntity).IsFromLinkedModel)
                entitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedAmenityDS, amenity.LinkedModelId);
            // GetComputableEntitySchemaEntity receives the link map only for linked amenities; for
            // host amenities the map stays null.
            Entity entity = GetComputableEntitySchemaEntity(element, wrapper.Schema, amnSchemaGuid, amenity.LinkedModelId, entitiesMap);

            //Write data to schema entity.
            wrapper.Write(amenity, element, entity);

            if ((amenity as ComputableEntity).IsFromLinkedModel) // is amenity belongs to linked model
            {
                long linkedFileElementIdLong = RevitVersionHandler.GetElementIdAsLongValue(elementId);
                revitLinkedEntityDal.UpdateLinkedModelEntity(linkedAmenityDS, amenity.LinkedModelId, entity, linkedFileElementIdLong);
            }
            else
                element.SetEntity(entity);
            // EntityArgs is shared state. Its Type is set just before raising the event, so
            // handlers of this update see "LABEL".
            EntityArgs.Type = "LABEL";
            OnEntityUpdated(amenity, EntityArgs);
        }



        /// <summary>
        /// Returns the IDs of the current pre-selection, filtered to amenities by
        /// GetPreSelectedEntities.
        /// </summary>
        public ID[] GetPreSelected()
        {
            return GetPreSelectedEntities(FilterType.Amenity);
        }

        /// <summary>
        /// Each amenity is resolved from its face's ID. Its calculation results are written into
        /// its entity, which is stored back on the element or in the link's map.
        /// </summary>
        public void WriteResult(List<Amenity> amenities, Regulations regulation)
        {
            foreach (var amenity in amenities)
            {
                ElementId elementId = RevitHelper.ReloadId(amenity.Face.Id);
                Element element = GetAmenityElement(elementId, amenity.LinkedModelId);
                // An amenity with no element or entity left is skipped; the others still get their
                // results, as the room and window writers skip theirs.
                if (null == element)
                    continue;

                Dictionary<long, Entity> entitiesMap = null;
                if (amenity.IsFromLinkedModel)
                    entitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedAmenityDS, amenity.LinkedModelId);
                Entity entity = GetComputableEntitySchemaEntity(element, wrapper.Schema, amnSchemaGuid, amenity.LinkedModelId, entitiesMap);

                if (entity == null)
                    continue;

                // Results are written under the AMENITY calculation type for the given regulation
                // before the entity is stored.
                wrapper.WriteResults(amenity, entity, CalculationType.AMENITY, regulation);

                if (amenity.IsFromLinkedModel) // is amenity belongs to linked model
                {
                    long linkedModelElementIdLong = RevitVersionHandler.GetElementIdAsLongValue(elementId);
                    revitLinkedEntityDal.UpdateLinkedModelEntity(linkedAmenityDS, amenity.LinkedModelId, entity, linkedModelElementIdLong);
                }
                else
                    element.SetEntity(entity);
            }
        }
        #endregion


        /// <summary>
        /// Exceptions from Wrap are reported here through HandleException, and null is returned
        /// instead of an exception being thrown. Callers therefore mostly see failures as a missing
        /// amenity.
        /// </summary>
        private Amenity SelectBy(Element element, long linkedModelElementId, Entity schemaEntity)
        {
            if (null == element)
                return null;

            Amenity amn = null;
            try
            {
                amn = wrapper.Wrap(element, linkedModelElementId, schemaEntity) as Amenity;
            }
            catch (DrasaVan.Notification.RegisteredEntityException ex1)
            {
                // The message starts with the unique id, or "unnamed amenity" when it is blank,
                // followed by the exception message, for example "A-12 <message>".
                HandleException(new Exception(string.Format("{0} {1}",
                                                string.IsNullOrWhiteSpace(ex1.UniqueId) ? "unnamed amenity" : ex1.UniqueId, ex1.Message)), false, OperationMode.Apexcute);
            }
            catch (Exception ex2)
            {
                HandleException(ex2, false, OperationMode.Apexcute);
            }
            return amn;
        }


        /// <summary>
        /// Lists candidate floor and mass elements as IDs whose NativeObject is a new Amenity
        /// carrying name, floor, link info and a category description. An element qualifies only if
        /// its Mark contains, ignoring case, any value from the AmenityDescription parameter list.
        /// When layerName is "amenities", elements that are already registered are left out.
        /// </summary>
        public override ID[] GetAllEntities(string layerName)
        {
            bool  checkIfRegister = layerName == "amenities";
            List<ID> ids = new List<ID>();
            // The schema here comes from RevitSchemaHelper by name and guid, independent of
            // wrapper.Schema.
            Schema amnSchema = RevitSchemaHelper.CreateSchema("AMENITY", amnSchemaGuid);
            Dictionary<long, List<Element>> allamns = GetAllAmenities(IncludeRegisteredEntitiesOnLinkedModels);
            List<string> filterValues = GetParameterList(ParameterMapName.AmenityDescription);
            foreach (var kvp in allamns)
            {
                long linkedModelElementIdLong = kvp.Key;
                List<Element> amns = kvp.Value;
                Dictionary<long, Entity> entitiesMap = null;
                if (linkedModelElementIdLong != -1)
                    entitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedAmenityDS, linkedModelElementIdLong);

                foreach (var elmnt in amns)
                {
                    string amenityMark = RevitParamHelper.GetBuiltInParameterValue<string>(elmnt, BuiltInParameter.ALL_MODEL_MARK);
                    // Matching is by substring; for example, the filter value "pool" accepts the
                    // Mark "Roof POOL 2".
                    if (!string.IsNullOrWhiteSpace(amenityMark) &&
                           filterValues.Any(s => amenityMark.ToLower().Contains(s.ToLower()))) // Only add element whose mark filter applies
                    {
                        Entity schemaEntity = null;
                        if (checkIfRegister && IsAmenityRegistered(elmnt, amnSchema, ref schemaEntity, linkedModelElementIdLong, entitiesMap))
                            continue;

                        ID id = WrapEntity.WrapId(elmnt.Id);
                        Amenity amn = new Amenity();
                        SetLinkedModelInfo(elmnt, linkedModelElementIdLong, amn);

                        amn.FloorName = RevitAmenityHelper.GetAmenityLevelName(elmnt);
                        amn.Name = amenityMark;
                        if (string.IsNullOrWhiteSpace(amn.Name))
                        {
                            amn.Name = RevitAmenityHelper.GetUnMarkedAmenityNamePrefix(elmnt);
                            amn.Tag = amn.Name;
                        }

                        // The category decides the description: floors give "Floor" and masses
                        // give "Mass". GetAllAmenities collects only those two categories.
                        long categoryIdAsLong = RevitVersionHandler.GetElementIdAsLongValue(elmnt.Category.Id);
                        string description = "Unknown";
                        if (categoryIdAsLong == (long)BuiltInCategory.OST_Floors)
                            description = "Floor";
                        else if (categoryIdAsLong == (long)BuiltInCategory.OST_Mass)
                            description = "Mass";
                        amn.Description = description;
                        // Here NativeObject carries the Amenity itself, whereas IDs read by
                        // SelectBy(ID) carry a link instance id.
                        id.NativeObject = amn;
                        ids.Add(id);
                    }
                }
            }
            return ids.ToArray();
        }


        /// <summary>
        /// Picks elements and returns IDs, each carrying a new Amenity, for every picked element
        /// that is not yet registered. The host filter is built from filterType and exclusionTypes,
        /// while linked picking uses the fixed linked amenity filter. The result is null when
        /// nothing is picked.
        /// </summary>
        public override ID[] GetPickedEntities(string msg, FilterType filterType, HashSet<string> exclusionTypes)
        {
            ISelectionFilterDal selAmenityFilter;
            Dictionary<long, List<Element>> elementMap = null;
            Schema amenitySchema = RevitSchemaHelper.CreateSchema("AMENITY", amnSchemaGuid);
            if (EnableSelectEntitiesOnLinkedModels)
            {
                selAmenityFilter = new LinkedModelAmenitySelectionFilter(document);
                elementMap = PickObjectsFromLinkedModel(uiDocument.Selection, selAmenityFilter, msg);
            }
            else
            {
                selAmenityFilter = CreateSelectionFilterDalInstance(filterType, exclusionTypes);
                elementMap = PickObjectsFromHostModel(uiDocument.Selection, selAmenityFilter, msg);
            }
            if (elementMap.HasNoElement())
                return null;

            List<ID> allamenityids = new List<ID>();
            foreach (var kvp in elementMap)
            {
                long linkedModelElementIdLong = kvp.Key;
                Dictionary<long, Entity> entitiesMap = null;
                if (EnableSelectEntitiesOnLinkedModels && linkedModelElementIdLong != -1)
                    entitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedAmenityDS, linkedModelElementIdLong);
                List<Element> selectedAmenities = kvp.Value;
                foreach (var element in selectedAmenities)
                {
                    ID id = WrapEntity.WrapId(element.Id);
                    if (null == id)
                        continue;

                    Entity schemaEntity = null;
                    // Already registered elements are skipped, so the result lists only elements
                    // that can still be registered.
                    if (IsAmenityRegistered(element, amenitySchema, ref schemaEntity, linkedModelElementIdLong, entitiesMap))
                        continue;

                    Amenity amenity = new Amenity();
                    if (EnableSelectEntitiesOnLinkedModels && linkedModelElementIdLong != -1)
                    {
                        // For a linked pick, GetAllAmenities(true) rebuilds
                        // linkedModelAmenitiesById as a side effect when the cache is empty or
                        // lacks this link, before SetLinkedModelInfo runs.
                        if (linkedModelAmenitiesById.HasNoElement() || !linkedModelAmenitiesById.ContainsKey(linkedModelElementIdLong))
                        {
                            Dictionary<long, List<Element>> exclusionElements = GetAllAmenities(true);
                        }
                    }
                    SetLinkedModelInfo(element, linkedModelElementIdLong, amenity);
                    // The name is taken from the Mark; when the Mark is blank, the unmarked prefix
                    // is used and also copied to Tag.
                    amenity.Name = RevitParamHelper.GetBuiltInParameterValue<string>(element, BuiltInParameter.ALL_MODEL_MARK);
                    if (string.IsNullOrWhiteSpace(amenity.Name))
                    {
                        amenity.Name = RevitAmenityHelper.GetUnMarkedAmenityNamePrefix(element);
                        amenity.Tag = amenity.Name;
                    }
                    amenity.FloorName = RevitAmenityHelper.GetAmenityLevelName(element);

                    id.NativeObject = amenity;
                    allamenityids.Add(id);
                }
            }

            return allamenityids.ToArray();
        }


        /// <summary>
        /// Collects non-type floor and mass elements. Host elements are always stored under -1,
        /// even when the list is empty. linkedModelAmenitiesById is rebuilt on every call, so a
        /// call with false leaves it empty. With true, each loaded link contributes its elements
        /// under its instance id, together with a LinkedModelInfo entry.
        /// </summary>
        public Dictionary<long, List<Element>> GetAllAmenities(bool getAmenitiesFromLinks)
        {
            Dictionary<long, List<Element>> allamenities = new Dictionary<long, List<Element>>();
            List<Element> amnsFromHostModel = new List<Element>();
            ElementMulticategoryFilter categoryFilter = new ElementMulticategoryFilter(new List<BuiltInCategory>() { BuiltInCategory.OST_Floors, BuiltInCategory.OST_Mass });
            foreach (Element amenity in new FilteredElementCollector(document).WhereElementIsNotElementType().WherePasses(categoryFilter))
            {
                amnsFromHostModel.Add(amenity);
            }
            allamenities[-1] = amnsFromHostModel;

            //Filter: Amenities
            linkedModelAmenitiesById = new Dictionary<long, LinkedModelInfo>();
            if (getAmenitiesFromLinks)
            {
                // A design option filter given InvalidElementId keeps only linked elements that
                // belong to no design option.
                ElementDesignOptionFilter dsFilter = new ElementDesignOptionFilter(ElementId.InvalidElementId);
                using (var linkCollector = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_RvtLinks).WhereElementIsNotElementType())
                {
                    foreach (RevitLinkInstance linkedInstance in linkCollector.ToElements())
                    {
                        List<Element> amnsFromLinkedModel = new List<Element>();
                        Document linkedDocument = linkedInstance.GetLinkDocument();
                        // Links whose document is not loaded have no document to search and are
                        // skipped.
                        if (null == linkedDocument)
                            continue;
                        FilteredElementCollector collector = new FilteredElementCollector(linkedDocument)
                                                                                          .WherePasses(dsFilter)
                                                                                          .WhereElementIsNotElementType()
                                                                                          .WherePasses(categoryFilter);
                        LinkedModelInfo linkedModelInfo = null;
                        long linkInstanceElementIdLong = RevitVersionHandler.GetElementIdAsLongValue(linkedInstance.Id);
                        string fileName = linkedDocument.Title;
                        // The ".rvt" ending is removed regardless of case; for example, the title
                        // "Tower.RVT" gives the file name "Tower".
                        if (fileName.ToLower().EndsWith(".rvt"))
                            fileName = Path.GetFileNameWithoutExtension(fileName);
                        linkedModelInfo = new LinkedModelInfo()
                        {
                            FileName = fileName,
                            ElementId = linkInstanceElementIdLong,
                            Document = linkedDocument,
                            ModelElementInHost = document.GetElement(linkedInstance.Id)
                        };
                        // Mark is read from the link instance element in the host document, not
                        // from an element inside the link.
                        linkedModelInfo.Mark = RevitParamHelper.GetBuiltInParameterValue<string>(
                                                            linkedModelInfo.ModelElementInHost, BuiltInParameter.ALL_MODEL_MARK);

                        foreach (Element amenity in collector)
                        {
                            amnsFromLinkedModel.Add(amenity);

                            long amnElementIdAsLong = RevitVersionHandler.GetElementIdAsLongValue(amenity.Id);
                            // LinkedEntities collects the id of every floor or mass found in this
                            // link.
                            linkedModelInfo.LinkedEntities.Add(amnElementIdAsLong);
                        }
                        // Only links with at least one floor or mass enter the element dictionary
                        // and the cache.
                        if (amnsFromLinkedModel.HasElement())
                        {
                            long linkedInstanceElementId = RevitVersionHandler.GetElementIdAsLongValue(linkedInstance.Id);
                            allamenities[linkedInstanceElementId] = amnsFromLinkedModel;
                            linkedModelAmenitiesById[linkedInstanceElementId] = linkedModelInfo;
                        }
                    }
                }
            }
            return allamenities;
        }

        /// <summary>
        /// Gathers the entity name of every registered amenity in host and links, using a fresh
        /// WrapAmenity. Blank names and per-element exceptions are skipped, and duplicates
        /// differing only in case are kept once. The names are returned sorted by
        /// SortByAlphaNumericRule.
        /// </summary>
        public override List<string> GetAllNamesFromEntities()
        {
            Schema schema = Schema.Lookup(amnSchemaGuid);
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            WrapEntity wrapEntity = new WrapAmenity(document, amnSchemaGuid);
            foreach (var kvp in GetAllAmenities(IncludeRegisteredEntitiesOnLinkedModels))
            {
                long linkedModelElementIdLong = kvp.Key;
                List<Element> amns = kvp.Value;

                Dictionary<long, Entity> entitiesMap = null;
                if (linkedModelElementIdLong != -1)
                    entitiesMap = revitLinkedEntityDal.GetLinkedModelEntities(linkedAmenityDS, linkedModelElementIdLong);

                foreach (Element element in amns)
                {
                    try
                    {
                        Entity schemaEntity = null;
                        if (false == IsAmenityRegistered(element, wrapEntity.Schema, ref schemaEntity, linkedModelElementIdLong, entitiesMap))
                            continue;
                        string name = wrapEntity.WrapEntityName(element, schemaEntity, EntityType.Amenity);
                        if (string.IsNullOrWhiteSpace(name))
                            continue;
                        names.Add(name);
                    }
                    catch
                    { }
                }
            }

        
            return BridaNex.Helper.SortByAlphaNumericRule(names);
        }



        /// <summary>
        /// Check if the Amenity object is registered.
        /// </summary>
        /// <param name="element">Revit element</param>
        /// <param name="schema">Revit amenity schema</param>
        /// <returns>True if the amenity is registered.</returns>
        public bool IsAmenityRegistered(Element element, Schema schema, ref Entity schemaEntity, long linkedModelElementId, Dictionary<long, Entity> entitiesMap)
        {
            // A host element (-1) is registered when HasSchema finds its entity, which also fills
            // schemaEntity. A linked element is registered when the link's map has its id, and
            // schemaEntity is taken from the map. A null or empty map, or a null element, gives
            // false.
            if (null == element)
                return false;

            long elementIdLong = RevitVersionHandler.GetElementIdAsLongValue(element.Id);

            if (linkedModelElementId == -1)
            {
                if (HasSchema(element, amnSchemaGuid, ref schemaEntity, schema))
                    return true;
            }
            else if (entitiesMap.HasElement() && entitiesMap.ContainsKey(elementIdLong))
            {
                schemaEntity = entitiesMap[elementIdLong];
                return true;
            }
            return false;
        }


        /// <summary>
        /// Host lookups (-1) never touch the cache. A linked lookup rebuilds the cache only when it
        /// is null or empty, then resolves the element through GetComputableEntityElement with that
        /// cache.
        /// </summary>
        public Element GetAmenityElement(ElementId elementId, long linkedModelElementIdLong)
        {
            // As for rooms: the linked amenities' cache emptied by a view of another document is filled again.
            if (linkedModelElementIdLong != -1 && linkedModelAmenitiesById.HasNoElement())
                GetAllAmenities(true);
           return GetComputableEntityElement(elementId, linkedModelElementIdLong, linkedModelAmenitiesById);
        }
    }
}
